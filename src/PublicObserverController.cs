/*
 * Each frame, shows the race or tour controller panel to a public observer in cockpit view and
 * hides both panels otherwise. It reads GameStateManager's cockpit state and game mode,
 * HandRaiseController's pilot flag and DroneSettings' user type, and uses isActive so a panel is
 * switched on only once per activation.
 */
using UnityEngine;

public class PublicObserverController : MonoBehaviour
{
    public GameObject ControllerPanelRace;
    public GameObject ControllerPanelTour;

    private bool isActive = false;

    private void Update()
    {
        if (GameStateManager.instace == null) return;

        if (GameStateManager.instace.IsCockpit())
        {
            // A pilot in the cockpit overrides every other case and forces both panels off.
            if(HandRaiseController.isPilotCockpit)
            {
                ControllerPanelRace.SetActive(false);
                ControllerPanelTour.SetActive(false);
                isActive = false;
                return;
            }

            if (!isActive && DroneSettings.userType == UserType.PUBLIC_OBSERVER)
            {
                if (GameStateManager.gameMode == GameStateManager.MissionMode)
                {
                    ControllerPanelRace.SetActive(true);
                    isActive = true;
                }
                else if (GameStateManager.gameMode == GameStateManager.TourismMode)
                {
                    ControllerPanelTour.SetActive(true);
                    isActive = true;
                }
            }
        }
        else if (isActive)
        {
            ControllerPanelRace.SetActive(false);
            ControllerPanelTour.SetActive(false);
            isActive = false;
        }

    }
}
