/*
 * Shows the help screen the first time a basic-mode session starts, tracked separately for each
 * helpId. Crew members and replay rooms never see it. The seen flag is written to PlayerPrefs and
 * saved at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

public class BasicModeHelp : MonoBehaviour
{
    [SerializeField]
    private string helpId;
    [SerializeField]
    private GameObject helpScreen;
    void Start()
    {
        if (!DroneSettings.basicMode
            || DroneSettings.isCrew
            || DroneSettings.isReplayRoom) return;

        if (PlayerPrefs.GetInt(helpId, 0) != 1)
        {
            helpScreen.SetActive(true);
        }

        PlayerPrefs.SetInt(helpId, 1);
        PlayerPrefs.Save();
    }
}
