/*
 * Spawns mission-scene extras by role at Start. Observers outside 2D get a public observer seat.
 * 3D observers who are public observers or in a replay room get an observer crew prefab. Crew
 * members see a help panel only the first time on this device, tracked by the PlayerPrefs key
 * crewHelpB.
 */
using UnityEngine;

public class LoadObjectsMission3D : MonoBehaviour
{
    [SerializeField] GameObject publicObserverSeat;
    [SerializeField] GameObject observerCrewPrefab;
    [SerializeField] GameObject observerCrewMobilePrefab;
    [SerializeField] GameObject crewHelp;


    void Start()
    {
        if (!DroneSettings.is2d && DroneSettings.isObserver)
        {
            Instantiate(publicObserverSeat);
        }

        if (DroneSettings.isObserver3d)
        {
            if (DroneSettings.userType == UserType.PUBLIC_OBSERVER || DroneSettings.isReplayRoom)
            {
                Instantiate(observerCrewPrefab);
            }
        }
        if (DroneSettings.isCrew)
        {
            if (PlayerPrefs.GetInt("crewHelpB", 0) == 0)
            {
                crewHelp.SetActive(true);
                PlayerPrefs.SetInt("crewHelpB", 1);
                PlayerPrefs.Save();
            }
        }
    }
}
