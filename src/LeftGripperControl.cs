/*
 * Drives six gripper joints toward angles given in radians. SetTargets adds each angle, in
 * degrees, to the base z that Awake captured, and Update eases each joint a fifth of the way per
 * frame.
 */
using UnityEngine;

public class LeftGripperControl : MonoBehaviour
{
    public Transform[] joints = new Transform[6];

    Quaternion[] rotations = new Quaternion[6];
    float[] bases = new float[6];
    public Vector3[] eulers = new Vector3[6];
    private void Awake()
    {
        for (int i = 0; i < bases.Length; i++)
        {
            bases[i] = eulers[i].z;
        }
    }

    public void SetTargets(float[] angles)
    {
        // Arrays of any other length are ignored, and the previous targets stay.
        if (angles.Length != 6)
            return;
        for (int i = 0; i < angles.Length; i++)
        {
            eulers[i].z = bases[i] + (angles[i] * Mathf.Rad2Deg);
            rotations[i] = Quaternion.Euler(eulers[i]);
        }
    }

    private void Update()
    {
        for (int i = 0; i < joints.Length; i++)
        {
            joints[i].localRotation = Quaternion.Lerp(joints[i].localRotation, rotations[i], 0.2f);
        }
    }
}
