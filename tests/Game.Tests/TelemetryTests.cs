/*
 * Each test joins a pilot, mostly straight into the cockpit through JoinCockpit, then sends the
 * drone's extension and public messages or room variables. It waits with RunUntil until the
 * matching cockpit component shows the expected value. Components are found by type, and their
 * inner parts are read from named fields through Part and Sprites, so a renamed field fails with
 * an assertion naming it. One test raises Time.timeScale so warnings expire quickly, then sets it
 * back. HaversineFeet recomputes the map distance the pose test expects.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cockpit's telemetry, pose, map and warnings, from the program's start: the pilot joins with a
    /// passcode, the drone (a second client in the room) sends what the drone sends, and what the program shows is
    /// checked.</summary>
    public class TelemetryTests : SessionTest
    {
        [Fact]
        public void ReadoutsShowTheDronesTelemetry()
        {
            DroneClient drone = JoinCockpit("1001");
            // 30.48 m is 100 ft (30.48 × 3.28084 = 100.0), the altitude expected in the default
            // imperial units.
            drone.SendExtension("xy", Data("lng", 7.44, "lat", 46.955, "alt", 30.48, "rId", 101));
            drone.SendExtension("s_xyz", Data("sD", 60.0));
            drone.SendPublic("pt_cur", Data("p", 90.0, "t", 0.0, "r", 0.0));
            // A battery at 25 percent must show the red battery sprite.
            drone.SendPublic("bc", Data("p", 25));
            // Signal 50 must read 50% with the second wifi sprite.
            drone.SendPublic("rssi", Data("v", 50));
            // 125 seconds must read 2:05.
            drone.SendExtension("timer", Data("seconds", 125));
            // Wind level 2 must enable the wind image with sprite 2 of its levels.
            drone.SendPublic("windwarning", Data("l", 2));

            TMPro.TMP_Text altitude = Part<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeText");
            Assert.True(RunUntil(() => altitude.text == "100", 5f), "altitude: " + altitude.text);
            Assert.Equal("FT", Part<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeUnits").text);
            SpeedDisplay speed = Find<SpeedDisplay>();
            Assert.True(RunUntil(() => Part<TMPro.TMP_Text>(speed, "speedText").text == "60", 5f));
            Assert.Equal("MPH", Part<TMPro.TMP_Text>(speed, "speedUnits").text);
            Transform dial = Part<Transform>(Find<CompassDisplay>(), "yawCircle");
            Assert.True(RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(dial.localEulerAngles.z, 90f)) < 1f, 5f), "compass at " + dial.localEulerAngles);
            AlertIcons icons = Find<AlertIcons>();
            Assert.True(RunUntil(() => Part<Image>(icons, "batteryImage").sprite == Part<Sprite>(icons, "batteryRedSprite"), 5f));
            SignalStrength signal = Find<SignalStrength>();
            Assert.True(RunUntil(() => Part<TMPro.TMP_Text>(signal, "wifiText").text == "50%", 5f));
            Assert.Same(Sprites(signal, "wifiSprites")[1], Part<Image>(signal, "wifiSignal").sprite);
            TimeDisplay time = Find<TimeDisplay>();
            Assert.True(RunUntil(() => Part<Text>(time, "timeText").text == "2:05", 5f), "time: " + Part<Text>(time, "timeText").text);
            WindWarning wind = Find<WindWarning>();
            Assert.True(RunUntil(() => wind.GetComponent<Image>().enabled, 5f));
            Assert.Same(Sprites(wind, "levelSprites")[2], wind.GetComponent<Image>().sprite);

            // The crew switches to metric units: the labels follow and the next readings are converted.
            drone.SendPublic("compass_lag", Data("video_lag", 1.0, "compass", 0, "arAlt", 150, "units", true));
            // units true switches both unit labels to metric before any new reading arrives.
            Assert.True(RunUntil(() => Part<TMPro.TMP_Text>(speed, "speedUnits").text == "KPH", 5f));
            Assert.Equal("M", Part<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeUnits").text);
            drone.SendExtension("s_xyz", Data("sD", 50.0));
            // The expected 80 is 50 converted to kilometres per hour (50 × 1.609 ≈ 80.47), shown
            // without its fraction.
            Assert.True(RunUntil(() => Part<TMPro.TMP_Text>(speed, "speedText").text == "80", 5f), "speed: " + Part<TMPro.TMP_Text>(speed, "speedText").text);
            AssertNoErrors();
        }

        [Fact]
        public void TheDroneConsolesTypedLinesTakeThePilotToTheCockpitAndShowTheTelemetry()
        {
            StartAtMenu();
            DroneClient drone = Drone(101);
            // Setting isCockpit on the room before the pilot enters the passcode makes the join go
            // straight to the cockpit.
            DroneConsole.Execute(drone, "rvar isCockpit true");
            EnterPasscode("1001");
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            // The typed lines carry, as JSON, the same data as the previous test's messages, so
            // the readouts must match: 100 ft and the red battery.
            DroneConsole.Execute(drone, "ext xy {\"lng\": 7.44, \"lat\": 46.955, \"alt\": 30.48, \"rId\": 101}");
            DroneConsole.Execute(drone, "pub bc {\"p\": 25}");
            TMPro.TMP_Text altitude = Part<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeText");
            Assert.True(RunUntil(() => altitude.text == "100", 5f), "altitude: " + altitude.text);
            AlertIcons icons = Find<AlertIcons>();
            Assert.True(RunUntil(() => Part<Image>(icons, "batteryImage").sprite == Part<Sprite>(icons, "batteryRedSprite"), 5f));
            AssertNoErrors();
        }

        [Fact]
        public void SessionTimeOutAtZeroEndsTheRace()
        {
            DroneClient drone = JoinCockpit("1006");
            // The race must be under way for a zero timer to end it.
            drone.SendPublic("takeoffstatus", Data("s", 1, "t", 1));
            Assert.True(RunUntil(() => SmartfoxManager.instance.isTakeOff, 5f));
            drone.SendExtension("timer", Data("seconds", 0));
            // A timer of 0 must send an emission message with status 2 and leave the clock at
            // 0:00.
            Assert.Equal(2, drone.WaitFor("emission", 5f, DroneClient.Public).Data.GetInt("status"));
            Assert.Equal("0:00", Part<Text>(Find<TimeDisplay>(), "timeText").text);
            AssertNoErrors();
        }

        [Fact]
        public void WarningsAreQueuedShownOneAtATimeAndHiddenWhenTheyExpire()
        {
            DroneClient drone = JoinCockpit("1001");
            MessageDisplay display = Find<MessageDisplay>();
            // Three warnings in a row, the last two alike, exercise both the queue and the
            // dropping of a repeat.
            drone.SendPublic("moveintobox");
            drone.SendPublic("warningzone");
            drone.SendPublic("warningzone");

            Assert.True(RunUntil(() => display.box.activeSelf, 5f), "no warning shown");
            Assert.Equal("Returning To Map", display.boxText.text);
            Assert.Same(display.green, display.bg.sprite);
            Assert.Equal("MoveIntoBoxClip", SoundManager.instance.voiceSource.clip.name);

            // Ten times game speed lets each shown warning run out within the waits below.
            Time.timeScale = 10f;
            Assert.True(RunUntil(() => display.boxText.text == "Approaching Boundary", 5f), "second warning: " + display.boxText.text);
            Assert.Same(display.yellow, display.bg.sprite);
            Assert.Equal("BoundaryWarningClip", SoundManager.instance.voiceSource.clip.name);
            Assert.True(RunUntil(() => !display.box.activeSelf, 5f), "the warning did not expire");
            // Half a second after the second warning hides, the box must still be hidden, proving
            // the repeated warningzone was not queued again.
            Engine.RunFor(0.5f);
            Assert.False(display.box.activeSelf, "the repeated warning was shown twice");
            // Restored so the alert checks that follow run at normal speed.
            Time.timeScale = 1f;

            // Alert icons follow room variable alertsstatus.
            AlertIcons icons = Find<AlertIcons>();
            SFSObject alerts = new SFSObject();
            // Every key is first set to 0 so the object is complete; the overrides then give
            // compass 1, signal 80 and SD status 2.
            foreach (string key in new[] { "cp", "gs", "nt", "vs", "ww", "sg", "sdstatus", "imstatus", "pbs", "pts" }) alerts.PutInt(key, 0);
            alerts.PutInt("cp", 1);
            alerts.PutInt("sg", 80);
            alerts.PutInt("sdstatus", 2);
            drone.SetRoomVariable("alertsstatus", alerts);
            // With these values the icons must show compass sprite 0, gps sprite 1 for gs 0,
            // signal sprite 0 for 80, the SD card on sprite, and the low phone battery sprite for
            // pbs 0.
            Assert.True(RunUntil(() => Part<Image>(icons, "compassImage").sprite == Sprites(icons, "compassSprite")[0], 5f));
            Assert.Same(Sprites(icons, "gpsSprite")[1], Part<Image>(icons, "gpsImage").sprite);
            Assert.Same(Sprites(icons, "signalSprite")[0], Part<Image>(icons, "signalImage").sprite);
            Assert.Same(Part<Sprite>(icons, "sdcardOnSprite"), Part<Image>(icons, "sdcardImage").sprite);
            Assert.Same(Part<Sprite>(icons, "phoneBatteryLowSprite"), Part<Image>(icons, "phoneBatteryImage").sprite);
            AssertNoErrors();
        }

        [Fact]
        public void DronePoseIsReplayedAfterTheVideoLagAtItsPlaceOnTheSessionsMap()
        {
            DroneClient drone = JoinCockpit("1001");
            Transform mainDrone = GameStateManager.instace.mainDrone;
            Assert.NotNull(mainDrone.GetComponent<MainDrone>());
            drone.SendPublic("compass_lag", Data("video_lag", 0.3, "compass", 0, "arAlt", 150, "units", false));
            // videoLag is a float set from the double 0.3, so it is compared within a small
            // tolerance.
            Assert.True(RunUntil(() => Mathf.Abs(DroneSettings.videoLag - 0.3f) < 0.001f, 5f));

            // Two fixes: the first is replayed once the video lag has passed.
            drone.SendExtension("xy", Data("lng", 7.441, "lat", 46.956, "alt", 10.0, "rId", 101));
            // Both fixes arrive at once; the current longitude reaching the second proves receipt
            // while the drone must still sit near the origin.
            drone.SendExtension("xy", Data("lng", 7.442, "lat", 46.956, "alt", 10.0, "rId", 101));
            drone.SendPublic("pt_cur", Data("p", 90.0, "t", 10.0, "r", 5.0));
            Assert.True(RunUntil(() => SmartfoxManager.instance.current_longitude == 7.442, 5f));
            Assert.True(mainDrone.localPosition.magnitude < 1f, "moved before the video lag: " + mainDrone.localPosition);

            // The place is measured from the centre of the map loaded for the session (getmaps).
            Assert.Equal(7.44, DroneSettings.mapData.centerLongitude, 4);
            // The expected place points along the first fix's offset from the map centre (0.001
            // east, 0.001 north) at the haversine distance in feet, about 440, and its height is
            // 10 m in feet, about 32.8.
            Vector3 expected = new Vector3(0.001f, 0f, 0.001f).normalized * HaversineFeet(7.44, 46.955, 7.441, 46.956);
            expected.y = 10f * 3.28084f;
            Assert.True(RunUntil(() => Vector3.Distance(mainDrone.localPosition, expected) < 1f, 5f), "drone at " + mainDrone.localPosition + ", expected " + expected);
            Quaternion pose = Quaternion.Euler(-10f, 90f, 5f);
            // p, t and r of 90, 10 and 5 give the rotation (-10, 90, 5): tilt negated as pitch,
            // pan as yaw, roll kept.
            Assert.True(RunUntil(() => Quaternion.Angle(mainDrone.rotation, pose) < 1f, 5f), "drone turned to " + mainDrone.rotation.eulerAngles);

            // With the device camera on, telemetry no longer moves the drone.
            Do("call DeviceCameraSwitchButton.OnButtonClicked");
            // The position just before the new fixes must stay exactly the same.
            Vector3 held = mainDrone.localPosition;
            drone.SendExtension("xy", Data("lng", 7.443, "lat", 46.957, "alt", 10.0, "rId", 101));
            drone.SendExtension("xy", Data("lng", 7.444, "lat", 46.957, "alt", 10.0, "rId", 101));
            Assert.True(RunUntil(() => SmartfoxManager.instance.current_longitude == 7.444, 5f));
            Engine.RunFor(0.5f);
            Assert.Equal(held, mainDrone.localPosition);
            AssertNoErrors();
        }

        [Fact]
        public void RadarShowsEachEnergyBallAroundTheCamera()
        {
            DroneClient drone = JoinCockpit("1001");
            ARObjectsRadar radar = Find<ARObjectsRadar>();
            // One energy ball at (100, 20, -300) with identity rotation must yield exactly one
            // radar dot.
            drone.SendPublic("energyBall", Data("x", 100.0, "y", 20.0, "z", -300.0, "qx", 0.0, "qy", 0.0, "qz", 0.0, "qw", 1.0));
            Assert.True(RunUntil(() => radar.transform.childCount == 1, 5f), "no radar dot");
            // The dot's place is the ball's position in the virtual camera's space, flattened to y
            // 0 and scaled by the radar's factor.
            Vector3 seen = CockpitLoader.instance.virtualCamera.transform.InverseTransformPoint(new Vector3(100f, 20f, -300f));
            seen.y = 0f;
            Assert.True(Vector3.Distance(seen * radar.factor, radar.transform.GetChild(0).localPosition) < 0.001f, "dot at " + radar.transform.GetChild(0).localPosition);
            AssertNoErrors();
        }

        [Fact]
        public void The360SphereTurnsWithTheDrone()
        {
            DroneClient drone = JoinCockpit("1001");
            Transform sphere = Find<Video360Rotation>().transform;
            drone.SendPublic("pt_cur", Data("p", 40.0, "t", 10.0, "r", 0.0));
            // Pan 40 and tilt 10 turn the sphere the opposite way, to (-10, -40, 0).
            Quaternion expected = Quaternion.Euler(-10f, -40f, 0f);
            Assert.True(RunUntil(() => Quaternion.Angle(sphere.localRotation, expected) < 1f, 5f), "sphere at " + sphere.localEulerAngles);
            AssertNoErrors();
        }

        [Fact]
        public void GroundCameraChosenInTheMissionTakesOverTheViewAndTheDronePose()
        {
            DroneClient drone = JoinCockpit("1001");
            Transform mainDrone = GameStateManager.instace.mainDrone;
            // Taken as the first match in Engine.AllObjects; the next line confirms the button
            // starts inactive.
            GroundCameraSwitchButton button = Engine.AllObjects.Select(g => g.GetComponent<GroundCameraSwitchButton>()).First(c => c != null);
            Assert.False(button.gameObject.activeSelf);

            // The pilot picks the mission and its camera in the mission panel.
            Assert.True(RunUntil(() => Items().Any(i => i.missionNameText.text == "Tower Circle"), 5f), "no missions listed");
            // Picking the mission, then its ground camera, must make the ground camera button
            // appear.
            Click(Items().First(i => i.missionNameText.text == "Tower Circle"));
            Do("call MissionSelection.SelectMission");
            Assert.True(RunUntil(() => Items().Any(i => i.missionNameText.text == "North Gate"), 5f), "no ground cameras listed");
            Click(Items().First(i => i.missionNameText.text == "North Gate"));
            Assert.True(button.gameObject.activeSelf, "the ground camera button did not show");

            // The mission's waypoints are drawn on the map, the first in green, placed against the session's map.
            Transform root = Find<MapWaypoints>().transform.Find("Root");
            // Only Image children count as waypoints: two of them, while the root holds three
            // children in all.
            RectTransform[] points = root.GetComponentsInChildren<Image>().Select(i => i.GetComponent<RectTransform>()).ToArray();
            Assert.Equal(2, points.Length);
            Assert.Equal(Color.green, points[0].GetComponent<Image>().color);
            // The second waypoint's x is the centre longitude minus 7.443, times mapXFactor, to
            // two decimals.
            Assert.Equal((float)((DroneSettings.mapData.centerLongitude - 7.443) * DroneSettings.mapData.mapXFactor), points[1].anchoredPosition.x, 2);
            Assert.Equal(3, root.childCount);
            Do("call CockpitMap.OnMapMaximize");
            // Maximised, the map must measure 888 by 500.
            Assert.Equal(new Vector2(888f, 500f), Find<CockpitMap>().GetComponent<RectTransform>().sizeDelta);

            Do("call GroundCameraSwitchButton.OnButtonClicked");
            // The switch hides the drone video's camera object and shows the ground camera's.
            Assert.False(DroneSettings.videoPlayer.GetComponent<LiveVideoScreens>().cameraObject.activeSelf);
            Assert.True(CockpitLoader.instance.groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.activeSelf);
            double lat = 46.958, lng = 7.436;
            // The expected place scales the longitude difference by the cosine of the centre
            // latitude, then multiplies both differences by the same 364173.
            float across = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
            Vector3 place = new Vector3((float)((lng - DroneSettings.mapData.centerLongitude) * across) * 364173f, 0f, (float)(lat - DroneSettings.mapData.centerLatitude) * 364173f);
            Assert.True(Vector3.Distance(place, mainDrone.localPosition) < 1f, "drone at " + mainDrone.localPosition + ", camera at " + place);
            // The ground camera's pose must set the drone's local rotation to (-20, 90, 0).
            Assert.True(Quaternion.Angle(Quaternion.Euler(-20f, 90f, 0f), mainDrone.localRotation) < 1f);

            // Telemetry does not move the drone while the ground camera is on; switching back resumes it.
            drone.SendExtension("xy", Data("lng", 7.441, "lat", 46.956, "alt", 10.0, "rId", 101));
            // 0.3 s of engine time gives the fix a chance to take effect if it wrongly would.
            Engine.RunFor(0.3f);
            Assert.True(Vector3.Distance(place, mainDrone.localPosition) < 1f);
            // Switching back restores the drone video and hides the ground camera.
            Do("call GroundCameraSwitchButton.OnButtonClicked");
            Assert.True(DroneSettings.videoPlayer.GetComponent<LiveVideoScreens>().cameraObject.activeSelf);
            Assert.False(CockpitLoader.instance.groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.activeSelf);
            AssertNoErrors();
        }

        // ---------------- helpers ----------------

        private static MissionItem[] Items() => Object.FindObjectsOfType<MissionItem>();

        /// <summary>
        /// Great-circle distance by the haversine formula with 20902230 ft as the Earth's radius,
        /// longitude given before latitude. For the map centre (7.44, 46.955) and the fix (7.441,
        /// 46.956) it comes to about 440 ft.
        /// </summary>
        private static float HaversineFeet(double lon1, double lat1, double lon2, double lat2)
        {
            double r1 = lat1 * System.Math.PI / 180, r2 = lat2 * System.Math.PI / 180;
            double dLat = (lat2 - lat1) * System.Math.PI / 180, dLon = (lon2 - lon1) * System.Math.PI / 180;
            double a = System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) + System.Math.Cos(r1) * System.Math.Cos(r2) * System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2);
            return (float)(20902230.0 * 2 * System.Math.Asin(System.Math.Sqrt(a)));
        }

        private static object FieldValue(Component owner, string field)
        {
            // Reads an instance field of any visibility, failing with an assertion naming the type
            // and field when none exists.
            System.Reflection.FieldInfo f = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            Assert.True(f != null, owner.GetType().Name + " has no field " + field);
            return f.GetValue(owner);
        }

        /// <summary>What the scene put in owner's named field: the object itself, or the component T on its object.</summary>
        private static T Part<T>(Component owner, string field) where T : Object
        {
            object value = FieldValue(owner, field);
            // A field already of the asked type is returned as it is; otherwise its GameObject, or
            // the object a component sits on, is used.
            if (value is T t) return t;
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            Assert.True(go != null, owner.GetType().Name + "." + field + " is empty");
            // GetComponent can still return null when the object lacks T.
            return typeof(T) == typeof(GameObject) ? go as T : go.GetComponent<T>();
        }

        /// <summary>
        /// The cast fails unless the field holds a Sprite array.
        /// </summary>
        private static Sprite[] Sprites(Component owner, string field) => (Sprite[])FieldValue(owner, field);

        /// <summary>A click on the button on c's object, as the pointer gives it.</summary>
        private static void Click(Component c) => c.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }
}
