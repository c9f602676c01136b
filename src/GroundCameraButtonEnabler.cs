/*
 * Hides the ground camera object at Start and shows it once MissionSelection raises
 * groundCameraUpdated; OnDestroy removes the subscription.
 */
using UnityEngine;



public class GroundCameraButtonEnabler : MonoBehaviour
{
    [SerializeField] GameObject groundCamera;

    void Start()
    {
        groundCamera.SetActive(false);
        MissionSelection.groundCameraUpdated += CameraUpdated;
    }

    private void OnDestroy()
    {
        MissionSelection.groundCameraUpdated -= CameraUpdated;
    }

    private void CameraUpdated()
    {
        groundCamera.SetActive(true);
    }

}
