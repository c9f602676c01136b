/*
 * At start, swaps the mono screen for the stereo one when stereo video is on, and otherwise leaves
 * both unchanged.
 */
using UnityEngine;

public class StereoEnabler : MonoBehaviour
{
    [SerializeField]private GameObject screenStereo;
    [SerializeField] private GameObject screenMono;

    void Start()
    {
        if (DroneSettings.isStereoVideo)
        {
            screenStereo.SetActive(true);
            screenMono.SetActive(false);
        }
    }
}
