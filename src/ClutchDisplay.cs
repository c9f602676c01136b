/*
 * Each frame, shows the right clutch object while clutchForces[0] exceeds 0.1 and the left one
 * while clutchForces[1] does.
 */
using UnityEngine;

public class ClutchDisplay : MonoBehaviour
{
    public GameObject leftClutch;
    public GameObject rightClutch;


    private void Update()
    {
       
            rightClutch.SetActive(XRManager.Instance.clutchForces[0] > 0.1f);
            leftClutch.SetActive(XRManager.Instance.clutchForces[1] > 0.1f);
        
    }
}
