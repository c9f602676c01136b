/*
 * Toggle button that switches the view between the drone camera and the ground camera. Each click
 * flips the static isEnable flag, updates the sprite from the enabled and selected states, raises
 * SetGroundCamera, then tells the CockpitLoader instance which camera to use. Outside free-flight
 * mode the button deactivates itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GroundCameraSwitchButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{

    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite onSelectedSprite;
    [SerializeField] Sprite offSprite;
    [SerializeField] Sprite offSelectedSprite;
    bool isSelected = false;

    Image buttonImage;
    public static bool isEnable = false;

    public static event Action<bool> SetGroundCamera = delegate { };

    void Awake()
    {
        // Awake keeps running after SetActive(false), so buttonImage is still assigned.
        if (!GameStateManager.IsFreeFlightMode)
        {
            gameObject.SetActive(false);
        }
        buttonImage = GetComponent<Image>();
    }

    public void OnButtonClicked()
    {
        Debug.Log("Switch Ground camera");
        isEnable = !isEnable;
        UpdateImages();
        // Subscribers see the new state before CockpitLoader switches cameras.
        SetGroundCamera(isEnable);
        if (isEnable)
        {
            CockpitLoader.instance.SwitchToGroundCamera();
        }
        else
        {
            CockpitLoader.instance.SwitchToDroneCamera();
        }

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
