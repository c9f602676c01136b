/*
 * Turret behaviour for an ARObject on the main pilot's client. Until the mission completes, it
 * fires energy balls while the camera is within detection range or the object was hit recently.
 */
using UnityEngine;

public class ARObjectSilo : MonoBehaviour
{
    [SerializeField] private GameObject energyBall;
    [SerializeField] private Transform startPosition;

    float time;
    ARObject aRObject;
    void Start()
    {
        aRObject = GetComponent<ARObject>();
    }

    void Update()
    {
        if (DroneSettings.isMainPilot && !GameStateManager.instace.isMissionCompleted)
        {
            // The countdown runs only while the outer checks pass.
            time -= Time.deltaTime;
            if (Vector3.Distance(transform.position, CockpitLoader.instance.virtualCamera.transform.position) < aRObject.detection_distance
                || (aRObject.health < 100 && Time.time - aRObject.hitTimeStamp < DroneSettings.attack_cooldown_time))
            {
                if (SmartfoxManager.instance.isTakeOff && time < 0)
                {
                    // Shots are spaced by fire_rate plus up to one random second, so fire_rate 2
                    // gives 2 to 3 seconds.
                    time = aRObject.fire_rate + Random.Range(0f, 1f);
                    ClientARObjectManager.instance.RealeaseEnegyBall(startPosition.position, startPosition.rotation);
                }
            }
        }
    }
}
