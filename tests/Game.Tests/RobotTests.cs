/*
 * Sends robot telemetry as SmartFox objects from a second client in the cockpit room and polls
 * engine frames until the scene reflects it. The first message carries the arm and gripper joint
 * angles, the base position and three ultrasonic readings. A second message drops the right arm
 * and the robot state. Joints and the arrow are compared within tolerances, since they approach
 * their targets over several frames.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Robot mode, from the program's start: the robot session's passcode (1008) leads to the cockpit, and the robot
    /// (a second client in the room) sends its telemetry, which drives the arms, the gripper, the map arrow and the
    /// ultrasonic sensor colours.</summary>
    public class RobotTests : SessionTest
    {
        [Fact]
        public void RobotTelemetryMovesTheArmsTheGripperTheMapArrowAndTheSensorColours()
        {
            // The robot client joins before the passcode is entered and stays in the room to send
            // telemetry.
            DroneClient robot = JoinCockpit("1008");
            Assert.True(GameStateManager.IsRobotMode);
            RoboControl control = Find<RoboControl>();
            GameObject hand = Find<RoboHandControl>().handRoot;
            // The right hand is hidden until a message carrying rightArm arrives.
            Assert.False(hand.activeSelf);

            SFSObject config = new SFSObject();
            config.PutSFSArray("leftArm", Doubles(0.1, 0.2, 0.3, 0.4, 0.5, 0.6));
            SFSArray right = new SFSArray();
            // The right arm is sent as ints, yet its first value of 1 is expected as 1 radian on
            // the shoulder, like a double.
            foreach (int v in new[] { 1, 0, 0, 0, 0, 0 }) right.AddInt(v);
            config.PutSFSArray("rightArm", right);
            // Of these nine values, the 0.5 at index 3 is expected on gripper joints[2] as -0.5
            // rad about z.
            config.PutSFSArray("leftGripper", Doubles(0.1, 0, 0, 0.5, 0, 0, 0, 0, 0.3));
            SFSObject position = new SFSObject();
            // The base (0.2, 0.1) is expected to put the map arrow at (10, 5, 0), which is 50
            // units per unit on both axes.
            position.PutSFSArray("base", Doubles(0.2, 0.1));
            SFSObject state = new SFSObject();
            state.PutSFSObject("Position", position);
            // The readings 0.5, null and 2.0 are expected to give materials 0, 1 and 2 the colours
            // yellow-half (0.5, 0.5, 0), the fixed (24, 117, 140)/255 and green.
            SFSArray ultrasonic = Doubles(0.5);
            ultrasonic.AddNull();
            ultrasonic.AddDouble(2.0);
            SFSObject sensors = new SFSObject();
            sensors.PutSFSArray("ultrasonic", ultrasonic);
            SFSObject telemetry = new SFSObject();
            telemetry.PutSFSObject("currentConfig", config);
            telemetry.PutSFSObject("robotState", state);
            telemetry.PutSFSObject("sensors", sensors);
            robot.SendPublic("robot_telemetry", telemetry);

            Material[] materials = Find<SensorData>().materials;
            // The wait is on material 2 only, because one message sets all three materials; the
            // others are then asserted at once.
            Assert.True(RunUntil(() => materials[2].color == Color.green, 5f), "sensor colour " + materials[2].color);
            Assert.Equal(new Color(0.5f, 0.5f, 0f, 1f), materials[0].color);
            Assert.Equal(new Color(24f / 255, 117f / 255, 140f / 255), materials[1].color);
            Assert.True(hand.activeSelf);

            // the joints close on their targets (radians sent, signs as the models turn)
            Quaternion leftShoulder = Quaternion.Euler(0, -0.1f * Mathf.Rad2Deg, 0);
            Quaternion rightShoulder = Quaternion.Euler(0, -1f * Mathf.Rad2Deg, 0);
            Quaternion leftWrist3 = Quaternion.Euler(-0.6f * Mathf.Rad2Deg, 0, 0);
            Quaternion gripperJoint2 = Quaternion.Euler(0, 0, -0.5f * Mathf.Rad2Deg);
            Transform arrow = Find<RobotMap>().arrow;
            // The 0.5 degree and 0.1 unit tolerances let the joints and the arrow settle within 5
            // s.
            Assert.True(RunUntil(() => Quaternion.Angle(control.leftArm.Shoulder.localRotation, leftShoulder) < 0.5f
                && Quaternion.Angle(control.leftArm.Wrist3.localRotation, leftWrist3) < 0.5f
                && Quaternion.Angle(control.rightArm.Shoulder.localRotation, rightShoulder) < 0.5f
                && Quaternion.Angle(control.leftGripper.joints[2].localRotation, gripperJoint2) < 0.5f
                && Vector3.Distance(arrow.localPosition, new Vector3(10f, 5f, 0f)) < 0.1f, 5f),
                "left shoulder " + control.leftArm.Shoulder.localRotation.eulerAngles + ", gripper " + control.leftGripper.joints[2].localRotation.eulerAngles + ", arrow " + arrow.localPosition);

            // A message without the right arm: the left arm moves, the right hand hides, the sensors apply.
            config = new SFSObject();
            config.PutSFSArray("leftArm", Doubles(0.4, 0, 0, 0, 0, 0));
            telemetry = new SFSObject();
            telemetry.PutSFSObject("currentConfig", config);
            sensors = new SFSObject();
            sensors.PutSFSArray("ultrasonic", Doubles(0.0));
            telemetry.PutSFSObject("sensors", sensors);
            robot.SendPublic("robot_telemetry", telemetry);
            // A reading of 0.0 is expected to turn material 0 red. Without rightArm the hand
            // hides, while the left shoulder follows its new 0.4 rad.
            Assert.True(RunUntil(() => materials[0].color == Color.red && !hand.activeSelf
                && Quaternion.Angle(control.leftArm.Shoulder.localRotation, Quaternion.Euler(0, -0.4f * Mathf.Rad2Deg, 0)) < 0.5f, 5f),
                "sensor colour " + materials[0].color + ", right hand shown " + hand.activeSelf);
            AssertNoErrors();
        }

        /// <summary>
        /// Packs the values into an SFSArray as doubles, in order.
        /// </summary>
        private static SFSArray Doubles(params double[] values)
        {
            SFSArray array = new SFSArray();
            foreach (double v in values) array.AddDouble(v);
            return array;
        }
    }
}
