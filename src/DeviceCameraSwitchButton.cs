/*
 * Toggle button for the device camera. Each click flips the static isEnable flag, picks one of
 * four sprites from the enabled and selected states, and raises SetDeviceCamera with the new
 * value; for crew users the button is hidden in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeviceCameraSwitchButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{

    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite offSprite;
    [SerializeField] Sprite onSelectedSprite;
    [SerializeField] Sprite offSelectedSprite;
    Image buttonImage;
    /// <summary>
    /// Static, so every instance shares one state.
    /// </summary>
    public static bool isEnable = false;
    bool isSelected = false;
    /// <summary>
    /// Starts with an empty delegate so raising it with no subscribers does not throw.
    /// </summary>
    public static event Action<bool> SetDeviceCamera = delegate { };

    void Awake()
    {
        buttonImage = GetComponent<Image>();

        if (DroneSettings.isCrew)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnButtonClicked()
    {
        Debug.Log("Switch camera");
        isEnable = !isEnable;
        UpdateImages();
        SetDeviceCamera(isEnable);
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        UpdateImages();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        UpdateImages();
    }

    private void UpdateImages()
    {
        if (isSelected)
        {
            buttonImage.sprite = isEnable ? onSelectedSprite : offSelectedSprite;
        }
        else
        {
            buttonImage.sprite = isEnable ? onSprite : offSprite;
        }
    }
}
