/*
 * Pressing T toggles both tracker models together between shown and hidden; they start shown.
 */
using UnityEngine;

public class TrackersControl : MonoBehaviour
{
    bool isActive = true;

    public GameObject leftTackerModel;
    public GameObject rightTrackerModel;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            isActive = !isActive;
            leftTackerModel.SetActive(isActive);
            rightTrackerModel.SetActive(isActive);
        }
    }
}
