/*
 * Toggles a cockpit flag that every instance shares through the static isOn, swaps the button
 * sprite to match, and raises onCockpitChange with the new value; clicks from observers are
 * ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CockpitChangeButton : MonoBehaviour
{
    public static bool isOn = true;
    [SerializeField] private Sprite imageOn;
    [SerializeField] private Sprite imageOff;
    private bool isSelected;
    private Image sourceImage;
    public static event Action<bool> onCockpitChange = (a) => { };

    private void Start()
    {
        sourceImage = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }

    /// <summary>
    /// OnEnable runs before Start, so the image is fetched here, and refreshing picks up flag
    /// changes made while this object was disabled.
    /// </summary>
    private void OnEnable()
    {
        sourceImage = GetComponent<Image>();
        UpdateImages();
    }

    public void OnClicked()
    {
        if (!DroneSettings.isObserver)
        {
            SoundManager.instance.PlayButtonClick();
            isOn = !isOn;
            UpdateImages();
            onCockpitChange(isOn);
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
