/*
 * Animates an arm from per-joint settings and supplies shared conversions for robot data.
 * RoboHandControl subscribes in Awake to JointDataEvent and keeps only messages whose key matches
 * dataKey. It turns each radian angle into a rotation about one configured axis, added to that
 * joint's base Euler angles, and Update eases the joints toward those rotations. RobotConstants
 * maps xyz and rpy arrays into Unity vectors and quaternions, and reads SmartFox numbers whatever
 * their stored type.
 */
using System;
using UnityEngine;
public enum AngleAxis
{
    X, Y, Z
}
/// <summary>
/// Inspector settings for one joint: the transform to drive, its rest Euler angles, the axis the
/// angle turns about and a sign applied to the angle.
/// </summary>
[Serializable]
public class JointData
{
    public Transform jointTransform;
    public Vector3 baseAngles;
    public AngleAxis axis;
    public float angleDirection = 1f;
}
public class RoboHandControl : MonoBehaviour
{
    public JointData[] jointsData;

    Quaternion[] targetRotations;

    public GameObject handRoot;

    public string dataKey = "rightArm";
    /// <summary>
    /// sequence of joint angles.
    /// </summary>
    public float[] angles = new float[7];

    private void Awake()
    {
        // Sized once from jointsData, so jointsData must be assigned before Awake and must not be
        // resized later.
        targetRotations = new Quaternion[jointsData.Length];
        RemoteObjectEvents.JointDataEvent += SetTargets;
    }

    private void OnDestroy()
    {
        RemoteObjectEvents.JointDataEvent -= SetTargets;
    }

    public void SetTargets(string key, float[] targetAnlges)
    {
        if (key == dataKey)
        {
            // A null angle array for this key hides the hand and leaves the targets unchanged; any
            // non-null array shows the hand again.
            if (targetAnlges == null)
            {
                if (handRoot != null)
                    handRoot.SetActive(false);
                return;
            }
            else
            {
                if (handRoot != null)
                    handRoot.SetActive(true);
            }
            for (int i = 0; i < jointsData.Length; i++)
            {
                // Shorter arrays update only the leading joints, and extra angles are ignored. For
                // example, with axis Z, base z 90, direction -1 and angle 0.5 rad, z becomes 90 -
                // 28.6 = 61.4 degrees.
                if (targetAnlges.Length > i)
                {
                    Vector3 angles = jointsData[i].baseAngles;
                    switch (jointsData[i].axis)
                    {
                        case AngleAxis.X:
                            angles.x = jointsData[i].baseAngles.x + (jointsData[i].angleDirection * targetAnlges[i] * Mathf.Rad2Deg);
                            break;
                        case AngleAxis.Y:
                            angles.y = jointsData[i].baseAngles.y + (jointsData[i].angleDirection * targetAnlges[i] * Mathf.Rad2Deg);
                            break;
                        case AngleAxis.Z:
                            angles.z = jointsData[i].baseAngles.z + (jointsData[i].angleDirection * targetAnlges[i] * Mathf.Rad2Deg);
                            break;
                    }

                    targetRotations[i] = Quaternion.Euler(angles);
                }
            }
        }
    }

    private void Update()
    {
        for (int i = 0; i < jointsData.Length; i++)
        {
            // Moves each joint 20% of its remaining rotation per frame, so the approach speed
            // depends on frame rate.
            jointsData[i].jointTransform.localRotation = Quaternion.Lerp(jointsData[i].jointTransform.localRotation, targetRotations[i], 0.2f);
        }
    }
}

public class RobotConstants
{
    public static string[] sideKeys = new string[] {"left","right" };

    public static string[] GetSideKeys()
    {
        return sideKeys;
    }
    public static Quaternion KlamptRotToQuat(float[] rpy)
    {
        // Turns rpy in radians into Unity Euler degrees: element 1 becomes x, element 2 negated
        // becomes y, and element 0 negated becomes z.
        return Quaternion.Euler((Mathf.Rad2Deg * rpy[1]), -(Mathf.Rad2Deg * rpy[2]), -(Mathf.Rad2Deg * rpy[0]));
    }

    public static Quaternion KlamptRotToQuat(Sfs2X.Entities.Data.ISFSArray rpy)
    {
        return KlamptRotToQuat(
            new float[] {
                    GetValue(rpy,0),
                    GetValue(rpy,1),
                    GetValue(rpy,2)
            });
    }

    public static Vector3 KlamptPosToPos(float[] xyz)
    {
        // Swaps axes between coordinate frames; for example, (1, 2, 3) becomes (-2, 3, 1).
        return new Vector3(-xyz[1], xyz[2], xyz[0]);
    }

    public static Vector3 KlamptPosToPos(Sfs2X.Entities.Data.ISFSArray xyz)
    {
        return KlamptPosToPos(
            new float[] {
                GetValue(xyz,0),
                GetValue(xyz,1),
                GetValue(xyz,2)
            });
    }

    /// <summary>
    /// Tries float, then double, then int, moving on only after an InvalidCastException. Other
    /// exceptions, and a failing int read, propagate to the caller.
    /// </summary>
    public static float GetValue(Sfs2X.Entities.Data.ISFSArray array, int index)
    {
        float val = 0;
        try
        {
            val = array.GetFloat(index);
        }catch(InvalidCastException e)
        {
            try
            {
                val = (float)array.GetDouble(index);
            }catch(InvalidCastException e2)
            {
                val = array.GetInt(index);
            }
        }
        return val;
    }

    /// <summary>
    /// Uses the same fallback order as the array version, but reads a named key.
    /// </summary>
    public static float GetValue(Sfs2X.Entities.Data.ISFSObject sfso, string key)
    {
        try
        {
            return sfso.GetFloat(key);
        }
        catch (InvalidCastException e)
        {
            try
            {
                return (float)sfso.GetDouble(key);
            }
            catch (InvalidCastException e2)
            {
                return sfso.GetInt(key);
            }
        }
    }
}
