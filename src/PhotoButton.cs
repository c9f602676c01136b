/*
 * Connects the photo capture controls found among this object's children to the Smartfox
 * public-message layer. Awake adds ToggleButton components to the single and multi capture
 * children and hooks their clicks only for non-observers. It also subscribes to multi-capture and
 * capture-count events, which OnDestroy removes. Clicks send requests out, and incoming events set
 * the multi button state and the shown count. The count shown always comes from the shared
 * SmartfoxPublicMessages.caputureCount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PhotoButton : MonoBehaviour
{
    ToggleButton captureImageButton;
    ToggleButton captureImageMultiButton;
    TMP_Text mediaCountText;

    private void Awake()
    {
        // Each child is optional, and a missing one leaves its field null; the count and
        // multi-capture event handlers check for that null.
        var obj = transform.Find("TakePhoto")?.gameObject;
        if (obj != null)
        {
            captureImageButton = obj.AddComponent<ToggleButton>();
            captureImageButton.LoadFromAddresables("take_picture_button.png", "taking_picture_button.png", "take_picture_button_gp.png", "taking_picture_button_gp.png");
            // Observers still get the button visuals but no click handler, so they send no capture
            // requests through these buttons.
            if (!DroneSettings.isObserver)
            {
                obj.GetComponent<Button>().onClick.AddListener(OnTakePhoto);
            }
        }
        obj = transform.Find("TakePhotoMulti")?.gameObject;
        if (obj != null)
        {
            captureImageMultiButton = obj.AddComponent<ToggleButton>();
            captureImageMultiButton.LoadFromAddresables("take_single_picture_multi_button.png", "take_single_picture_multi_active_button.png", "take_picture_multi_button_gp.png", "take_single_picture_multi_button.png");
            if (!DroneSettings.isObserver)
            {
                obj.GetComponent<Button>().onClick.AddListener(OnCaptureMultiClicked);
            }
        }
        obj = transform.Find("MediaCountText")?.gameObject;
        if (obj != null)
        {
            mediaCountText = obj.GetComponent<TMP_Text>();
            // The text is seeded from the current count, so it is correct before the first count
            // update arrives.
            mediaCountText.text = SmartfoxPublicMessages.caputureCount.ToString();
        }

        SmartfoxPublicMessages.OnCaptureMulti += OnCaptureMulti;
        SmartfoxPublicMessages.OnCaptureCountUpdate += UpdateMediaCount;
    }

    public void SetMultiPhotoActive(bool active)
    {
        captureImageMultiButton.gameObject.SetActive(active);
    }

    void OnDestroy()
    {
        SmartfoxPublicMessages.OnCaptureMulti -= OnCaptureMulti;
        SmartfoxPublicMessages.OnCaptureCountUpdate -= UpdateMediaCount;
    }

    public void OnTakePhoto()
    {
        SoundManager.instance.PlayButtonClick();
        captureImageButton.AnimateBlink();
        SmartfoxManager.instance.sfsPublicMessages.SendShootPhoto();
        Debug.Log("take photo");
    }
    public void OnCaptureMultiClicked()
    {
        // The toggle flips locally and that new state is sent. A later OnCaptureMulti event then
        // sets it to whatever status the event carries.
        captureImageMultiButton.isOn = !captureImageMultiButton.isOn;
        SoundManager.instance.PlayButtonClick();
        SmartfoxManager.instance.sfsPublicMessages.SendShootPhotoMulti(captureImageMultiButton.isOn);
        Debug.Log("take photo");
    }

    void OnCaptureMulti(bool status)
    {
        if (captureImageMultiButton != null)
        {
            captureImageMultiButton.isOn = status;
        }
        // DroneSettings.DisableVideoCheck follows the multi-capture state, so it is set while
        // multi capture is on and cleared when it turns off.
        DroneSettings.DisableVideoCheck = status;
    }

    void UpdateMediaCount()
    {
        if (mediaCountText != null)
        {
            mediaCountText.text = SmartfoxPublicMessages.caputureCount.ToString();
        }
    }
}
