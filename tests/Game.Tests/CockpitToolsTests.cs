/*
 * Tests the cockpit tools in both directions: a click or setting change sends a message to the
 * drone client, and a message or room variable from the drone updates the same control. Most tests
 * join session 1001 and drive controls by clicks, pointer events or direct method calls. They then
 * wait for the message the client sends (drone.WaitFor) and push a reply with SendPublic or
 * SetRoomVariables. RunUntil gives the UI time to react. Settings that travel as option indexes
 * during editing and as values when saved are checked both ways, so the mapping between index and
 * value is pinned down on both sides.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cockpit's tools: photos, recording, reference point, scans, media and the shared settings.</summary>
    public class CockpitToolsTests : SessionTest
    {
        [Fact]
        public void PhotoRecordingAndPanoramaGoToTheDroneAndItsRepliesShow()
        {
            DroneClient drone = JoinCockpit("1001");
            Transform photo = Find<PhotoButton>().transform;

            // Each tool has its own message: shoot_photo, camera_interval_shoot with "s" true to
            // start, record_video and panorama.
            Click(photo.Find("TakePhoto"));
            Assert.NotNull(drone.WaitFor("shoot_photo"));
            Click(photo.Find("TakePhotoMulti"));
            Assert.True(drone.WaitFor("camera_interval_shoot").Data.GetBool("s"));
            Click(Find<RecordVideoButton>().transform);
            Assert.NotNull(drone.WaitFor("record_video"));
            Do("call RightPanel.OnPanoramaClicked");
            Assert.NotNull(drone.WaitFor("panorama"));

            // The drone reports recording on, interval shooting off and 7 captures. Both the photo
            // button's counter and the right panel's photo counter must show 7.
            drone.SendPublic("recording_status", Int("s", 1));
            drone.SendPublic("camera_interval", Int("s", 0));
            drone.SendPublic("capture_count", Int("count", 7));
            Transform panel = Find<Enterprise.RightPanel>().transform;
            Assert.True(RunUntil(() => photo.Find("MediaCountText").GetComponent<TMPro.TMP_Text>().text == "7", 5f));
            Assert.True(Toggle(panel.Find("RecordVideo")).isOn);
            Assert.False(Toggle(photo.Find("TakePhotoMulti")).isOn);
            Assert.Equal("7", panel.Find("photo/MediaCountText").GetComponent<TMPro.TMP_Text>().text);
            AssertNoErrors();
        }

        [Fact]
        public void ReferencePointFromTheRoomShowsAndItsRemovalAndSettingGoOut()
        {
            ISFSObject refpoint = Data("status", 1, "lng", 7.44, "lat", 46.955);
            // A persistent "refpoint" with status 1 is in the room before the join, so the cockpit
            // starts with the reference toggle on and the scan button enabled.
            DroneClient drone = JoinCockpit("1001", new SFSRoomVariable("refpoint", refpoint) { IsPersistent = true });
            Transform reference = Find<ReferencePointSet>().transform;
            UnityEngine.UI.Button scan = Find<ScanButton>().GetComponent<UnityEngine.UI.Button>();
            Assert.True(Toggle(reference).isOn);
            Assert.True(scan.interactable);

            // With a reference set, a click removes it: refPointRemoved goes out and scanning is
            // disabled until a new point is set.
            Click(reference);
            Assert.NotNull(drone.WaitFor("refPointRemoved"));
            Assert.True(RunUntil(() => !scan.interactable, 5f));
            Assert.False(Toggle(reference).isOn);

            drone.Clear();
            Click(reference);
            ISFSObject sent = drone.WaitFor("refPoint").Data;
            // The new reference point is the client's current position from SmartfoxManager, sent
            // as "lng"/"lat".
            Assert.Equal(SmartfoxManager.instance.current_longitude, sent.GetDouble("lng"));
            Assert.Equal(SmartfoxManager.instance.current_latitude, sent.GetDouble("lat"));
            Assert.True(RunUntil(() => scan.interactable, 5f));
            Assert.True(Toggle(reference).isOn);
            AssertNoErrors();
        }

        [Fact]
        public void ScanStartsAfterTheConfirmationAndFollowsTheDrone()
        {
            DroneClient drone = JoinCockpit("1001");
            ScanButton scan = Find<ScanButton>();
            ToggleButtonColor state = scan.GetComponent<ToggleButtonColor>();
            // The scan button stays disabled until the drone reports a loaded mission
            // ("missionload" with s 1).
            drone.SendPublic("missionload", Int("s", 1));
            Assert.True(RunUntil(() => scan.GetComponent<UnityEngine.UI.Button>().interactable, 5f));

            Click(scan.transform);
            PopupWindow popup = Find<PopupWindow>();
            Assert.Contains("Start Scan ?", Show("PopupWindow"));
            Click(popup.transform.Find("cancelButton"));
            // The cancelled popup is destroyed, which Unity only finishes at the end of a frame,
            // so a frame runs before checking that it is gone.
            Engine.Frame();
            Assert.Null(Find<PopupWindow>());
            Assert.False(state.isOn);

            Click(scan.transform);
            Click(Find<PopupWindow>().transform.Find("yesButton"));
            Assert.NotNull(drone.WaitFor("scan"));
            Assert.True(state.isOn);
            // Once started, the scan state follows the drone: "stopscan" turns it off, "startscan"
            // turns it back on. The next click then asks "Stop Scan ?" because the state is on.
            drone.SendPublic("stopscan");
            Assert.True(RunUntil(() => !state.isOn, 5f));
            drone.SendPublic("startscan");
            Assert.True(RunUntil(() => state.isOn, 5f));
            Click(scan.transform);
            Assert.Contains("Stop Scan ?", Show("PopupWindow"));
            AssertNoErrors();
        }

        [Fact]
        public void ScanSettingsAreMirroredInTheUsersUnitsAndSaved()
        {
            // The calibration with units true reaches the client before the cockpit loads, so the
            // settings panel starts in metric units.
            DroneClient drone = JoinCockpitWith(d =>
            {
                ISFSObject calibration = new SFSObject();
                calibration.PutDouble("video_lag", 0);
                calibration.PutInt("compass", 0);
                calibration.PutInt("arAlt", 150);
                calibration.PutBool("units", true);
                d.SendPublic("compass_lag", calibration);
            });
            Assert.True(DroneSettings.isMetricUnits);
            ScanSettings settings = Find<ScanSettings>();

            settings.speed.ValueIncreased();
            ISFSObject edit = drone.WaitFor("scansetsync").Data;
            // The value goes out in feet: the metric speed times 3.28084, truncated by the int
            // cast.
            Assert.Equal((int)(settings.speed.value * 3.28084f), edit.GetInt("sp"));

            ISFSObject other = Data("cf", 3, "av", 5, "sp", 33, "ais", 1, "wpd", 66, "pmode", "SPHERE", "ev", 2, "csd", 1);
            drone.SendPublic("scansetsync", other);
            // Incoming values are feet shown in metres: sp 33 shows as 10 and wpd 66 as 20.
            Assert.True(RunUntil(() => settings.speed.value == 10, 5f), "speed shows " + settings.speed.ValueText.text);
            Assert.StartsWith("10 ", settings.speed.ValueText.text);
            Assert.StartsWith("20 ", settings.waypointPhotoDistance.ValueText.text);
            Assert.Equal("SPHERE", settings.panoramaMode);

            // Tab changes are mirrored too: choosing tab 1 sends "ti" 1, and a "settsubsyc" from
            // the drone with ti 2 selects tab 2 here.
            settings.settingTabControl.OnTabSelected(1);
            Assert.Equal(1, drone.WaitFor("settsubsyc").Data.GetInt("ti"));
            drone.SendPublic("settsubsyc", Int("ti", 2));
            Assert.True(RunUntil(() => settings.settingTabControl.TabSelectedId == 2, 5f));

            settings.SaveClicked();
            ISFSObject saved = drone.WaitFor("scansettings").Data;
            // Saving converts the shown metres back to whole feet: 10 × 3.28084 = 32.8 → 32 and 20
            // × 3.28084 = 65.6 → 65.
            Assert.Equal(32, saved.GetInt("sp"));
            Assert.Equal(65, saved.GetInt("wpd"));
            Assert.Equal("SPHERE", saved.GetUtfString("pmode"));
            AssertNoErrors();
        }

        [Fact]
        public void AutoFlightGroupsOfTheSelectedMissionStartAndStepThrough()
        {
            DroneClient drone = JoinCockpit("1001");
            MissionSelection missions = Find<MissionSelection>();
            Assert.True(RunUntil(() => missions.circleParent.childCount > 0, 5f), "mission list not loaded");
            ISFSObject mission = new SFSObject();
            mission.PutUtfString("scanMode", "CIRCLE");
            mission.PutInt("mId", 21);
            // The mission list must be loaded first, and selecting mission 21 with "scanmission"
            // then loads its groups, two of them for this mission.
            drone.SendPublic("scanmission", mission);
            ScanGroups groups = Object.FindObjectOfType<ScanGroups>(true);
            Assert.True(RunUntil(() => groups.groupItems.Count == 2, 5f), "groups not loaded");

            AutoFlightButtons buttons = Find<AutoFlightButtons>();
            Click(Field(buttons, "listButtonObject"));
            Assert.True(drone.WaitFor("GroupList").Data.GetBool("open"));
            Assert.Contains("Approach", Show("ScanGroups"));
            // Starting the first group sends mission_steps with gp 0 and gs 1. Its button turns to
            // STOP and the groups panel closes.
            Click(Field(groups.groupItems[0], "startButton"));
            ISFSObject started = drone.WaitFor("mission_steps").Data;
            Assert.Equal(0, started.GetInt("gp"));
            Assert.Equal(1, started.GetInt("gs"));
            Assert.Equal("STOP", Field(groups.groupItems[0], "buttonText").GetComponent<TMPro.TMP_Text>().text);
            Assert.False(groups.gameObject.activeSelf);

            // The room's "missionsteps" for mission 21, group 0, with "is" 1, is what opens the
            // step dialog and turns the fly toggle on.
            ISFSObject steps = new SFSObject();
            foreach (string key in new[] { "ss", "sp", "gd" }) steps.PutInt(key, 0);
            foreach (string key in new[] { "is", "gs", "sd" }) steps.PutInt(key, 1);
            steps.PutInt("gp", 0);
            steps.PutInt("mi", 21);
            drone.SetRoomVariables(new SFSRoomVariable("missionsteps", steps) { IsPersistent = true });
            Assert.True(RunUntil(() => Find<ScanSteps>() != null, 5f), "step dialog not shown");
            // One more frame before reading the dialog's text, which should show step 1 of 2 at 30
            // ft.
            Engine.Frame();
            string shown = Show("ScanSteps");
            Assert.Contains("STEP 1/2", shown);
            Assert.Contains("30 ft", shown);
            Assert.True(AutoFlightButtons.flyButtonToggle.isOn);
            Assert.Contains("ALT30 ft", Show("AutoFlightButtons"));
            Assert.Contains("FSPEED50 %", Show("AutoFlightButtons"));

            drone.Clear();
            ScanSteps dialog = Find<ScanSteps>();
            Click(Field(dialog, "nextButton"));
            Assert.NotNull(drone.WaitFor("mission_next_step"));
            // Releasing the up button sends the step's value, 30 here; the drone's reply of 40
            // then replaces what the dialog shows.
            ExecuteEvents.Execute(Field(dialog, "upButton").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Assert.Equal(30, drone.WaitFor("mission_step_value").Data.GetInt("val"));
            drone.SendPublic("mission_step_value", Int("val", 40));
            Assert.True(RunUntil(() => Show("ScanSteps").Contains("40 ft"), 5f));
            // Confirming sends mission_steps with ss 1 and stepid 11.
            Click(Field(dialog, "confirmButton"));
            ISFSObject confirmed = drone.WaitFor("mission_steps").Data;
            Assert.Equal(1, confirmed.GetInt("ss"));
            Assert.Equal(11, confirmed.GetInt("stepid"));

            drone.Clear();
            // The start button, pressed while the flight runs, sends mission_steps with "is" 0.
            Click(Field(buttons, "startButtonObject"));
            Assert.Equal(0, drone.WaitFor("mission_steps").Data.GetInt("is"));

            // The next mission has no groups (success 0): the room's later step update still applies.
            Server.SetReply("getScanMissionGroupAndStepsInfo", "{\"success\":0}");
            // Earlier requests are counted so the wait below ends only on the new request for the
            // second mission.
            int asked = Server.WebRequests.Count(r => r.Contains("getScanMissionGroupAndStepsInfo"));
            drone.SendPublic("scanmission", mission);
            Assert.True(RunUntil(() => Server.WebRequests.Count(r => r.Contains("getScanMissionGroupAndStepsInfo")) > asked, 5f));
            Engine.Frame();
            // With "is" 0 the same room variable must turn the fly toggle off, even though the
            // mission's groups failed to load.
            steps.PutInt("is", 0);
            drone.SetRoomVariables(new SFSRoomVariable("missionsteps", steps) { IsPersistent = true });
            Assert.True(RunUntil(() => !AutoFlightButtons.flyButtonToggle.isOn, 5f), "the step update was not applied");
            AssertNoErrors();
        }

        [Fact]
        public void MediaPreviewShowsTheDronesPhotosAndManagesItsStorage()
        {
            DroneClient drone = JoinCockpit("1001");
            // The preview has tm 3 images and starts at ci 0. Internal storage is ri/ti (100/8000
            // MB) and the SD card is rs/ts (500/16000 MB); the internal pair is shown first.
            ISFSObject preview = Data("tm", 3, "ci", 0, "pe", 0, "sl", 0);
            ISFSObject storage = Data("ri", 100, "ti", 8000, "rs", 500, "ts", 16000);
            drone.SetRoomVariables(new SFSRoomVariable("preview", preview) { IsPersistent = true }, new SFSRoomVariable("storagedetails", storage) { IsPersistent = true });
            MediaPreviewControl control = Find<MediaPreviewControl>();
            Assert.True(RunUntil(() => Show("MediaPreviewControl").Contains("100/8000 MB"), 5f), Show("MediaPreviewControl"));

            // Opening the preview sends media_request_sync with s true, then media_request for
            // index 2 with isPreview 1.
            Do("call MediaGetImage.PreviewButtonClicked");
            Assert.True(drone.WaitFor("media_request_sync").Data.GetBool("s"));
            ISFSObject request = drone.WaitFor("media_request").Data;
            Assert.Equal(2, request.GetInt("index"));
            Assert.Equal(1, request.GetInt("isPreview"));

            ISFSObject photo = new SFSObject();
            photo.PutUtfString("url", Server.BaseUrl + "data/photo3.png");
            photo.PutInt("i", 2);
            // The drone answers with a URL for image index 2. Once the texture loads, the counter
            // reads "3/3".
            drone.SendPublic("media_preview", photo);
            MediaGetImage image = Find<MediaGetImage>();
            Transform shown = Field(image, "previewImage");
            Assert.True(RunUntil(() => shown.gameObject.activeInHierarchy && shown.GetComponent<UnityEngine.UI.RawImage>().texture != null, 5f));
            Assert.True(RunUntil(() => Field(control, "totalImagesText").GetComponent<TMPro.TMP_Text>().text == "3/3", 5f));
            // an image the server does not have shows the no-image state
            photo.PutUtfString("url", Server.BaseUrl + "data/photo2.jpg");
            photo.PutInt("i", 1);
            drone.SendPublic("media_preview", photo);
            // The failed load switches to the no-image object and hides the preview image, while
            // the counter keeps "3/3".
            Assert.True(RunUntil(() => Field(control, "noImageObject").gameObject.activeSelf, 5f));
            Assert.False(Field(control, "previewImage").gameObject.activeSelf);
            Assert.Equal("3/3", Field(control, "totalImagesText").GetComponent<TMPro.TMP_Text>().text);
            // "media_stop" from the drone closes the preview.
            drone.SendPublic("media_stop");
            Assert.True(RunUntil(() => !Field(image, "previewObject").gameObject.activeSelf, 5f));

            drone.Clear();
            // One step left shows "2" and the next preview asks for index 1, so the text shows the
            // index plus one.
            control.LeftButtonClicked();
            Assert.Equal("2", Field(control, "currentImageIndexText").GetComponent<TMPro.TMP_Text>().text);
            control.PreviewButtonClicked();
            Assert.Equal(1, drone.WaitFor("media_request").Data.GetInt("index"));
            // Switching to SD storage sends MEDIA_SET with s 1 and shows the SD pair. The format
            // that follows then targets the SD card: formatsd is sent and formatintern is not.
            control.OnSdStorageClicked();
            Assert.Equal(1, drone.WaitFor("MEDIA_SET").Data.GetInt("s"));
            Assert.Contains("500/16000 MB", Show("MediaPreviewControl"));
            control.OnFormatClicked();
            Assert.Contains("format sd card", Show("PopupWindow"));
            Click(Find<PopupWindow>().transform.Find("yesButton"));
            Assert.NotNull(drone.WaitFor("formatsd"));
            Assert.Null(drone.Get("formatintern"));
            AssertNoErrors();
        }

        [Fact]
        public void AnObserverOnlyViewsTheMediaPreview()
        {
            // Passcode 1003 joins as an observer.
            DroneClient pilot = JoinCockpit("1003");
            Assert.True(DroneSettings.isObserver);
            ISFSObject preview = new SFSObject();
            foreach (string key in new[] { "ci", "pe", "sl" }) preview.PutInt(key, 0);
            preview.PutInt("tm", 3);
            pilot.SetRoomVariables(new SFSRoomVariable("preview", preview) { IsPersistent = true });

            // The observer's preview click sends nothing and the format click opens no popup.
            Do("call MediaGetImage.PreviewButtonClicked");
            Find<MediaPreviewControl>().OnFormatClicked();
            Engine.Frame();
            Assert.Null(Find<PopupWindow>());

            ISFSObject sync = new SFSObject();
            sync.PutBool("s", true);
            // The preview opens only when the pilot's "media_request_sync" arrives. The observer
            // still sends neither sync nor request.
            pilot.SendPublic("media_request_sync", sync);
            MediaGetImage image = Find<MediaGetImage>();
            Assert.True(RunUntil(() => image.isOn && Field(image, "previewObject").gameObject.activeSelf, 5f));
            Assert.Null(pilot.Get("media_request_sync"));
            Assert.Null(pilot.Get("media_request"));
            AssertNoErrors();
        }

        [Fact]
        public void ExtraSettingsAreMirroredSavedAndAppliedFromTheRoom()
        {
            DroneClient drone = JoinCockpit("1001");
            ExtraSettings extra = Find<ExtraSettings>();
            Assert.True(RunUntil(() => Show("ExtraSettings").Contains("General"), 5f), "categories not loaded");
            // The image categories come from the getPilotCategories web request, and the panel
            // waits until they show.
            Assert.Contains(Server.WebRequests, r => r.Contains("action=getPilotCategories"));

            // While editing, the dropdowns travel as option indexes ("dhi", "cati", "dri", "rai"),
            // and the drone's indexes set the same dropdowns here.
            Choose(extra.hoverTimeDropdown, 2);
            Assert.Equal(2, drone.WaitFor("extrasettingsSync").Data.GetInt("dhi"));

            ISFSObject other = Data("cati", 1, "dhi", 3, "dri", 4, "rai", 1);
            drone.SendPublic("extrasettingsSync", other);
            Assert.True(RunUntil(() => extra.hoverTimeDropdown.Value == 3, 5f), "the crew's edit is not shown");
            Assert.Equal(1, extra.imageCategoryDropdown.Value);
            Assert.Equal(4, extra.returnHomeTimeDropdown.Value);
            Assert.Equal(1, extra.returnHomeAltitudeDropdown.Value);

            Choose(extra.imageCategoryDropdown, 0);
            extra.OnSave();
            ISFSObject saved = drone.WaitFor("extrasettings").Data;
            Assert.Equal(1, saved.GetInt("cat"));
            // Saving sends values, not indexes: hover index 3 → 40, return-home time index 4 → 50,
            // altitude index 1 → 150. Category option 0 goes out as 1, the id also used in the
            // setCategoryForImage request.
            Assert.Equal(40, saved.GetInt("dh"));
            Assert.Equal(50, saved.GetInt("dr"));
            Assert.Equal(150, saved.GetInt("ra"));
            Assert.True(RunUntil(() => Server.WebRequests.Any(r => r.Contains("action=setCategoryForImage&pilotId=11&pilotCatId=1")), 5f));

            ISFSObject room = Data("cat", 2, "dh", 90, "dr", 120, "ra", 400);
            // A saved "extra_settings" in the room maps back to indexes: dh 90 → 6, dr 120 → 7, ra
            // 400 → 6, cat 2 → option 1.
            drone.SetRoomVariables(new SFSRoomVariable("extra_settings", room) { IsPersistent = true });
            Assert.True(RunUntil(() => extra.hoverTimeDropdown.Value == 6, 5f));
            Assert.Equal(7, extra.returnHomeTimeDropdown.Value);
            Assert.Equal(6, extra.returnHomeAltitudeDropdown.Value);
            Assert.Equal(1, extra.imageCategoryDropdown.Value);
            AssertNoErrors();
        }

        [Fact]
        public void ExtraSettingsAreSavedWithTheRoomsCategoryWhenTheCategoriesDidNotLoad()
        {
            DroneClient drone = JoinCockpitWith(d =>
            {
                // The categories request fails and the room already holds cat 2 before the cockpit
                // loads, so there is no category list to take a choice from.
                Server.SetReply("getPilotCategories", "{\"success\":0}");
                d.SetRoomVariables(new SFSRoomVariable("extra_settings", Data("cat", 2, "dh", 90, "dr", 120, "ra", 400)) { IsPersistent = true });
            });
            ExtraSettings extra = Find<ExtraSettings>();
            Assert.True(RunUntil(() => Server.WebRequests.Any(r => r.Contains("action=getPilotCategories")) && ExtraSettings.categoryData == null, 5f));

            Choose(extra.hoverTimeDropdown, 2);
            extra.OnSave();
            ISFSObject saved = drone.WaitFor("extrasettings").Data;
            // The save falls back to the room's category 2, and hover index 2 goes out as 30.
            Assert.Equal(2, saved.GetInt("cat"));
            Assert.Equal(30, saved.GetInt("dh"));
            AssertNoErrors();
        }

        [Fact]
        public void BoundarySettingsPreviewSaveAndApplyFromTheRoom()
        {
            DroneClient drone = JoinCockpit("1001");
            BoundaySettings boundary = Find<BoundaySettings>();

            Choose(boundary.mapScaleDropdown, 2);
            // Like the extra settings, boundary edits travel as indexes and saves as values.
            Assert.Equal(2, drone.WaitFor("boundarysettingsSync").Data.GetInt("msi"));

            ISFSObject other = Data("wdi", 3, "maxai", 4, "minai", 8, "tai", 2, "msi", 1);
            drone.SendPublic("boundarysettingsSync", other);
            Assert.True(RunUntil(() => boundary.boundaryWidthDropdown.Value == 3, 5f));
            Assert.Contains("750 ft", Show("BoundaySettings"));

            boundary.OnSave();
            ISFSObject saved = drone.WaitFor("boundarysettings").Data;
            // Index to value for this sync: width 3 → 750, max altitude 4 → 200, min altitude 8 →
            // 0, take-off 2 → 100, map scale 1 → 1.25.
            Assert.Equal(750, saved.GetInt("wd"));
            Assert.Equal(200, saved.GetInt("maxa"));
            Assert.Equal(0, saved.GetInt("mina"));
            Assert.Equal(100, saved.GetInt("ta"));
            Assert.Equal(1.25, saved.GetDouble("ms"));

            ISFSObject room = Data("wd", 1000, "maxa", 250, "mina", -50, "ta", 75, "ms", 2.0);
            // The room's saved values map back to indexes: wd 1000 → 4, maxa 250 → 6, mina -50 →
            // 6, ta 75 → 1, ms 2.0 → 3.
            drone.SetRoomVariables(new SFSRoomVariable("boundary_settings", room) { IsPersistent = true });
            Assert.True(RunUntil(() => boundary.boundaryWidthDropdown.Value == 4, 5f));
            Assert.Equal(6, boundary.maxAltitudeDropdown.Value);
            Assert.Equal(6, boundary.minAltitudeDropdown.Value);
            Assert.Equal(1, boundary.takeOffDropdown.Value);
            Assert.Equal(3, boundary.mapScaleDropdown.Value);
            AssertNoErrors();
        }

        [Fact]
        public void ScreenPointersAreSharedAndTheScreenLockHoldsTheView()
        {
            DroneClient drone = JoinCockpit("1001");
            ScreenPointers pointers = Find<ScreenPointers>();
            // A remote pointer with isLeft 0 drives the right pointer. The values 0.5/-0.5 put it
            // right of and below the centre, past 20 units on each axis.
            ISFSObject remote = Data("x", 0.5, "y", -0.5, "isLeft", 0);
            drone.SendPublic("spointer", remote);
            Assert.True(RunUntil(() => pointers.rightPointer.gameObject.activeSelf && pointers.rightPointer.anchoredPosition.x > 20f, 5f));
            Assert.True(pointers.rightPointer.anchoredPosition.y < -20f);

            Transform hand = XRManager.Instance.rightHand;
            // Aiming the right hand sends its own pointer: x 0.2/50 = 0.004, y 0.1/50 = 0.002,
            // with isLeft 1.
            hand.position = new Vector3(0.2f, 0.1f, -5f);
            hand.rotation = Quaternion.identity;
            ISFSObject aimed = drone.WaitFor("spointer").Data;
            Assert.Equal(0.2 / 50, aimed.GetDouble("x"), 3);
            Assert.Equal(0.1 / 50, aimed.GetDouble("y"), 3);
            Assert.Equal(1, aimed.GetInt("isLeft"));

            GameObject header = Field(Find<ScreenRotation>(), "headerObject").gameObject;
            Do("call ScreenRotation.ScreenLockClicked");
            Assert.True(drone.WaitFor("ScreenLock").Data.GetBool("lock"));
            // While locked, a tilt from "pt_cur" must not hide the header for a whole second.
            drone.SendPublic("pt_cur", Tilt(-20));
            Assert.False(RunUntil(() => !header.activeSelf, 1f), "a locked screen followed the drone");
            ISFSObject unlock = new SFSObject();
            unlock.PutBool("lock", false);
            // Only the unlock from the drone lets the next tilt move the view, which hides the
            // header.
            drone.SendPublic("ScreenLock", unlock);
            drone.SendPublic("pt_cur", Tilt(-25));
            Assert.True(RunUntil(() => !header.activeSelf, 5f), "the unlocked screen did not follow the drone");
            AssertNoErrors();
        }

        [Fact]
        public void StreamVolumeVibrationFocusLocationAndScreenModeSettings()
        {
            DroneClient drone = JoinCockpit("1001");
            SourceVideoStreamOnOff stream = Find<SourceVideoStreamOnOff>();
            Click(Field(stream, "button"));
            // The first click turns the source stream off (s 0, "OFF"), and the drone's s 1 turns
            // it back on.
            Assert.Equal(0, drone.WaitFor("start_stop_stream").Data.GetInt("s"));
            Assert.Equal("OFF", Field(stream, "buttonText").GetComponent<TMPro.TMP_Text>().text);
            drone.SendPublic("start_stop_stream", Int("s", 1));
            Assert.True(RunUntil(() => Field(stream, "buttonText").GetComponent<TMPro.TMP_Text>().text == "ON", 5f));

            UnityEngine.UI.Slider volume = Find<VideoVolume>().sliderObject.GetComponent<UnityEngine.UI.Slider>();
            // Dragging sends video_volume with the new value. The drone's 0.7 moves the slider and
            // sets the static VideoVolume.videoVolume; vibration below works the same way.
            Drag(volume, 0.4f);
            Assert.Equal(0.4f, drone.WaitFor("video_volume").Data.GetFloat("val"), 3);
            drone.SendPublic("video_volume", Float("val", 0.7f));
            Assert.True(RunUntil(() => Mathf.Abs(volume.value - 0.7f) < 0.001f, 5f));
            Assert.Equal(0.7f, VideoVolume.videoVolume, 3);

            UnityEngine.UI.Slider vibration = Find<VibrationSettings>().sliderObject.GetComponent<UnityEngine.UI.Slider>();
            Drag(vibration, 0.5f);
            Assert.Equal(0.5f, drone.WaitFor("vibration_setting").Data.GetFloat("val"), 3);
            drone.SendPublic("vibration_setting", Float("val", 0.2f));
            Assert.True(RunUntil(() => Mathf.Abs(vibration.value - 0.2f) < 0.001f, 5f));
            Assert.Equal(0.2f, VibrationSettings.vibrationStrenth, 3);

            VideoFocusSetting focus = Find<VideoFocusSetting>();
            Click(Field(focus, "button"));
            Assert.Equal("ON", Field(focus, "buttonText").GetComponent<TMPro.TMP_Text>().text);

            Do("call ShareGPSButton.OnShateGPSClicked");
            // Sharing the location sets the flag and stores 1 under the "location" PlayerPrefs
            // key.
            Assert.True(DroneSettings.isShareLocation);
            Assert.Equal(1, PlayerPrefs.GetInt("location", 0));

            ScreenModeChange mode = Find<ScreenModeChange>();
            bool changed = false;
            ScreenModeChange.onChange += on => changed = true;
            // The screen mode button is usable only while "control" is 0. Switching control to 1
            // disables it and resets isOn to false.
            drone.SetRoomVariable("control", 0);
            Assert.True(RunUntil(() => mode.GetComponent<UnityEngine.UI.Button>().interactable, 5f));
            bool before = ScreenModeChange.isOn;
            Click(mode.transform);
            Assert.NotEqual(before, ScreenModeChange.isOn);
            Assert.True(changed);
            drone.SetRoomVariable("control", 1);
            Assert.True(RunUntil(() => !mode.GetComponent<UnityEngine.UI.Button>().interactable, 5f));
            Assert.False(ScreenModeChange.isOn);
            AssertNoErrors();
        }

        [Fact]
        public void AClickOnTheVideoShowsTheAddressThereToTheCrew()
        {
            DroneClient drone = JoinCockpit("1001");
            TakeOffAndAim(drone);
            Vector3 eye = GameStateManager.instace.mainDrone.position, look = GameStateManager.instace.virtualCamera.transform.forward;
            // Pressing the right controller clicks the middle of the video.
            Press(XRDevices.Connect("right controller", UnityEngine.XR.InputDeviceCharacteristics.Right));

            ISFSObject shared = drone.WaitFor("locAdres").Data;
            Assert.Equal("1 Valley Road", shared.GetUtfString("add"));
            // The click was at the middle of the video: the address is for the ground straight ahead of the camera.
            Vector3 ground = ClientARObjectManager.instance.arParent.TransformPoint(new Vector3(shared.GetFloat("x"), shared.GetFloat("y"), shared.GetFloat("z")));
            Assert.True(Vector3.Angle(ground - eye, look) < 2f, "ground point " + ground + " from " + eye + " along " + look);
            // The address comes from a getLatLngAddress request, and the local label is placed at
            // the same shared x.
            Assert.Contains(Server.WebRequests, r => r.Contains("action=getLatLngAddress&lat=46.9"));
            AddressLabel label = Find<LocationAddress>().addressLabel;
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal("1 Valley Road", label.addressText.text);
            Assert.Equal(shared.GetFloat("x"), label.transform.localPosition.x, 3);

            ISFSObject crew = Data("x", 10f, "y", 0f, "z", 20f, "add", "2 Hill Street");
            // An address shared by the crew replaces the label's text and moves the label to the
            // given local position.
            drone.SendPublic("locAdres", crew);
            Assert.True(RunUntil(() => label.addressText.text == "2 Hill Street", 5f));
            Assert.Equal(new Vector3(10f, 0f, 20f), label.transform.localPosition);
            AssertNoErrors();
        }

        // ---------------- helpers ----------------

        /// <summary>The user presses the slider, drags it to the value and lets go.</summary>
        private static void Drag(UnityEngine.UI.Slider slider, float value)
        {
            // A full press, change and release, so that handlers tied to either pointer event run
            // as they would for a user.
            ExecuteEvents.Execute(slider.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            slider.value = value;
            ExecuteEvents.Execute(slider.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        }

        private static ISFSObject Tilt(double t)
        {
            ISFSObject o = new SFSObject();
            // Only the t value varies between callers; p and r stay 0.
            o.PutDouble("p", 0);
            o.PutDouble("t", t);
            o.PutDouble("r", 0);
            return o;
        }

        private static ISFSObject Float(string key, float value)
        {
            ISFSObject o = new SFSObject();
            o.PutFloat(key, value);
            return o;
        }

        /// <summary>The user opens the dropdown and picks an option.</summary>
        private static void Choose(BoundaryDropDown dropdown, int option)
        {
            // Presses the dropdown, then sets its value. There is no pointer-up, unlike Drag.
            ExecuteEvents.Execute(dropdown.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            dropdown.GetComponent<UnityEngine.UI.Dropdown>().value = option;
        }

        /// <summary>As JoinCockpit, with something the drone does once the program is in the room, before the cockpit loads.</summary>
        private DroneClient JoinCockpitWith(System.Action<DroneClient> once)
        {
            StartAtMenu();
            DroneClient drone = Drone(RoomOf("1001"));
            drone.SetRoomVariables(new SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode("1001");
            // `once` runs after the room is joined but before the cockpit scene is reached, so
            // whatever the drone sends there is already in place when the cockpit loads.
            Assert.True(RunUntil(() => Joined, 10f), "no room joined");
            once(drone);
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            return drone;
        }

        private static ToggleButton Toggle(Transform t) => t.GetComponent<ToggleButton>();

    }
}
