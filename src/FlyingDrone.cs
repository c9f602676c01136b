/*
 * Flies the drone out along a spline, waits, flies it back and waits again, in a loop driven by a
 * state machine in Update. One time field is shared by every state and reset at each transition:
 * it counts seconds in the waits, rises toward flyTime on the way out and falls from flyTime to
 * zero on the way back. Both flight legs spin the four propellers each frame.
 */
using BansheeGz.BGSpline.Components;
using UnityEngine;

public class FlyingDrone : MonoBehaviour
{
    [SerializeField]
    private float startWaitTime = 1;
    [SerializeField]
    private float returnWaitTime = 1;
    [SerializeField]
    private float flyTime = 10;
    [SerializeField]
    private BGCcMath math;
    [SerializeField]
    private Transform propellorFL;
    [SerializeField]
    private Transform propellorFR;
    [SerializeField]
    private Transform propellorRL;
    [SerializeField]
    private Transform propellorRR;
    private float time;
    private Quaternion quat;
    private enum DroneState { Ready, Fly, Wait, FlyReturn }
    private DroneState state;

    void Start()
    {
        // Starting in Fly skips the first startWaitTime delay; Ready is only reached after the
        // first return.
        state = DroneState.Fly;
    }

    void UpdateRotation()
    {
        // Turns each propeller 2133 degrees per second about its local Y axis, scaled by frame
        // time so the speed does not depend on frame rate.
        float rotSpeed = Time.deltaTime * 2133;
        propellorFL.Rotate(0, rotSpeed, 0);
        propellorFR.Rotate(0, rotSpeed, 0);
        propellorRL.Rotate(0, rotSpeed, 0);
        propellorRR.Rotate(0, rotSpeed, 0);
    }

    /// <summary>
    /// Quadratic ease-in-out from startValue to startValue plus change over duration; with change
    /// and duration both 10, time 2.5 gives 1.25, time 5 gives 5 and time 10 gives 10.
    /// </summary>
    float ease(float time, float startValue, float change, float duration)
    {
        time /= duration / 2;
        if (time < 1) return change / 2 * time * time + startValue;
        time--;
        return -change / 2 * (time * (time - 2) - 1) + startValue;
    }


    void Update()
    {
        switch (state)
        {
            case DroneState.Ready:
                time += Time.deltaTime;

                if (time > startWaitTime)
                {
                    state = DroneState.Fly;
                    time = 0;
                }
                break;
            case DroneState.Fly:
                // Under 2.5 seconds the clock runs at half speed, which slows the take-off.
                if (time < 2.5f) time += Time.deltaTime / 2;
                else time += Time.deltaTime;
                float timeSpent = ease(time, 0, flyTime, flyTime);

                transform.position = math.Math.CalcByDistanceRatio(BansheeGz.BGSpline.Curve.BGCurveBaseMath.Field.Position, timeSpent/flyTime);
                if (time > flyTime)
                {

                    state = DroneState.Wait;
                    time = 0;
                }
                UpdateRotation();

                break;
            case DroneState.Wait:
                time += Time.deltaTime;
                if (time > returnWaitTime)
                {
                    state = DroneState.FlyReturn;
                    // The return leg counts down from flyTime, so the distance ratio below runs
                    // linearly from 1 to 0 without easing.
                    time = flyTime;
                }
                break;
            case DroneState.FlyReturn:
                if (time < 2.5) time -= Time.deltaTime / 2;
                else time -= Time.deltaTime;

                transform.position = math.Math.CalcByDistanceRatio(BansheeGz.BGSpline.Curve.BGCurveBaseMath.Field.Position, time/flyTime);
                if (time < 0)
                {
                    state = DroneState.Ready;
                    time = 0;
                }
                UpdateRotation();
                break;
        }

    }
}
