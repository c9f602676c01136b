/*
 * In observer mode, each Fire1 press moves the camera controller's transform to the next preset
 * point over 2 seconds. Over the same 2 seconds it turns the transform toward that point's
 * rotation. OnEnable picks the point set from DroneSettings.twoseat.
 */
using UnityEngine;

public class ObserverMovement : MonoBehaviour
{
    Transform[] points;
    public Transform[] singleSeatpoints;
    public Transform[] twoSeatpoints;
    private int currentPoints;
    private float time;
    private bool rotateEnable;
    private Quaternion fromRotation, toRotation;

    Transform targetTrans;

    void OnEnable()
    {
        if (DroneSettings.twoseat)
        {
            points = twoSeatpoints;
        }
        else
        {
            points = singleSeatpoints;
        }

        targetTrans = CameraController.Instance.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (!DroneSettings.isObserver)
        {
            return;
        }

        // Presses made while a tween is running are ignored. The index starts at 0, so the first
        // press goes to point 1; with 3 points the order is 1, 2, 0, 1.
        if (Input.GetButtonDown("Fire1") && !LeanTween.isTweening(targetTrans.gameObject))
        {
            currentPoints++;
            if (currentPoints >= points.Length)
            {
                currentPoints = 0;
            }

            LeanTween.move(targetTrans.gameObject, points[currentPoints].position, 2);

            rotateEnable = true;
            fromRotation = targetTrans.rotation;
            toRotation = points[currentPoints].rotation;
            time = 0;
        }


        if (rotateEnable)
        {
            time += Time.deltaTime;
            // time / 2 reaches 1 after 2 seconds, which matches the move's duration; Slerp clamps
            // any value past 1.
            targetTrans.rotation = Quaternion.Slerp(fromRotation, toRotation, time / 2);
            if (time > 2)
            {
                rotateEnable = false;
            }
        }
    }


    Vector3 lookPosition = new Vector3(0, 1, 0);
}
