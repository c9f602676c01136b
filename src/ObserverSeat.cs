/*
 * Runs the observer seat UI. It disables the mic button for public observers, handles push-to-talk
 * from the left hand trigger, and backs the exit and help buttons.
 */
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ObserverSeat : MonoBehaviour
{
    [SerializeField]
    GameObject leftCanvas;

    [SerializeField]
    UIMic uiMic;

    [SerializeField]
    GameObject help;

    bool isHelp = false;

    // Start is called before the first frame update
    void Start()
    {
        if(DroneSettings.userType == UserType.PUBLIC_OBSERVER)
        {
            uiMic.GetComponent<Button>().interactable = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(DroneSettings.isPushToTalk)
        {
            // Pressing the trigger enables the mic, sends the push-to-talk message and refreshes
            // the icon. Releasing it only disables the mic and refreshes the icon; nothing is
            // sent.
            if(XRManager.Instance.GetLeftDown(XRManager.Button.PrimaryHandTrigger))
            {
                DroneSettings.micEnabled = true;
                SmartfoxManager.instance.SendPushToTalk();
                uiMic.UpdateIcon();
            }
            else if (XRManager.Instance.GetLeftUp(XRManager.Button.PrimaryHandTrigger))
            {
                DroneSettings.micEnabled = false;
                uiMic.UpdateIcon();
            }
        }
    }

    public void OnExitClicked()
    {
        Application.Quit();
    }

    public void OnHelpClicked()
    {
        // Toggles, whereas the close handler always hides and clears the flag, so the next toggle
        // shows help again.
        isHelp = !isHelp;
        help.SetActive(isHelp);
    }

    public void OnHelpCloseClicked()
    {
        help.SetActive(false);
        isHelp = false;
    }
}
