/*
 * Exposes the settings button's GameObject through a static field and turns its clicks into the
 * static OnClicked event; observers who are not the main pilot get it disabled, and basic mode
 * hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{
    public static GameObject settingsButtonObject;

    public static event Action OnClicked = () => { };

    // Start is called before the first frame update
    void Start()
    {
        settingsButtonObject = this.gameObject;
        GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClicked();
        });
        if (!DroneSettings.isMainPilot && DroneSettings.isObserver)
        {
            GetComponent<Button>().interactable = false;
        }

        if (DroneSettings.basicMode)
            gameObject.SetActive(false);
    }
}
