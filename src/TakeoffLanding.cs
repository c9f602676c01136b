/*
 * Drives one UI button through a takeoff, return-home and landing cycle, showing a sprite for each
 * state and sending the matching server request when the main pilot presses it. A press disables
 * the button and sends a request. Only the server callbacks subscribed in Start re-enable it and
 * move it on: a successful takeoff leads to Home, a failed one back to TakeOff, a return-home
 * status to Home or CancelLand, and a landing confirmation to ConfirmLand. Observers, including
 * camera observers, start non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;

public class TakeoffLanding : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler
{
    [SerializeField] Sprite takeoffSprite;
    [SerializeField] Sprite homeSprite;
    [SerializeField] Sprite landSprite;
    [SerializeField] Sprite cancelLandSprite;
    [SerializeField] AudioClip landClip;
    [SerializeField] AudioClip takeoffClip;
    [SerializeField] Color normalColor;
    [SerializeField] Color highLightColor;
    [SerializeField] Color disableColor;
    bool isSelected;

    Image buttonIMage;

    /// <summary>
    /// Gates OnClicked and the highlight colour; Start sets it true for non-observers, and
    /// EnableButton sets it true except for observers.
    /// </summary>
    bool interactable;

    /// <summary>
    /// The current step of the cycle; it picks both the sprite in UpdateImages and the request sent
    /// in OnClicked.
    /// </summary>
    TakeoffState state;

    void Start()
    {
        
        buttonIMage = GetComponent<Image>();
        Debug.Log("Takeoff  " + DroneSettings.isObserver + DroneSettings.userType);
        if (DroneSettings.isObserver || DroneSettings.userType == UserType.CAMERA_OBSERVER)
        {
            DisableButton();
        }
        else
        {
            interactable = true;
        }
        // Start begins at TakeOff, and the check below moves to Home if the drone is already
        // airborne when the button appears.
        state = TakeoffState.TakeOff;
        // These handlers are removed in OnDestroy, and because they are added here rather than in
        // OnEnable they stay attached while the object is inactive.
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed += OnTakeOffFailed;
        SmartfoxPublicMessages.OnCofirmLanding += OnConfirmLanding;
        SmartfoxPublicMessages.OnReturnHome += OnReturnHome;


        if (SmartfoxManager.instance.isTakeOff)
        {
            EnableButton();
            state = TakeoffState.Home;
            UpdateImages();
        }

        // In basic mode the button is hidden only after setup, so its event handlers are already
        // subscribed.
        if(DroneSettings.basicMode){
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Unity calls OnEnable before Start, so the image may not be cached yet; fetching it here
    /// keeps EnableButton and DisableButton from using a null image.
    /// </summary>
    private void OnEnable() {
        if(buttonIMage == null){
            buttonIMage = GetComponent<Image>();
        }
        if(DroneSettings.isMainPilot){
            EnableButton();
        } else if (DroneSettings.isObserver)
        {
            DisableButton();
        }
    }
    
    void OnDestroy()
    {
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed -= OnTakeOffFailed;
        SmartfoxPublicMessages.OnCofirmLanding -= OnConfirmLanding;
        SmartfoxPublicMessages.OnReturnHome -= OnReturnHome;
    }

    /// <summary>
    /// Restores the resting colour on losing selection: the normal colour when usable, the disabled
    /// colour otherwise.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        if (interactable)
        {
            buttonIMage.color = normalColor;
        }
        else
        {
            buttonIMage.color = disableColor;
        }
        Debug.Log("Takeoff deselect");
    }

    /// <summary>
    /// Highlights only when usable, so a disabled button keeps its disabled colour while selected.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        if (interactable)
        {
            buttonIMage.color = highLightColor;
        }
    }
    public void OnSubmit(BaseEventData eventData)
    {
        OnClicked();
    }
    /// <summary>
    /// Anyone other than the main pilot gets no effect, even when the button is interactable.
    /// </summary>
    public void OnClicked()
    {
        Debug.Log("Land clicked " + interactable + "  " + DroneSettings.isMainPilot + "    " + DroneSettings.isObserver);

        if (!interactable)
        {
            return;
        }
    if(DroneSettings.isMainPilot)
        {
           
            SoundManager.instance.PlayButtonClick();
            // Disabling first blocks repeat presses until a server callback such as OnTakeOff or
            // OnReturnHome enables the button again.
            DisableButton();
            switch (state)
            {
                case TakeoffState.TakeOff:

                    SmartfoxManager.instance.SendCommand("t1");
                    // The takeoff sound plays only when a config is loaded and its
                    // messages.startmessage equals "takeoff".
                    if(ConfigLoader.isConfigLoaded && (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")){
                        SoundManager.instance.PlaySingle(takeoffClip, true);
                    }
                    break;
                case TakeoffState.Home:
                    // Status 2 goes through RacingController when one exists, and otherwise as an
                    // "emission" public message carrying the same status.
                    if (RacingController.instance != null)
                    {
                        RacingController.instance.SendMissionComplete(2);
                    }
                    else
                    {
                        ISFSObject sfsRaceMessage = new SFSObject();
                        sfsRaceMessage.PutInt("status", 2);
                        SmartfoxManager.instance.SendPublicMessage("emission", sfsRaceMessage);
                    }
                    break;
                case TakeoffState.CancelLand:
                    SmartfoxManager.instance.sfsPublicMessages.SendCancelLanding();
                    break;
                case TakeoffState.ConfirmLand:
                    SmartfoxManager.instance.sfsPublicMessages.SendLanding();
                    break;
            }



        }
    }


    /// <summary>
    /// The server confirmed takeoff, so the next press will request the return home.
    /// </summary>
    void OnTakeOff()
    {
        EnableButton();
        state = TakeoffState.Home;
        UpdateImages();
        if (!DroneSettings.isCrew)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.Takeoff);
        }
        
    }
    /// <summary>
    /// Takeoff failed, so the state goes back to TakeOff for another press; the warning is skipped
    /// in discovery and robot modes.
    /// </summary>
    void OnTakeOffFailed()
    {
        EnableButton();
        state = TakeoffState.TakeOff;
        UpdateImages();
        if (!GameStateManager.IsDiscoveryMode && !GameStateManager.IsRobotMode)
        {
            WarningMessages.Instance.AddMessage(DroneMessage.TakeoffError);
        }
    }
    /// <summary>
    /// Status 0 keeps Home, and any other status switches to CancelLand so the next press sends a
    /// cancel; for example, status 1 shows the cancel-land sprite.
    /// </summary>
    void OnReturnHome(int status)
    {
        Debug.Log("On Return home " + status);
        if (status == 0)
        {
            state = TakeoffState.Home;
        }
        else
        {
            state = TakeoffState.CancelLand;
        }
        EnableButton();
        UpdateImages();
    }

    /// <summary>
    /// The next press will send the landing confirmation.
    /// </summary>
    void OnConfirmLanding()
    {
        state = TakeoffState.ConfirmLand;
        EnableButton();
        UpdateImages();
    }


    void DisableButton()
    {
        interactable = false;
        buttonIMage.color = disableColor;
        Debug.Log("Disable takeoff");
    }

    /// <summary>
    /// Observers are never made interactable here, so server callbacks cannot unlock the button for
    /// them.
    /// </summary>
    void EnableButton()
    {
        if (!DroneSettings.isObserver)
        {
            interactable = true;
            buttonIMage.color = normalColor;
        }
    }

    /// <summary>
    /// Only the sprite changes here; colour is set by EnableButton, DisableButton and the selection
    /// handlers.
    /// </summary>
    void UpdateImages()
    {
        switch (state)
        {
            case TakeoffState.TakeOff:
                buttonIMage.sprite = takeoffSprite;
                break;
            case TakeoffState.Home:
                buttonIMage.sprite = homeSprite;
                break;


            case TakeoffState.CancelLand:
                buttonIMage.sprite = cancelLandSprite;
                break;
            case TakeoffState.ConfirmLand:
                buttonIMage.sprite = landSprite;
                break;
        }
    }
  

    enum TakeoffState
    {
        TakeOff,
        Home,
        CancelLand,
        ConfirmLand
    }

   
}
