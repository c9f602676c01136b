/*
 * Animates a six-joint arm on fixed axes: the shoulder, forearm and wrist 1 turn about y, and the
 * upper arm and wrists 2 and 3 turn about x. Awake stores each joint's configured Euler component
 * as its base. Either SetTargets overload converts radian angles to degrees, adds them to those
 * bases and caches the target rotations. Update then eases each joint toward its target.
 */
using UnityEngine;

public class RobotHandControl : MonoBehaviour
{
    public Transform Shoulder;

    public Transform UpperArm;

    public Transform ForeArm;

    public Transform Wrist1;

    public Transform Wrist2;

    public Transform Wrist3;

    public Quaternion TargetShoulderRot;

    public Quaternion TargetUpperArmRot;

    public Quaternion TargetForeArmRot;

    public Quaternion Wrist1Rot;

    public Quaternion Wrist2Rot;

    public Quaternion Wrist3Rot;

    /// <summary>
    /// Rest values of each driven Euler component, captured in Awake before any target is set.
    /// </summary>
    public float ShoulderBase;

    public float UpperArmBase;

    public float ForeArmBase;

    public float wrist1Base;

    public float wrist2Base;

    public float wrist3Base;

    /// <summary>
    /// Rest Euler angles set in the inspector. SetTargets overwrites the driven component, so after
    /// the first call only the other two components keep their authored values.
    /// </summary>
    public Vector3 shoulderEuler;
    public Vector3 upperArmEuler;
    public Vector3 foreArmEuler;
    public Vector3 wrist1Euler;
    public Vector3 wrist2Euler;
    public Vector3 wrist3Euler;



    private void Awake()
    {
        ShoulderBase = shoulderEuler.y;
        UpperArmBase = upperArmEuler.x;
        ForeArmBase = foreArmEuler.y;

        wrist1Base = wrist1Euler.y;
        wrist2Base = wrist2Euler.x;
        wrist3Base = wrist3Euler.x;
    }

    /// <summary>
    /// Needs at least six angles in radians, shoulder first and wrist 3 last; for example, a
    /// shoulder base of 10 with angles[0] = pi/2 gives y = 100.
    /// </summary>
    public void SetTargets(float[] angles)
    {
       
        shoulderEuler.y = ShoulderBase + (angles[0] * Mathf.Rad2Deg);
        TargetShoulderRot = Quaternion.Euler(shoulderEuler);

        upperArmEuler.x = UpperArmBase + (angles[1] * Mathf.Rad2Deg);
        TargetUpperArmRot = Quaternion.Euler(upperArmEuler);

        foreArmEuler.y = ForeArmBase + (angles[2] * Mathf.Rad2Deg);
        TargetForeArmRot = Quaternion.Euler(foreArmEuler);

        wrist1Euler.y = wrist1Base + (angles[3] * Mathf.Rad2Deg);
        Wrist1Rot = Quaternion.Euler(wrist1Euler);

        wrist2Euler.x = wrist2Base + (angles[4]*Mathf.Rad2Deg);
        Wrist2Rot = Quaternion.Euler(wrist2Euler);

        wrist3Euler.x = wrist3Base + (angles[5]*Mathf.Rad2Deg);
        Wrist3Rot = Quaternion.Euler(wrist3Euler);
    }

    /// <summary>
    /// Applies the same mapping as the array overload, with the six angles passed separately; this
    /// is the form RoboControl calls.
    /// </summary>
    public void SetTargets(float ShoulderAngle, float UpperArmAngle, float ForeArmAngle,
        float wrist1Angle, float wrist2Angle, float wrist3Angle)
    {

        shoulderEuler.y = ShoulderBase + (ShoulderAngle * Mathf.Rad2Deg);
        TargetShoulderRot = Quaternion.Euler(shoulderEuler);

        upperArmEuler.x = UpperArmBase + (UpperArmAngle * Mathf.Rad2Deg);
        TargetUpperArmRot = Quaternion.Euler(upperArmEuler);

        foreArmEuler.y = ForeArmBase + (ForeArmAngle * Mathf.Rad2Deg);
        TargetForeArmRot = Quaternion.Euler(foreArmEuler);

        wrist1Euler.y = wrist1Base + (wrist1Angle * Mathf.Rad2Deg);
        Wrist1Rot = Quaternion.Euler(wrist1Euler);

        wrist2Euler.x = wrist2Base + (wrist2Angle * Mathf.Rad2Deg);
        Wrist2Rot = Quaternion.Euler(wrist2Euler);

        wrist3Euler.x = wrist3Base + (wrist3Angle * Mathf.Rad2Deg);
        Wrist3Rot = Quaternion.Euler(wrist3Euler);
    }

    /// <summary>
    /// A fixed factor of 0.2 covers a fifth of the remaining rotation each frame, so joints
    /// approach their targets smoothly instead of snapping.
    /// </summary>
    private void Update()
    {
        Shoulder.localRotation = Quaternion.Lerp(Shoulder.localRotation, TargetShoulderRot, 0.2f);
        UpperArm.localRotation = Quaternion.Lerp(UpperArm.localRotation, TargetUpperArmRot, 0.2f);
        ForeArm.localRotation = Quaternion.Lerp(ForeArm.localRotation, TargetForeArmRot, 0.2f);

        Wrist1.localRotation = Quaternion.Lerp(Wrist1.localRotation, Wrist1Rot, 0.2f);
        Wrist2.localRotation = Quaternion.Lerp(Wrist2.localRotation, Wrist2Rot, 0.2f);
        Wrist3.localRotation = Quaternion.Lerp(Wrist3.localRotation, Wrist3Rot, 0.2f);
    }
}
