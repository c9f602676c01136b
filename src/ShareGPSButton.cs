/*
 * Toggles and saves whether location sharing is on. It tints the icon by two flags: whether
 * sharing is on, and whether the button is currently selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShareGPSButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] Image iconImage;
    [SerializeField] Color normalColor = Color.white;
    [SerializeField] Color selectedColor = Color.white;
    [SerializeField] Color highlightColor = Color.white;
    [SerializeField] Color highlightSelectColor = Color.white;

    private bool isHighLight;
    private void Start()
    {
        // The PlayerPrefs key location stores 1 for on. A missing key counts as off.
        DroneSettings.isShareLocation = PlayerPrefs.GetInt("location", 0) == 1 ? true : false;
        UpdateImageColor();
    }

    public void OnShateGPSClicked()
    {
        DroneSettings.isShareLocation = !DroneSettings.isShareLocation;
        UpdateImageColor();
        PlayerPrefs.SetInt("location", DroneSettings.isShareLocation ? 1 : 0);
        PlayerPrefs.Save();
    }

    void UpdateImageColor()
    {
        // Four colours cover the combinations. For example, sharing on while selected uses
        // highlightSelectColor.
        if(DroneSettings.isShareLocation)
        {
            this.iconImage.color = isHighLight ? highlightSelectColor : selectedColor;
        }
        else
            this.iconImage.color = isHighLight ? highlightColor : normalColor;
    }

    public void OnSelect(BaseEventData eventData)
    {
        isHighLight = true; 
        UpdateImageColor();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isHighLight = false;
        UpdateImageColor();
    }
}
