/*
 * Keeps a screen mode flag that every instance shares through the static isOn, shows it as a
 * sprite, and raises onChange whenever it changes. A user who cannot control has the flag forced
 * off and the button made non-interactable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenModeChange : MonoBehaviour
{
    public static bool isOn = true;
    public static event Action<bool> onChange = (a) => { };
    [SerializeField] private Sprite imageOn;
    [SerializeField] private Sprite imageOff;
    private bool isSelected;
    private Image sourceImage;

    private void Start()
    {
        sourceImage = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(OnClicked);
        SmartfoxManager.onControlChanged += ControlChanged;
        // The argument is unused; this applies the current control state at start.
        ControlChanged(0);
    }

    private void OnDestroy()
    {
        SmartfoxManager.onControlChanged -= ControlChanged;
    }

    /// <summary>
    /// OnEnable runs before Start, so the image is fetched here as well.
    /// </summary>
    private void OnEnable()
    {
        sourceImage = GetComponent<Image>();
        UpdateImages();
    }

    public void ControlChanged(int userControl)
    {
        // Every control change while the user cannot control forces the flag off and raises
        // onChange again, even if it was already off.
        if (!DroneSettings.canControl)
        {
            isOn = false;
            UpdateImages();
            onChange(isOn);
        }

        GetComponent<Button>().interactable = DroneSettings.canControl;
    }

    public void OnClicked()
    {
        if (!DroneSettings.isObserver)
        {
            SoundManager.instance.PlayButtonClick();
            isOn = !isOn;
            UpdateImages();
            onChange(isOn);
        }
    }

    private void UpdateImages()
    {
        if (isOn)
        {
            sourceImage.sprite = imageOn;
            return;
        }

        sourceImage.sprite = imageOff;
    }
}
