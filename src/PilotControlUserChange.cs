/*
 * Drives a toggle button that lets the main pilot switch drone control for other users after
 * take-off. Each click flips the shared DroneSettings.canControl flag and sends the new value
 * through the Smartfox manager. Control-change events hide the button or set its on or off state.
 * Selection focus chooses between the normal and highlighted sprite for that state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Network;

public class PilotControlUserChange : MonoBehaviour,ISelectHandler,IDeselectHandler
{
    [SerializeField]
    private Sprite imageOn;
    [SerializeField]
    private Sprite imageOff;
    [SerializeField]
    private Sprite imageOnSelected;
    [SerializeField]
    private Sprite imageOffSelected;

    public bool isOn=true;
    private bool isSelected=false;
    private Image sourceImage;
    // Start is called before the first frame update
    void Start()
    {
        sourceImage = this.GetComponent<Image>();
        
        // The button starts disabled. It is enabled here only for the main pilot already airborne,
        // or later by OnTakeOff if take-off happens after Start.
        GetComponent<Button>().interactable=false;
        if(DroneSettings.isMainPilot && SmartfoxManager.instance.isTakeOff)
        GetComponent<Button>().interactable=true;

        SmartfoxManager.instance.onTakeOff+=OnTakeOff;

        SmartfoxManager.onControlChanged+=OnControlChanged;
        
    }
    /// <summary>
    /// Removes both handlers, so the static onControlChanged event stops calling into this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        SmartfoxManager.instance.onTakeOff-=OnTakeOff;

        SmartfoxManager.onControlChanged-=OnControlChanged;
    }
    void OnTakeOff()
    {
        if(DroneSettings.isMainPilot)
        GetComponent<Button>().interactable=true;
    }

    public void OnClicked()
    {

        if(DroneSettings.isMainPilot && SmartfoxManager.instance.isTakeOff){
            SoundManager.instance.PlayButtonClick();
            DroneSettings.canControl=!DroneSettings.canControl;
            isOn=!isOn;
            SmartfoxManager.instance.ChangeUserControl(DroneSettings.canControl);
            UpdateImages();
        }

       
    }
    private void OnControlChanged(int userControl)
    {
        // -1 hides the image, 0 shows the on state, and any other value shows the off state.
        if(userControl==-1)
        sourceImage.enabled=false;
        else
        sourceImage.enabled=true;

        if(userControl==0)
        isOn=true;
        else
        isOn=false;
        
        UpdateImages();
    }

    void UpdateImages()
    {
        if(isSelected){
            if(isOn)
            sourceImage.sprite=imageOnSelected;
            else
            sourceImage.sprite=imageOffSelected;
        }
        else{
            if(isOn)
            sourceImage.sprite=imageOn;
            else
            sourceImage.sprite=imageOff;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected=true;
        UpdateImages();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected=false;
        UpdateImages();
    }
}
