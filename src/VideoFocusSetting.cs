/*
 * Toggles a static video-focus flag from a button for non-observers. The change stays local, with
 * no network message, and the label updates only after a click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VideoFocusSetting : MonoBehaviour
{
    public static bool focusEnable;
    [SerializeField]
    Button button;

    [SerializeField]
    TMP_Text buttonText;

    // Start is called before the first frame update
    void Start()
    {
        if(!DroneSettings.isObserver) {
            button.onClick.AddListener(OnClick);
        }
    }

    void OnClick() {
        if(DroneSettings.isObserver) {
            return;
        }
        focusEnable = !focusEnable;
        UpdateButton();
    }

    void UpdateButton () {
        buttonText.text = focusEnable ? "ON" : "OFF";
    }
}
