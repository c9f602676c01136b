/*
 * Drives the cockpit end to end. Each test joins through JoinCockpit with a passcode, then acts on
 * the program through Do commands, direct clicks, keys, axes or a virtual gamepad. It then checks
 * what the DroneClient received or what the scene shows. Drone-side input goes in through
 * SendPublic or SetRoomVariable, and the program's reaction is polled with RunUntil, mostly under
 * a five-second limit. A DroneClient holds every message it received until Clear, so tests clear
 * it before waiting for a message that was already sent earlier. Absence is proved with a marker:
 * AssertSentNothing triggers a tilt reset and inspects what arrived before its reply.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cockpit's flight and camera controls, from the program's start: the pilot joins with a passcode,
    /// the drone (a second client in the room) answers, and what the program sends or shows is checked.</summary>
    public class FlightControlsTests : SessionTest
    {
        /// <summary>
        /// Kind name for public messages. Most waits and lookups in these tests pass it.
        /// </summary>
        private const string Pub = DroneClient.Public;

        [Fact]
        public void TakeoffButtonTakesOffGoesHomeCancelsAndConfirmsTheLanding()
        {
            // 1001 is the passcode these tests use for the main pilot.
            DroneClient drone = JoinCockpit("1001");
            TakeoffLanding button = Find<TakeoffLanding>();

            Do("call TakeoffLanding.OnClicked");
            Assert.NotNull(drone.WaitFor("t1", 5f, Pub));

            // With s 1 and t 1 the report counts as a successful take-off. The button then
            // switches to homeSprite and the warning box reads Takeoff Started.
            drone.SendPublic("takeoffstatus", Data("s", 1, "t", 1));
            Assert.True(RunUntil(() => SpriteOf(button) == "homeSprite", 5f), "after take-off: " + SpriteOf(button));
            Assert.True(RunUntil(() => WarningShown() == "Takeoff Started", 5f), "warning: " + WarningShown());
            // In the home state a click sends emission with status 2.
            Do("call TakeoffLanding.OnClicked");
            Assert.Equal(2, drone.WaitFor("emission", 5f, Pub).Data.GetInt("status"));

            // After returnhome the button offers cancelling, and its click sends cancelReturnHome.
            drone.SendPublic("returnhome", Data("s", 1));
            Assert.True(RunUntil(() => SpriteOf(button) == "cancelLandSprite", 5f), "after returnhome: " + SpriteOf(button));
            Do("call TakeoffLanding.OnClicked");
            Assert.NotNull(drone.WaitFor("cancelReturnHome", 5f, Pub));

            // confirm_landing turns the button to landSprite, whose click answers with confirmland
            // status 1.
            drone.SendPublic("confirm_landing");
            Assert.True(RunUntil(() => SpriteOf(button) == "landSprite", 5f), "after confirm_landing: " + SpriteOf(button));
            Do("call TakeoffLanding.OnClicked");
            Assert.Equal(1, drone.WaitFor("confirmland", 5f, Pub).Data.GetInt("status"));
            AssertNoErrors();
        }

        [Fact]
        public void InARaceHomeEndsTheMissionThroughTheRacingController()
        {
            // Passcode 1006 joins a race, so RacingController.instance must exist before take-off.
            DroneClient drone = JoinCockpit("1006");
            Assert.NotNull(RacingController.instance);
            TakeOff(drone);
            Do("call TakeoffLanding.OnClicked");
            Assert.Equal(2, drone.WaitFor("emission", 5f, Pub).Data.GetInt("status"));
            // In a race the same home click also sends the extension request $Unity.endofmission
            // with mSc 2, on the DroneClient.Extension channel.
            Assert.Equal(2, drone.WaitFor("$Unity.endofmission", 5f, DroneClient.Extension).Data.GetInt("mSc"));
            AssertNoErrors();
        }

        [Fact]
        public void FailedTakeoffTurnsTheButtonBackWithTheTakeoffErrorWarning()
        {
            DroneClient drone = JoinCockpit("1001");
            TakeoffLanding button = Find<TakeoffLanding>();
            Do("call TakeoffLanding.OnClicked");
            Assert.NotNull(drone.WaitFor("t1", 5f, Pub));

            // s 0 with t -3 is a failed take-off: the warning reads Takeoff Error and the button
            // is back on takeoffSprite.
            drone.SendPublic("takeoffstatus", Data("s", 0, "t", -3));
            Assert.True(RunUntil(() => WarningShown() == "Takeoff Error", 5f), "warning: " + WarningShown());
            Assert.Equal("takeoffSprite", SpriteOf(button));

            // Clear drops the first t1, so the wait below can only be met by the second click's
            // request.
            drone.Clear();
            Do("call TakeoffLanding.OnClicked");
            Assert.NotNull(drone.WaitFor("t1", 5f, Pub));
            AssertNoErrors();
        }

        [Fact]
        public void ObserversTakeoffClicksSendNothing()
        {
            // 1003 is the passcode the observer tests use. The drone's take-off report still
            // reaches SmartfoxManager before the click.
            DroneClient drone = JoinCockpit("1003");
            drone.SendPublic("takeoffstatus", Data("s", 1, "t", 1));
            Assert.True(RunUntil(() => SmartfoxManager.instance.isTakeOff, 5f));

            Do("call TakeoffLanding.OnClicked");
            AssertSentNothing(drone, "t1", "emission");
            AssertNoErrors();
        }

        [Fact]
        public void JumpTakesOffTheToggleLandsAndTheDronesLandingEndsTheFlight()
        {
            DroneClient drone = JoinCockpit("1001");
            // The jump input sends the same take-off request t1 as the button.
            Do("call InputCotrol.JumpPressed");
            Assert.NotNull(drone.WaitFor("t1", 5f, Pub));

            // A t0 from the drone must clear InputCotrol.takeOff. Toggling land after that must
            // not send another t0.
            drone.SendPublic("t0");
            Assert.True(RunUntil(() => !InputCotrol.instance.takeOff, 5f), "the drone's landing did not reach InputCotrol");
            drone.Clear();
            Do("call InputCotrol.OnToggleLand true");
            AssertSentNothing(drone, "t0");

            // Airborne again, the land toggle does send t0.
            Do("call InputCotrol.JumpPressed");
            Assert.NotNull(drone.WaitFor("t1", 5f, Pub));
            Do("call InputCotrol.OnToggleLand true");
            Assert.NotNull(drone.WaitFor("t0", 5f, Pub));
            AssertNoErrors();
        }

        [Fact]
        public void GamepadSticksFlyOnlyAfterTakeoffWithControl()
        {
            // The pad is connected before joining and moved before take-off. No multi may go out
            // either before take-off or after it while the controls are not yet enabled.
            Gamepad pad = Gamepads.Connect();
            DroneClient drone = JoinCockpit("1001");
            Gamepads.SetStick(pad.leftStick, new Vector2(0.5f, 0f));
            Engine.RunFor(0.2f);
            AssertSentNothing(drone, "multi");

            TakeOff(drone);
            Engine.RunFor(0.2f);
            AssertSentNothing(drone, "multi");

            // cmdstatus with s 1 enables the controls. The stick's x of 0.5 then arrives as yaw 50
            // (axis times 100), with pitch, roll and gaz 0 and ut set to the pilot's UserType.
            drone.SendPublic("cmdstatus", Data("s", 1));
            Received multi = WaitForMatch(drone, "multi", d => d.GetInt("yaw") == 50);
            Assert.NotNull(multi);
            Assert.Equal(0, multi.Data.GetInt("pitch"));
            Assert.Equal(0, multi.Data.GetInt("roll"));
            Assert.Equal(0, multi.Data.GetInt("gaz"));
            Assert.Equal((int)UserType.PILOT, multi.Data.GetInt("ut"));
            // Flying also sends inputDisk, the message the copilot test below uses to place the
            // on-screen disk.
            Received disk = drone.WaitFor("inputDisk", 5f, Pub);
            Assert.NotNull(disk);

            Gamepads.SetStick(pad.leftStick, Vector2.zero);
            // Clear so only multis sent after the stick is centred can match.
            drone.Clear();
            Assert.NotNull(WaitForMatch(drone, "multi", d => d.GetInt("yaw") == 0 && d.GetInt("roll") == 0));
            AssertNoErrors();
        }

        [Fact]
        public void CopilotWithoutControlFollowsTheDiskThenFliesWhenControlIsHandedOver()
        {
            Gamepad pad = Gamepads.Connect();
            // 1002 joins as copilot. With controls enabled it still has no control of its own
            // (canControl false).
            DroneClient drone = JoinCockpit("1002");
            TakeOff(drone);
            drone.SendPublic("cmdstatus", Data("s", 1));
            Assert.True(RunUntil(() => SmartfoxManager.instance.isControlsEnabled, 5f));
            Assert.False(DroneSettings.canControl);

            RectTransform disk = Part<RectTransform>(Find<InputCommands>(), "joystick");
            // Without control, the copilot's disk follows inputDisk: x 120, y -60 must bring the
            // joystick RectTransform within 1 unit of (120, -60).
            drone.SendPublic("inputDisk", Data("x", 120f, "y", -60f, "tx", 0f, "ty", 0f));
            Assert.True(RunUntil(() => Vector2.Distance(disk.localPosition, new Vector2(120f, -60f)) < 1f, 5f), "disk at " + disk.localPosition);

            // Setting the room variable control to 1 hands control to the copilot. Its toggle then
            // shows imageOff, and its left stick takes the copilot sprite and accepts raycasts.
            drone.SetRoomVariable("control", 1);
            Assert.True(RunUntil(() => DroneSettings.canControl, 5f), "the copilot did not get control");
            PilotControlUserChange toggle = Find<PilotControlUserChange>();
            Assert.Equal("imageOff", SpriteOf(toggle));
            Image stick = Part<Image>(Find<MobileJoysticInput>(), "leftJoystickImage");
            Assert.Equal("coPilotLeftSprite", stick.sprite.name);
            Assert.True(stick.raycastTarget);

            // x -0.4 arrives as yaw -40, tagged with the COPILOT user type.
            Gamepads.SetStick(pad.leftStick, new Vector2(-0.4f, 0f));
            Received multi = WaitForMatch(drone, "multi", d => d.GetInt("yaw") == -40);
            Assert.NotNull(multi);
            Assert.Equal((int)UserType.COPILOT, multi.Data.GetInt("ut"));
            AssertNoErrors();
        }

        [Fact]
        public void MainPilotHandsControlOverAfterTakeoff()
        {
            DroneClient drone = JoinCockpit("1001");
            PilotControlUserChange toggle = Find<PilotControlUserChange>();
            drone.Clear();
            // Before take-off the hand-over click sends no control room variable, and the toggle
            // is not interactable.
            Do("call PilotControlUserChange.OnClicked");
            AssertSentNothing(drone, "control", DroneClient.RoomVar);
            Assert.False(toggle.GetComponent<Button>().interactable);

            TakeOff(drone);
            Assert.True(toggle.GetComponent<Button>().interactable);
            // After take-off the click sets control to 1 as a room variable. The pilot's own
            // canControl turns false and the toggle shows imageOff.
            Do("call PilotControlUserChange.OnClicked");
            Received control = drone.WaitFor("control", 5f, DroneClient.RoomVar);
            Assert.NotNull(control);
            Assert.Equal(1, control.Variable.GetIntValue());
            Assert.False(DroneSettings.canControl);
            Assert.Equal("imageOff", SpriteOf(toggle));
            AssertNoErrors();
        }

        [Fact]
        public void GimbalButtonsAndArrowsSendTiltAndPanAndTheTiltShownFollowsTheDrone()
        {
            DroneClient drone = JoinCockpit("1001");
            CameraTiltControl tilt = Find<CameraTiltControl>();

            Do("call CameraTiltControl.TiltUpEnable");
            Engine.RunFor(0.5f);
            // Pump first so All sees what arrived during the half second. Holding tilt-up must
            // repeat pt_vset with tilt 10 between 2 and 7 times in that time.
            drone.Pump();
            int ups = drone.All("pt_vset", Pub).Count(r => r.Data.GetInt("tilt") == 10);
            Assert.InRange(ups, 2, 7);
            // Releasing the tilt button sends tilt 0.
            Do("call CameraTiltControl.TiltUpDisable");
            Assert.NotNull(WaitForMatch(drone, "pt_vset", d => d.GetInt("tilt") == 0));

            // The right arrow key pans with pan 10, and releasing it sends pan 0.
            Engine.SetKey(KeyCode.RightArrow, true);
            Assert.NotNull(WaitForMatch(drone, "pt_hset", d => d.GetInt("pan") == 10));
            Engine.SetKey(KeyCode.RightArrow, false);
            drone.Clear();
            Assert.NotNull(WaitForMatch(drone, "pt_hset", d => d.GetInt("pan") == 0));

            // The tiltReset button sends pt_reset.
            Click(Part<Button>(tilt, "tiltReset"));
            Assert.NotNull(drone.WaitFor("pt_reset", 5f, Pub));

            // t -12.9 must be shown as "-12": the fraction is dropped toward zero, not rounded to
            // -13.
            drone.SendPublic("pt_cur", Data("p", 90.0, "t", -12.9, "r", 3.0));
            TMPro.TMP_Text shown = Part<TMPro.TMP_Text>(tilt, "tiltText");
            Assert.True(RunUntil(() => shown.text == "-12", 5f), "tilt shown: " + shown.text);
            AssertNoErrors();
        }

        [Fact]
        public void ZoomSliderButtonsAndScrollSendZoomAndFollowTheCrew()
        {
            DroneClient drone = JoinCockpit("1001");
            ZoomControl zoom = Find<ZoomControl>();

            // A zoom-in click from the start sends val 10 with s 0.
            Do("call ZoomControl.OnZoomInClick");
            AssertZoom(drone, 10, 0);
            // While the slider is held, values go out with s 1. Letting go sends the last value
            // again with s 0.
            Do("call ZoomControl.OnSliderPointerDown");
            Do("call ZoomControl.OnSliderValueChange 40");
            AssertZoom(drone, 40, 1);
            Do("call ZoomControl.OnSliderPointerUp");
            AssertZoom(drone, 40, 0);
            Assert.Equal("40%", zoom.zoomText.text);

            // One frame of scroll axis 1 raises 40 to 45, a step of 5.
            Engine.SetAxis("Mouse ScrollWheel", 1f);
            Engine.Frame();
            Engine.SetAxis("Mouse ScrollWheel", 0f);
            AssertZoom(drone, 45, 0);

            // An incoming zoom of 70 moves the slider and the percent text.
            drone.SendPublic("zoom", Data("val", 70, "s", 0));
            Slider slider = Part<Slider>(zoom, "zoomSlider");
            Assert.True(RunUntil(() => slider.value == 70f, 5f), "slider at " + slider.value);
            Assert.Equal("70%", zoom.zoomText.text);

            // focal_len val 3 is shown in zoomDisplayText as "3%".
            drone.SendPublic("focal_len", Data("val", 3));
            Assert.True(RunUntil(() => zoom.zoomDisplayText.text == "3%", 5f), "zoom level shown: " + zoom.zoomDisplayText.text);
            AssertNoErrors();
        }

        [Fact]
        public void TheCockpitIsWorkedByClicksDragsChoicesAndAGamepad()
        {
            DroneClient drone = JoinCockpit("1001");
            // The same controls reached through Do's click, set and pad commands, which name scene
            // objects and fields.
            Do("click zoomInObject");
            AssertZoom(drone, 10, 0);
            // Setting the slider directly produces zoom 40 first with s 1, then with s 0.
            Do("set ZoomControl.zoomSlider 40");
            Assert.Contains("zoomText | 40%", Show("ZoomControl"));
            Assert.NotNull(WaitForMatch(drone, "zoom", d => d.GetInt("val") == 40 && d.GetInt("s") == 1));
            AssertZoom(drone, 40, 0);
            Do("set VideoVolume.sliderObject 0.5");
            Assert.NotNull(WaitForMatch(drone, "video_volume", d => d.GetFloat("val") == 0.5f));
            // The dropdown choice "200 ft" must go out as maxai 4 in boundarysettingsSync.
            Do("set BoundaySettings.maxAltitudeDropdown 200 ft");
            Assert.NotNull(WaitForMatch(drone, "boundarysettingsSync", d => d.GetInt("maxai") == 4));

            // the scan's popup answered yes
            drone.SendPublic("missionload", Int("s", 1));
            // missionload with s 1 makes the scan button interactable. Its click followed by
            // yesButton sends scan.
            Assert.True(RunUntil(() => Find<ScanButton>().GetComponent<Button>().interactable, 5f));
            Do("click scanButton(Clone)");
            Do("click yesButton");
            Assert.NotNull(drone.WaitFor("scan"));

            // after take-off the gamepad's stick and the on-screen stick fly
            TakeOff(drone);
            drone.SendPublic("cmdstatus", Data("s", 1));
            // The pad is centred before the on-screen stick is set, and that stick's -0.3 has to
            // arrive as yaw -30.
            Do("pad leftStick 0.5 0");
            Assert.NotNull(WaitForMatch(drone, "multi", d => d.GetInt("yaw") == 50));
            Do("pad leftStick 0 0");
            Do("set MobileJoysticInput.leftJoystick -0.3 0");
            Assert.NotNull(WaitForMatch(drone, "multi", d => d.GetInt("yaw") == -30));
            AssertNoErrors();
        }

        [Fact]
        public void PresetButtonsSendThePresetAndFollowTheCrew()
        {
            Gamepad pad = Gamepads.Connect();
            DroneClient drone = JoinCockpit("1001");
            PresetControls presets = Find<PresetControls>();
            // On joining, the program announces preset index 0, named Slow.
            Received first = drone.WaitFor("preset_change", 5f, Pub);
            Assert.NotNull(first);
            Assert.Equal(0, first.Data.GetInt("index"));
            Assert.Equal("Slow", first.Data.GetUtfString("pilot_preset_name"));

            drone.Clear();
            // Clicking p2Rect selects index 1, Normal, and marks it presetSelected.
            Click(Part<Button>(presets, "p2Rect"));
            Received second = drone.WaitFor("preset_change", 5f, Pub);
            Assert.Equal(1, second.Data.GetInt("index"));
            Assert.Equal("Normal", second.Data.GetUtfString("pilot_preset_name"));
            Assert.Equal("presetSelected", SpriteOf(Part<Image>(presets, "p2Rect")));

            drone.Clear();
            // The pad's north button moves on to index 2.
            Gamepads.Tap(pad.buttonNorth);
            Assert.Equal(2, drone.WaitFor("preset_change", 5f, Pub).Data.GetInt("index"));

            // An incoming preset_change with index 0 selects p1Rect and leaves p3Rect on
            // presetNormal.
            drone.SendPublic("preset_change", Data("index", 0));
            Assert.True(RunUntil(() => SpriteOf(Part<Image>(presets, "p1Rect")) == "presetSelected", 5f));
            Assert.Equal("presetNormal", SpriteOf(Part<Image>(presets, "p3Rect")));
            AssertNoErrors();
        }

        [Fact]
        public void PresetEditorMirrorsEditsSavesAllThreeAndTheReloadShowsThem()
        {
            DroneClient drone = JoinCockpit("1001");
            PresetSettings editor = Find<PresetSettings>();
            Text rotation = Part<Text>(editor, "rotationSpeedText");
            // The loaded rotation speed is 30, and the default column fills in with a value other
            // than 0.
            Assert.True(RunUntil(() => rotation.text == "30", 5f), "loaded rotation speed: " + rotation.text);
            Assert.True(RunUntil(() => Part<Text>(editor, "rotationSpeedTextDefault").text != "0", 5f), "defaults not shown");

            Click(Find<SettingsButton>());
            // Opening settings sends presetTab with state true. Each edit is then mirrored in
            // presetTab, with the rotation speed in pr0 as a byte: 30 + 1 = 31.
            Assert.True(drone.WaitFor("presetTab", 5f, Pub).Data.GetBool("state"));
            drone.Clear();
            Do("call PresetSettings.RotationSpeedIncrease");
            Assert.Equal("31", rotation.text);
            Assert.Equal(31, drone.WaitFor("presetTab", 5f, Pub).Data.GetByte("pr0"));

            // Closing with an unsaved edit opens closeWarningPopup. Cancel keeps the editor open,
            // and reset puts back 30.
            Do("call PresetSettings.ClosePresetPopup");
            Assert.True(Part<GameObject>(editor, "closeWarningPopup").activeSelf, "no warning on close with unsaved edits");
            Do("call PresetSettings.ClosePopupCancel");
            Do("call PresetSettings.ResetSelectPreset");
            Assert.Equal("30", rotation.text);

            // Two increases from 30 give 32. Saving stores that value, which SavedRotationSpeed
            // reads back over HTTP.
            Do("call PresetSettings.RotationSpeedIncrease");
            Do("call PresetSettings.RotationSpeedIncrease");
            Do("call PresetSettings.SaveSelectPresets");
            Assert.True(RunUntil(() => SavedRotationSpeed() == 32, 5f), "saved: " + SavedRotationSpeed());
            // Closing the editor sends presetTab with state false.
            Do("call PresetSettings.ClosePresetPopup");
            Assert.NotNull(WaitForMatch(drone, "presetTab", d => !d.GetBool("state")));

            // After a restart and a new join, the editor must load the saved 32.
            drone.Dispose();
            Restart();
            JoinCockpit("1001");
            rotation = Part<Text>(Find<PresetSettings>(), "rotationSpeedText");
            Assert.True(RunUntil(() => rotation.text == "32", 5f), "reloaded rotation speed: " + rotation.text);
            AssertNoErrors();
        }

        [Fact]
        public void HelpButtonAndKeyToggleThePanelAndTheCrewsPanelFollows()
        {
            DroneClient drone = JoinCockpit("1001");
            GameObject panel = Part<GameObject>(Find<HelpControl>(), "helpPanel");
            Assert.False(panel.activeSelf);

            // OnOpen shows the panel and sends help active 1. The H key toggles it back and sends
            // active 0.
            Do("call HelpControl.OnOpen");
            Assert.True(panel.activeSelf);
            Assert.Equal(1, drone.WaitFor("help", 5f, Pub).Data.GetInt("active"));
            drone.Clear();
            Do("key H");
            Assert.Equal(0, drone.WaitFor("help", 5f, Pub).Data.GetInt("active"));
            Assert.False(panel.activeSelf);

            // The drone's help active 1 opens the panel here too.
            drone.SendPublic("help", Data("active", 1));
            Assert.True(RunUntil(() => panel.activeSelf, 5f));
            AssertNoErrors();
        }

        [Fact]
        public void MapButtonTogglesTheMapSizeAndTheCrewsMapFollows()
        {
            DroneClient drone = JoinCockpit("1001");
            MapSizeController sizer = Find<MapSizeController>();
            Transform map = Part<Transform>(sizer, "mapTransform");

            // A click sends changeMapSize bs 1 and scales the map to 0.586. bs 0 from the drone
            // brings it back to 0.293, half that size.
            Click(sizer);
            Assert.Equal(1, drone.WaitFor("changeMapSize", 5f, Pub).Data.GetInt("bs"));
            Assert.Equal(0.586f, map.localScale.x, 3);

            drone.SendPublic("changeMapSize", Data("bs", 0));
            Assert.True(RunUntil(() => Mathf.Abs(map.localScale.x - 0.293f) < 0.001f, 5f), "map scale " + map.localScale);
            AssertNoErrors();
        }

        [Fact]
        public void CockpitSettingsAreSentAsCompassLagAndTheCrewsAreApplied()
        {
            DroneClient drone = JoinCockpit("1001");
            CompassVideoCalibration settings = Find<CompassVideoCalibration>();

            // The starting values are read so each step is checked relative to them. For example a
            // lag of 0.5 goes out as 0.6 and shows "0.6", and 120 ft goes out as 121 and shows
            // "121 ft".
            float lag = DroneSettings.videoLag;
            int altitude = DroneSettings.arAltitude;
            Do("call CompassVideoCalibration.VideoLagIncrease");
            Assert.Equal(lag + 0.1, drone.WaitFor("compass_lag", 5f, Pub).Data.GetDouble("video_lag"), 3);
            Assert.Equal((lag + 0.1f).ToString(), Part<Text>(settings, "videoLagText").text);
            drone.Clear();
            Do("call CompassVideoCalibration.AltitudeIncrease");
            Assert.Equal(altitude + 1, drone.WaitFor("compass_lag", 5f, Pub).Data.GetInt("arAlt"));
            Assert.Equal((altitude + 1) + " ft", Part<Text>(settings, "altitudeText").text);
            drone.Clear();
            // The units toggle sends units true and shows metric. The speed and altitude displays
            // switch to KPH and M.
            Do("call CompassVideoCalibration.OnUnitsChange");
            Assert.True(drone.WaitFor("compass_lag", 5f, Pub).Data.GetBool("units"));
            Assert.Equal("metric", Part<Text>(settings, "unitsText").text);
            Assert.Equal("KPH", Part<TMPro.TMP_Text>(Find<SpeedDisplay>(), "speedUnits").text);
            Assert.Equal("M", Part<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeUnits").text);

            // The shown text must match the flag, and PlayerPrefs must hold 1 or 0. The -1 default
            // fails the check if nothing was written.
            Do("call CompassVideoCalibration.OnPushToTalk");
            Assert.Equal(DroneSettings.isPushToTalk ? "ON" : "OFF", Part<Text>(settings, "pushToTalkText").text);
            Assert.Equal(DroneSettings.isPushToTalk ? 1 : 0, PlayerPrefs.GetInt("pushtotalk", -1));
            Do("call CompassVideoCalibration.OnShareLocation");
            Assert.Equal(DroneSettings.isShareLocation ? "ON" : "OFF", Part<Text>(settings, "shareLocationText").text);
            Assert.Equal(DroneSettings.isShareLocation ? 1 : 0, PlayerPrefs.GetInt("location", -1));

            // An incoming compass_lag is applied: units false shows english, video_lag sets
            // videoLag, compass sets magnetic_declination, and arAlt 200 shows "200 ft".
            drone.SendPublic("compass_lag", Data("video_lag", 0.5, "compass", 4, "arAlt", 200, "units", false));
            Assert.True(RunUntil(() => Part<Text>(settings, "unitsText").text == "english", 5f));
            Assert.Equal(0.5f, DroneSettings.videoLag, 3);
            Assert.Equal(4f, DroneSettings.magnetic_declination);
            Assert.Equal("200 ft", Part<Text>(settings, "altitudeText").text);
            AssertNoErrors();
        }

        [Fact]
        public void ObserverCannotChangeTheCockpitSettings()
        {
            DroneClient drone = JoinCockpit("1003");
            // For the observer the settings button is not interactable. Direct calls send no
            // compass_lag and change neither units nor altitude.
            Assert.False(Find<SettingsButton>().GetComponent<Button>().interactable);
            int altitude = DroneSettings.arAltitude;
            Do("call CompassVideoCalibration.OnUnitsChange");
            Do("call CompassVideoCalibration.AltitudeIncrease");
            AssertSentNothing(drone, "compass_lag");
            Assert.False(DroneSettings.isMetricUnits);
            Assert.Equal(altitude, DroneSettings.arAltitude);
            AssertNoErrors();
        }

        public override void Dispose()
        {
            // Pads connected by a test are removed before the base teardown runs.
            Gamepads.DisconnectAll();
            base.Dispose();
        }

        // ---------------- helpers ----------------

        private void TakeOff(DroneClient drone)
        {
            // Uses the same successful report as the first test and waits until SmartfoxManager
            // records the take-off.
            drone.SendPublic("takeoffstatus", Data("s", 1, "t", 1));
            Assert.True(RunUntil(() => SmartfoxManager.instance.isTakeOff, 5f), "no take-off");
        }

        /// <summary>Asserts that none of the given messages (public by default) went out: the program's reset-tilt
        /// message is sent after them as a marker, and nothing named cmds may arrive before it.</summary>
        private void AssertSentNothing(DroneClient drone, string cmd, string kind = Pub)
        {
            AssertSentNothing(drone, new[] { cmd }, kind);
        }

        private void AssertSentNothing(DroneClient drone, params string[] cmds)
        {
            AssertSentNothing(drone, cmds, Pub);
        }

        private void AssertSentNothing(DroneClient drone, string[] cmds, string kind)
        {
            // The reset is triggered after the action under test, so once pt_reset has arrived
            // none of cmds in kind may be held. Clear then drops the marker and everything before
            // it.
            Do("call CameraTiltControl.OnResetTilt");
            Assert.NotNull(drone.WaitFor("pt_reset", 5f, Pub));
            foreach (string cmd in cmds) Assert.Null(drone.Get(cmd, kind));
            drone.Clear();
        }

        private static void AssertZoom(DroneClient drone, int val, int s)
        {
            // Needs both val and s to match. On failure it lists every zoom held as JSON, and
            // Clear afterwards lets the next call see only newer messages.
            Received zoom = WaitForMatch(drone, "zoom", d => d.GetInt("val") == val && d.GetInt("s") == s);
            Assert.True(zoom != null, "no zoom {val " + val + ", s " + s + "}; got " + string.Join(", ", drone.All("zoom").Select(r => r.Data.ToJson())));
            drone.Clear();
        }

        private static Received WaitForMatch(DroneClient drone, string cmd, System.Func<ISFSObject, bool> match, float seconds = 5f)
        {
            Received found = null;
            // Pumps on each poll and returns the first public cmd, held since the last Clear, that
            // matches; it returns null once seconds pass. RunUntil's own result is dropped, so
            // callers assert on null.
            RunUntil(() =>
            {
                drone.Pump();
                found = drone.All(cmd, Pub).FirstOrDefault(r => match(r.Data));
                return found != null;
            }, seconds);
            return found;
        }

        private int SavedRotationSpeed()
        {
            // Blocks on Result for the preset list of passcode 1001 and reads rotation_speed from
            // the first info entry.
            string json = new System.Net.Http.HttpClient().GetStringAsync(DroneSettings.GetUrl("Presets", "1001")).Result;
            return (int)new JSONObject(json)["info"][0]["rotation_speed"].n;
        }

        /// <summary>What the warning box shows (null while hidden).</summary>
        private static string WarningShown()
        {
            MessageDisplay display = Find<MessageDisplay>();
            // Also null when the scene has no MessageDisplay.
            return display != null && display.box.activeSelf ? display.boxText.text : null;
        }

        /// <summary>What the scene put in owner's named field: the object's component T (or the object itself).</summary>
        private static T Part<T>(Component owner, string field) where T : Object
        {
            // Looks up an instance field, public or private, on the owner's runtime type. A
            // missing field or an empty value fails the test with the field's name.
            System.Reflection.FieldInfo f = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            Assert.True(f != null, owner.GetType().Name + " has no field " + field);
            object value = f.GetValue(owner);
            // The field may hold a GameObject or any component; either resolves to the object.
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            Assert.True(go != null, owner.GetType().Name + "." + field + " is empty");
            if (typeof(T) == typeof(GameObject)) return go as T;
            // Returns the field's value when it already is a T, otherwise the T on the same
            // object, such as the Image beside a Button.
            return value as T ?? go.GetComponent<T>();
        }

        /// <summary>
        /// Null when the Image has no sprite.
        /// </summary>
        private static string SpriteOf(Component c) => c.GetComponent<Image>().sprite?.name;

        /// <summary>A click on the button on c's object, as the pointer gives it.</summary>
        private static void Click(Component c) => c.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }
}
