/*
 * Routes robot telemetry to the arm and gripper models. Start subscribes UpdateRoboAngles to
 * roboTargetAngles, and OnDestroy unsubscribes it. A message may carry leftArm, rightArm and
 * leftGripper arrays. Each array that is present is read as floats, sign-adjusted and passed to
 * the matching SetTargets.
 */
using UnityEngine;
using Sfs2X.Entities.Data;



public class RoboControl : MonoBehaviour
{
    public RobotHandControl leftArm;
    public RobotHandControl rightArm;

    public LeftGripperControl leftGripper;

    // ----- Utilities ----

    public int[] left = new int[6];
    public int[] right = new int[6];

    public float[] leftGripAngles = new float[6];

    private void Start()
    {
        Network.RobotTelemetry.roboTargetAngles += UpdateRoboAngles;
    }

    private void OnDestroy()
    {
        Network.RobotTelemetry.roboTargetAngles -= UpdateRoboAngles;
    }

    private void UpdateRoboAngles(ISFSObject sfso)
    {
        var leftArmAngles = sfso.GetSFSArray("leftArm");
        var rightArmAngles = sfso.GetSFSArray("rightArm");
        // The signs flip selected joints to match the model's axes; both arms use the same
        // pattern.
        // A missing arm is left where it is (its hand is hidden by the joint listeners).
        if (leftArmAngles != null)
        {
            leftArm.SetTargets(-getValue(leftArmAngles, 0),
                getValue(leftArmAngles, 1),
                -getValue(leftArmAngles, 2),
                getValue(leftArmAngles, 3),
                -getValue(leftArmAngles, 4),
                -getValue(leftArmAngles, 5));
        }
        if (rightArmAngles != null)
        {
            rightArm.SetTargets(-getValue(rightArmAngles, 0),
                getValue(rightArmAngles, 1),
                -getValue(rightArmAngles, 2),
                getValue(rightArmAngles, 3),
                -getValue(rightArmAngles, 4),
                -getValue(rightArmAngles, 5));
        }

        ISFSArray leftGripperAngles = sfso.GetSFSArray("leftGripper");
        if (leftGripperAngles != null)
        {
            // Six entries are picked from the gripper array, at indices 0, 1, 3, 5, 6 and 8, with
            // those from 3 and 8 negated; the array is therefore read up to index 8.
            float[] gripperangles = new float[6]
            {
                getValue(leftGripperAngles, 0),
                getValue(leftGripperAngles, 1),
                -getValue(leftGripperAngles, 3),
                getValue(leftGripperAngles, 5),
                getValue(leftGripperAngles, 6),
                -getValue(leftGripperAngles, 8),
            };

            leftGripper.SetTargets(gripperangles);
        }
    }

    /// <summary>
    /// Reads an entry as a double and falls back to an int on any exception; for example, a 3
    /// stored as an int comes back as 3.0f.
    /// </summary>
    private float getValue(ISFSArray array, int index)
    {
        float val = 0;
        try
        {
            val = (float)array.GetDouble(index);
        }catch(System.Exception e)
        {
            // If the int read also throws, the exception leaves UpdateRoboAngles and the remaining
            // targets in that message are not set.
            val = array.GetInt(index);
        }
        return val;
    }
}
