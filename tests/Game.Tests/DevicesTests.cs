using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using SGCore.SG;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Game.Tests
{
    /// <summary>The devices of the cockpit, from the program's start: gloves, gamepad, XR controllers and trackers are
    /// the stand-ins' and connected by the test; the crew (a second client in the room) sends haptics.</summary>
    public class DevicesTests : SessionTest
    {
        /// <summary>
        /// The public-message channel argument passed to WaitFor.
        /// </summary>
        private const string Pub = DroneClient.Public;

        // ---------------- gloves ----------------

        [Fact]
        public void ConnectedGlovesGiveTheirHandDataAndTheCrewsForceFeedbackAndBuzzReachTheRightGlove()
        {
            // Both gloves are connected and given readings before the cockpit scene is built.
            SenseGlove left = Gloves.Connect(false), right = Gloves.Connect(true);
            Gloves.SetFlexion(left, new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f });
            Gloves.SetFlexion(right, new[] { 0.9f, 0.8f, 0.7f, 0.6f, 0.5f });
            Gloves.SetSensorAngles(left, Angles(1f));
            Gloves.SetSensorAngles(right, Angles(-1f));
            // the gloves are on before the cockpit opens
            Scenes.Get("cockpit").Setup = build =>
            {
                // The cockpit's Setup hook attaches each glove both to the manager's hand and to
                // the matching hand component's sghand, so all of them find a glove as soon as the
                // scene exists.
                SenseGloveManager m = build.Get<SenseGloveManager>();
                Gloves.Attach(m.leftHand, left);
                Gloves.Attach(m.rightHand, right);
                Gloves.Attach(build.Get<SenseGloveLeftHand>().sghand, left);
                Gloves.Attach(build.Get<SenseGloveRightHand>().sghand, right);
            };
            DroneClient crew = JoinCockpit("1001");

            SenseGloveManager manager = Find<SenseGloveManager>();
            // The flexion arrays being filled for both hands marks the gloves as read.
            Assert.True(RunUntil(() => manager.flexionLeft != null && manager.flexionRight != null, 5f));
            Assert.True(manager.leftHand.HandModelEnabled);
            Assert.True(manager.rightHand.HandModelEnabled);
            // per hand: flexion of fingers 1-4, then the four sensor angles of finger 0
            ISFSObject hands = manager.GetData();
            // The left hand's flexion is 0.1 to 0.5. Finger 0's 0.1 is dropped, leaving 0.2 to
            // 0.5, followed by Angles(1f)[0], which is 1, 1.1, 1.2, 1.3.
            Assert.Equal(new[] { 0.2f, 0.3f, 0.4f, 0.5f }.Concat(Angles(1f)[0]), hands.GetFloatArray("fingersLeft"));
            Assert.Equal(new[] { 0.8f, 0.7f, 0.6f, 0.5f }.Concat(Angles(-1f)[0]), hands.GetFloatArray("fingersRight"));

            SenseGloveRightHand rightHand = Find<SenseGloveRightHand>();
            // Force feedback of 20 to 100 is sent to the right hand for 0.5 s. The glove should
            // get the levels unchanged, and each finger material's _Alpha should be level / 100,
            // so 20 becomes 0.2 and 100 becomes 1.
            crew.SendPublic("sghaptics", Haptics("ffb", 0.5, 20, 40, 60, 80, 100));
            Assert.True(RunUntil(() => Gloves.LastForceFeedback(right) != null, 5f), "no force feedback");
            Assert.Equal(new[] { 20, 40, 60, 80, 100 }, Gloves.LastForceFeedback(right));
            Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f }, rightHand.fingerMaterials.Select(m => m.GetFloat("_Alpha")));
            // the forces are released when their time is up
            Assert.True(RunUntil(() => Gloves.LastForceFeedback(right).All(f => f == 0), 3f));
            // When the forces are released, the finger highlights go back to 0 as well.
            Assert.All(rightHand.fingerMaterials, m => Assert.Equal(0f, m.GetFloat("_Alpha")));

            crew.SendPublic("sghaptics", Haptics("buzz", 0.3, 10, 0, 0, 0, 50));
            Assert.True(RunUntil(() => Gloves.LastBuzz(right).levels != null, 5f), "no buzz");
            // The buzz levels and the 0.3 s duration should reach the glove. Finger 4's level of
            // 50 shows as an alpha of 0.5.
            Assert.Equal(new[] { 10, 0, 0, 0, 50 }, Gloves.LastBuzz(right).levels);
            Assert.Equal(0.3f, Gloves.LastBuzz(right).duration, 3);
            Assert.Equal(0.5f, rightHand.fingerMaterials[4].GetFloat("_Alpha"));
            // Every message says isLeftHand false, so the left glove must get nothing.
            Assert.Null(Gloves.LastForceFeedback(left));
            Assert.Null(Gloves.LastBuzz(left).levels);

            // the program's own haptics message (zero levels) comes back and is applied too
            Do("call SmartfoxManager.SendHaptic");
            Assert.NotNull(crew.WaitFor("sghaptics", 5f, Pub));
            // The program's own message carries zero levels. Once it is applied, the right glove's
            // buzz levels are all zero.
            Assert.True(RunUntil(() => Gloves.LastBuzz(right).levels.All(b => b == 0), 5f));
            AssertNoErrors();
        }

        [Fact]
        public void GlovesConnectedAfterTheCockpitOpensGiveTheirHandData()
        {
            JoinCockpit("1001");
            SenseGloveManager manager = Find<SenseGloveManager>();
            SenseGlove left = Gloves.Connect(false), right = Gloves.Connect(true);
            Gloves.SetSensorAngles(left, Angles(1f));
            Gloves.SetSensorAngles(right, Angles(-1f));
            Gloves.Attach(manager.leftHand, left);
            Gloves.Attach(manager.rightHand, right);
            // These gloves are attached after the cockpit is running, so the test waits for the
            // manager to pick them up.
            Assert.True(RunUntil(() => manager.leftSenseGlove != null && manager.rightSenseGlove != null, 5f));
            ISFSObject hands = manager.GetData();
            // Skip(4) drops the four flexion values and leaves finger 0's sensor angles. Flexion
            // is not set in this test.
            Assert.Equal(Angles(1f)[0], hands.GetFloatArray("fingersLeft").Skip(4));
            Assert.Equal(Angles(-1f)[0], hands.GetFloatArray("fingersRight").Skip(4));
            AssertNoErrors();
        }

        // ---------------- haptics ----------------

        [Fact]
        public void HapticsPulsesPlayAfterTheVideoLagOnTheGamepadOrElseOnTheControllers()
        {
            Gamepad pad = Gamepads.Connect();
            DroneClient drone = JoinCockpit("1001");
            SFSObject settings = new SFSObject();
            settings.PutDouble("video_lag", 0.3);
            settings.PutInt("compass", 0);
            settings.PutInt("arAlt", 0);
            settings.PutBool("units", DroneSettings.isMetricUnits);
            // compass 0, arAlt 0 and the current units are sent with the lag, so only the video
            // lag of 0.3 s changes.
            drone.SendPublic("compass_lag", settings);
            Assert.True(RunUntil(() => Math.Abs(DroneSettings.videoLag - 0.3f) < 0.001f, 5f));

            // a right pulse, then a left one 0.15 s later: each plays a video lag after it came
            Stopwatch clock = Stopwatch.StartNew();
            // A right pulse of 255 for 200 ms is sent first. The left pulse of 102 follows about
            // 0.15 s later.
            drone.SendPublic("haptics", Pulses("right", 255, 200));
            // RunUntil is used here only as a timed wait that keeps frames running, so its result
            // is not checked.
            RunUntil(() => clock.Elapsed.TotalSeconds > 0.15, 1f);
            drone.SendPublic("haptics", Pulses("left", 102, 200));
            Assert.True(RunUntil(() => Gamepads.MotorSpeeds(pad).high > 0, 5f), "the right motor did not run");
            // The right motor must not start until at least 0.3 s, the video lag, after the pulse
            // was sent.
            Assert.True(clock.Elapsed.TotalSeconds >= 0.3, "played before the video lag: " + clock.Elapsed.TotalSeconds);
            // The right side drives the high-frequency motor at 255 / 255 = 1. The left side
            // drives the low one at 102 / 255 = 0.4.
            Assert.Equal(1f, Gamepads.MotorSpeeds(pad).high);
            Assert.Equal(0f, Gamepads.MotorSpeeds(pad).low);
            Assert.True(RunUntil(() => Gamepads.MotorSpeeds(pad).low > 0, 5f), "the left motor did not run");
            Assert.Equal(0.4f, Gamepads.MotorSpeeds(pad).low, 3);
            // After both pulses' durations, both motors should be back at zero.
            Assert.True(RunUntil(() => Gamepads.MotorSpeeds(pad) == (0f, 0f), 5f), "the motors did not stop");

            // without a gamepad the XR controllers vibrate
            Gamepads.DisconnectAll();
            UnityEngine.XR.InputDevice controller = XRDevices.Connect("right controller", InputDeviceCharacteristics.Right);
            // With no gamepad connected, the pulse should go to the XR controller instead. 51 /
            // 255 gives an amplitude of 0.2, and 100 ms gives 0.1 s.
            drone.SendPublic("haptics", Pulses("right", 51, 100));
            Assert.True(RunUntil(() => XRDevices.HapticImpulses(controller).Count > 0, 5f), "the controller did not vibrate");
            Assert.Equal(0.2f, XRDevices.HapticImpulses(controller)[0].amplitude, 3);
            Assert.Equal(0.1f, XRDevices.HapticImpulses(controller)[0].duration, 3);
            AssertNoErrors();
        }

        [Fact]
        public void AHoveredButtonPulsesTheControllerAndTheVibrationStrengthIsShared()
        {
            DroneClient crew = JoinCockpit("1001");
            UnityEngine.XR.InputDevice controller = XRDevices.Connect("right controller", InputDeviceCharacteristics.Right);
            GameObject settingsButton = Find<SettingsButton>().gameObject;
            // A pointer entering the settings button gives one impulse at once, of 0.1 for 0.05 s.
            // No frame is run before the check.
            ExecuteEvents.Execute(settingsButton, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.Single(XRDevices.HapticImpulses(controller));
            Assert.Equal(0.1f, XRDevices.HapticImpulses(controller)[0].amplitude, 3);
            Assert.Equal(0.05f, XRDevices.HapticImpulses(controller)[0].duration, 3);

            // the crew's setting shows on the slider
            Slider slider = Find<VibrationSettings>().sliderObject.GetComponent<Slider>();
            SFSObject setting = new SFSObject();
            setting.PutFloat("val", 0.4f);
            // The crew's vibration strength should set both the slider and the shared static
            // value.
            crew.SendPublic("vibration_setting", setting);
            Assert.True(RunUntil(() => Math.Abs(slider.value - 0.4f) < 0.001f, 5f), "slider " + slider.value);
            Assert.Equal(0.4f, VibrationSettings.vibrationStrenth);

            // the user's setting goes to the others
            ExecuteEvents.Execute(slider.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            slider.value = 0.7f;
            Assert.Equal(0.7f, crew.WaitFor("vibration_setting", 5f, Pub).Data.GetFloat("val"));
            Assert.Equal(0.7f, VibrationSettings.vibrationStrenth);
            AssertNoErrors();
        }

        // ---------------- trackers, gamepad cursor, desktop pointer ----------------

        [Fact]
        public void TrackersNamedInTheLayoutAreCreatedAndTheTKeyHidesTheirModels()
        {
            UsePrivateServer();
            JsonNode layout = JsonNode.Parse(File.ReadAllText(ServerData("uiconf_enterpriserobot.json")));
            // The layout is edited to turn on the two elbow trackers.
            layout["xrtrackers"]["leftelbow"] = true;
            layout["xrtrackers"]["rightelbow"] = true;
            Server.SetReply("uiconf", layout.ToJsonString());
            JsonNode codes = JsonNode.Parse(File.ReadAllText(ServerData("checkpasscode.json")));
            // Room 1001's passcode reply points its uiconf at the server's uiconf action, so the
            // edited layout is the one served.
            codes["replies"]["1001"]["info"]["uiconf"] = "{base}admin/api.php?action=uiconf";
            Server.SetReply("checkpasscode", codes.ToJsonString());
            JoinCockpit("1001");

            Transform trackers = ViveTrackerManager.Instance.transform;
            // One child is expected per enabled tracker, named after its prefab, in the order
            // left, then right.
            Assert.Equal(new[] { "leftelbowPrefab(Clone)", "rightelbowPrefab(Clone)" }, Enumerable.Range(0, trackers.childCount).Select(i => trackers.GetChild(i).name));
            trackers.GetChild(1).position = new Vector3(0.3f, 1.2f, 0f);
            ISFSObject data = ViveTrackerManager.Instance.GetTrackerData();
            float[] sent = data.GetSFSObject("rightelbow").GetFloatArray("position");
            // A moved tracker's position should come out as a three-float array, within 1 mm.
            Assert.True(Vector3.Distance(new Vector3(sent[0], sent[1], sent[2]), new Vector3(0.3f, 1.2f, 0f)) < 0.001f, string.Join(",", sent));
            Assert.NotNull(data.GetSFSObject("leftelbow"));
            // Trackers not named in the layout, such as waist, are left out of the data.
            Assert.False(data.ContainsKey("waist"));

            TrackersControl models = Find<TrackersControl>();
            // Each T press toggles both tracker models.
            Do("key T");
            Assert.True(RunUntil(() => !models.leftTackerModel.activeSelf, 2f));
            Assert.False(models.rightTrackerModel.activeSelf);
            Do("key T");
            Assert.True(RunUntil(() => models.leftTackerModel.activeSelf && models.rightTrackerModel.activeSelf, 2f));
            AssertNoErrors();
        }

        [Fact]
        public void TheGamepadCursorFollowsTheGamepadAndADesktopClickReachesTheClickedButton()
        {
            Gamepad pad = Gamepads.Connect();
            DroneClient drone = JoinCockpit("1001");
            // The gamepad icon shows because a pad was connected before joining. The cursor starts
            // hidden.
            Assert.True(Find<GamePadIcon>().GetComponent<Image>().enabled);
            RectTransform cursor = Field<RectTransform>(Find<GamePadCursor>(), "cursor");
            Assert.False(cursor.gameObject.activeSelf);

            // west switches the sticks to pointing: the cursor shows, and the right stick moves it
            Gamepads.Tap(pad.buttonWest);
            Assert.True(RunUntil(() => cursor.gameObject.activeSelf, 2f), "the cursor did not show");
            Gamepads.SetStick(pad.rightStick, new Vector2(0.5f, 0f));
            // Half right-stick deflection should move the cursor more than 10 px. Once the stick
            // is released, it should have stayed within 50 px.
            Assert.True(RunUntil(() => cursor.anchoredPosition.x > 10f, 2f), "cursor at " + cursor.anchoredPosition);
            Gamepads.SetStick(pad.rightStick, Vector2.zero);
            Assert.True(cursor.anchoredPosition.x <= 50f);
            Assert.Equal(cursor.position, GamePadCursor.CursorPosition);

            // the settings button, 2 m in front of the camera, clicked with the mouse at the screen's middle
            Camera cam = Camera.main;
            Component button = Find<SettingsButton>();
            // The button is put 2 m ahead of the main camera and given a BoxCollider, so a ray
            // from the screen's middle can hit it.
            button.transform.position = cam.transform.position + cam.transform.forward * 2f;
            button.gameObject.AddComponent<BoxCollider>();
            Engine.SetMousePosition(new Vector3(cam.pixelWidth / 2f, cam.pixelHeight / 2f, 0f));
            Engine.RunFrames(1);
            LineRenderer pointer = Find<PCPointerVisualize>().GetComponent<LineRenderer>();
            // The desktop pointer's line should end at the button, within 0.6 m.
            Assert.True(Vector3.Distance(pointer.GetPosition(1), button.transform.position) < 0.6f, "pointer ends at " + pointer.GetPosition(1));
            GameObject presets = Field<GameObject>(Find<PresetSettings>(), "presetsObject");
            Assert.False(presets.activeSelf);
            // The left mouse press should click the button, open the presets popup, and send
            // presetTab to the room.
            Engine.PressKey(KeyCode.Mouse0);
            Assert.True(RunUntil(() => presets.activeSelf, 2f), "the presets popup did not open");
            Assert.NotNull(drone.WaitFor("presetTab", 5f, Pub));
            AssertNoErrors();
        }

        public override void Dispose()
        {
            // Every device kind is disconnected before the base cleanup, so no device stays
            // connected for a later test.
            Gloves.DisconnectAll();
            Gamepads.DisconnectAll();
            XRDevices.DisconnectAll();
            base.Dispose();
        }

        /// <summary>
        /// Resolves the server reply files next to the test binaries.
        /// </summary>
        private static string ServerData(string file) => Path.Combine(AppContext.BaseDirectory, "ServerData", file);

        /// <summary>
        /// Same lookup as the chat tests: an instance field of the runtime type, public or not,
        /// cast to T.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        // Sensor angles: finger 0 reads start, start + 0.1 ...; the other fingers 0.
        private static float[][] Angles(float start)
        {
            // Five fingers with four sensors each. Angles(-1f)[0], for example, is -1, -0.9, -0.8,
            // -0.7.
            float[][] angles = Enumerable.Range(0, 5).Select(_ => new float[4]).ToArray();
            for (int j = 0; j < 4; j++) angles[0][j] = start + 0.1f * j;
            return angles;
        }

        // An "sghaptics" message for the right hand: force feedback ("ffb") or buzz levels per finger, and their duration.
        private static SFSObject Haptics(string kind, double duration, params int[] levels)
        {
            SFSObject data = new SFSObject();
            // Every message built here targets the right hand.
            data.PutBool("isLeftHand", false);
            SFSArray array = new SFSArray();
            foreach (int l in levels) array.AddInt(l);
            data.PutSFSArray(kind, array);
            // The duration key is the kind plus "Duration", for example "ffbDuration" with 0.5.
            data.PutDouble(kind + "Duration", duration);
            return data;
        }

        // A "haptics" message with one pulse on one side: amplitude 0..255, duration in ms.
        private static SFSObject Pulses(string side, int amplitude, int milliseconds)
        {
            // The pulse is one object with amplitude "a" and duration "dt", in a one-item array
            // under the side's key.
            SFSObject pulse = new SFSObject();
            pulse.PutInt("a", amplitude);
            pulse.PutInt("dt", milliseconds);
            SFSArray list = new SFSArray();
            list.AddSFSObject(pulse);
            SFSObject data = new SFSObject();
            data.PutSFSArray(side, list);
            return data;
        }
    }
}
