/*
 * Makes this object's button a recording toggle: for non-observers, each click flips its icon,
 * sends a record-video message and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordVideoButton : MonoBehaviour
{
    private ToggleButton recordVideoButton;
    private void Awake()
    {
        recordVideoButton = gameObject.AddComponent<ToggleButton>();
        recordVideoButton.LoadFromAddresables("start_recording_button.png", "stop_recording_button.png", "start_recording_button_gp.png", "stop_recording_button_gp.png");
        if (!DroneSettings.isObserver)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnRecordVideoClicked);
        }
    }


    public void OnRecordVideoClicked()
    {
        Debug.Log("OnRecordVideoClicked");
        // The icon flips locally before sending, and nothing here confirms that recording actually
        // started or stopped.
        recordVideoButton.isOn = !recordVideoButton.isOn;
        SmartfoxManager.instance.sfsPublicMessages.SendRecordVideo();
        SoundManager.instance.PlayButtonClick();
    }

}
