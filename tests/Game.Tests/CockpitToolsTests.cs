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

            Click(photo.Find("TakePhoto"));
            Assert.NotNull(drone.WaitFor("shoot_photo"));
            Click(photo.Find("TakePhotoMulti"));
            Assert.True(drone.WaitFor("camera_interval_shoot").Data.GetBool("s"));
            Click(Find<RecordVideoButton>().transform);
            Assert.NotNull(drone.WaitFor("record_video"));
            Do("call RightPanel.OnPanoramaClicked");
            Assert.NotNull(drone.WaitFor("panorama"));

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
            ISFSObject refpoint = new SFSObject();
            refpoint.PutInt("status", 1);
            refpoint.PutDouble("lng", 7.44);
            refpoint.PutDouble("lat", 46.955);
            DroneClient drone = JoinCockpit("1001", new SFSRoomVariable("refpoint", refpoint) { IsPersistent = true });
            Transform reference = Find<ReferencePointSet>().transform;
            UnityEngine.UI.Button scan = Find<ScanButton>().GetComponent<UnityEngine.UI.Button>();
            Assert.True(Toggle(reference).isOn);
            Assert.True(scan.interactable);

            Click(reference);
            Assert.NotNull(drone.WaitFor("refPointRemoved"));
            Assert.True(RunUntil(() => !scan.interactable, 5f));
            Assert.False(Toggle(reference).isOn);

            drone.Clear();
            Click(reference);
            ISFSObject sent = drone.WaitFor("refPoint").Data;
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
            drone.SendPublic("missionload", Int("s", 1));
            Assert.True(RunUntil(() => scan.GetComponent<UnityEngine.UI.Button>().interactable, 5f));

            Click(scan.transform);
            PopupWindow popup = Find<PopupWindow>();
            Assert.Contains("Start Scan ?", Show("PopupWindow"));
            Click(popup.transform.Find("cancelButton"));
            Engine.Frame();
            Assert.Null(Find<PopupWindow>());
            Assert.False(state.isOn);

            Click(scan.transform);
            Click(Find<PopupWindow>().transform.Find("yesButton"));
            Assert.NotNull(drone.WaitFor("scan"));
            Assert.True(state.isOn);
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
            Assert.Equal((int)(settings.speed.value * 3.28084f), edit.GetInt("sp"));

            ISFSObject other = new SFSObject();
            other.PutInt("cf", 3);
            other.PutInt("av", 5);
            other.PutInt("sp", 33);
            other.PutInt("ais", 1);
            other.PutInt("wpd", 66);
            other.PutUtfString("pmode", "SPHERE");
            other.PutInt("ev", 2);
            other.PutInt("csd", 1);
            drone.SendPublic("scansetsync", other);
            Assert.True(RunUntil(() => settings.speed.value == 10, 5f), "speed shows " + settings.speed.ValueText.text);
            Assert.StartsWith("10 ", settings.speed.ValueText.text);
            Assert.StartsWith("20 ", settings.waypointPhotoDistance.ValueText.text);
            Assert.Equal("SPHERE", settings.panoramaMode);

            settings.settingTabControl.OnTabSelected(1);
            Assert.Equal(1, drone.WaitFor("settsubsyc").Data.GetInt("ti"));
            drone.SendPublic("settsubsyc", Int("ti", 2));
            Assert.True(RunUntil(() => settings.settingTabControl.TabSelectedId == 2, 5f));

            settings.SaveClicked();
            ISFSObject saved = drone.WaitFor("scansettings").Data;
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
            drone.SendPublic("scanmission", mission);
            ScanGroups groups = Object.FindObjectOfType<ScanGroups>(true);
            Assert.True(RunUntil(() => groups.groupItems.Count == 2, 5f), "groups not loaded");

            AutoFlightButtons buttons = Find<AutoFlightButtons>();
            Click(Field(buttons, "listButtonObject"));
            Assert.True(drone.WaitFor("GroupList").Data.GetBool("open"));
            Assert.Contains("Approach", Show("ScanGroups"));
            Click(Field(groups.groupItems[0], "startButton"));
            ISFSObject started = drone.WaitFor("mission_steps").Data;
            Assert.Equal(0, started.GetInt("gp"));
            Assert.Equal(1, started.GetInt("gs"));
            Assert.Equal("STOP", Field(groups.groupItems[0], "buttonText").GetComponent<TMPro.TMP_Text>().text);
            Assert.False(groups.gameObject.activeSelf);

            ISFSObject steps = new SFSObject();
            foreach (string key in new[] { "ss", "sp", "gd" }) steps.PutInt(key, 0);
            foreach (string key in new[] { "is", "gs", "sd" }) steps.PutInt(key, 1);
            steps.PutInt("gp", 0);
            steps.PutInt("mi", 21);
            drone.SetRoomVariables(new SFSRoomVariable("missionsteps", steps) { IsPersistent = true });
            Assert.True(RunUntil(() => Find<ScanSteps>() != null, 5f), "step dialog not shown");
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
            ExecuteEvents.Execute(Field(dialog, "upButton").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Assert.Equal(30, drone.WaitFor("mission_step_value").Data.GetInt("val"));
            drone.SendPublic("mission_step_value", Int("val", 40));
            Assert.True(RunUntil(() => Show("ScanSteps").Contains("40 ft"), 5f));
            Click(Field(dialog, "confirmButton"));
            ISFSObject confirmed = drone.WaitFor("mission_steps").Data;
            Assert.Equal(1, confirmed.GetInt("ss"));
            Assert.Equal(11, confirmed.GetInt("stepid"));

            drone.Clear();
            Click(Field(buttons, "startButtonObject"));
            Assert.Equal(0, drone.WaitFor("mission_steps").Data.GetInt("is"));
            AssertNoErrors();
        }

        [Fact]
        public void MediaPreviewShowsTheDronesPhotosAndManagesItsStorage()
        {
            DroneClient drone = JoinCockpit("1001");
            ISFSObject preview = new SFSObject();
            preview.PutInt("tm", 3);
            preview.PutInt("ci", 0);
            preview.PutInt("pe", 0);
            preview.PutInt("sl", 0);
            ISFSObject storage = new SFSObject();
            storage.PutInt("ri", 100);
            storage.PutInt("ti", 8000);
            storage.PutInt("rs", 500);
            storage.PutInt("ts", 16000);
            drone.SetRoomVariables(new SFSRoomVariable("preview", preview) { IsPersistent = true }, new SFSRoomVariable("storagedetails", storage) { IsPersistent = true });
            MediaPreviewControl control = Find<MediaPreviewControl>();
            Assert.True(RunUntil(() => Show("MediaPreviewControl").Contains("100/8000 MB"), 5f), Show("MediaPreviewControl"));

            Do("call MediaGetImage.PreviewButtonClicked");
            Assert.True(drone.WaitFor("media_request_sync").Data.GetBool("s"));
            ISFSObject request = drone.WaitFor("media_request").Data;
            Assert.Equal(2, request.GetInt("index"));
            Assert.Equal(1, request.GetInt("isPreview"));

            ISFSObject photo = new SFSObject();
            photo.PutUtfString("url", Server.BaseUrl + "data/photo3.png");
            photo.PutInt("i", 2);
            drone.SendPublic("media_preview", photo);
            MediaGetImage image = Find<MediaGetImage>();
            Transform shown = Field(image, "previewImage");
            Assert.True(RunUntil(() => shown.gameObject.activeInHierarchy && shown.GetComponent<UnityEngine.UI.RawImage>().texture != null, 5f));
            Assert.True(RunUntil(() => Field(control, "totalImagesText").GetComponent<TMPro.TMP_Text>().text == "3/3", 5f));
            drone.SendPublic("media_stop");
            Assert.True(RunUntil(() => !Field(image, "previewObject").gameObject.activeSelf, 5f));

            drone.Clear();
            control.LeftButtonClicked();
            Assert.Equal("2", Field(control, "currentImageIndexText").GetComponent<TMPro.TMP_Text>().text);
            control.PreviewButtonClicked();
            Assert.Equal(1, drone.WaitFor("media_request").Data.GetInt("index"));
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
            DroneClient pilot = JoinCockpit("1003");
            Assert.True(DroneSettings.isObserver);
            ISFSObject preview = new SFSObject();
            preview.PutInt("tm", 3);
            pilot.SetRoomVariables(new SFSRoomVariable("preview", preview) { IsPersistent = true });

            Do("call MediaGetImage.PreviewButtonClicked");
            Find<MediaPreviewControl>().OnFormatClicked();
            Engine.Frame();
            Assert.Null(Find<PopupWindow>());

            ISFSObject sync = new SFSObject();
            sync.PutBool("s", true);
            pilot.SendPublic("media_request_sync", sync);
            MediaGetImage image = Find<MediaGetImage>();
            Assert.True(RunUntil(() => image.isOn && Field(image, "previewObject").gameObject.activeSelf, 5f));
            Assert.Null(pilot.Get("media_request_sync"));
            Assert.Null(pilot.Get("media_request"));
            AssertNoErrors();
        }

        // ---------------- helpers ----------------

        /// <summary>As JoinCockpit, with something the drone does once the program is in the room, before the cockpit loads.</summary>
        private DroneClient JoinCockpitWith(System.Action<DroneClient> once)
        {
            StartAtMenu();
            DroneClient drone = Drone(RoomOf("1001"));
            drone.SetRoomVariables(new SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode("1001");
            Assert.True(RunUntil(() => Joined, 10f), "no room joined");
            once(drone);
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            return drone;
        }

        /// <summary>A pointer click on the object, as the user's click reaches its button.</summary>
        private static void Click(Transform target)
        {
            Assert.NotNull(target);
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The object a component's serialized field holds (as the scene wired it).</summary>
        private static Transform Field(Component owner, string field)
        {
            object value = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
            return (value as GameObject)?.transform ?? (value as Component)?.transform;
        }

        private static ToggleButton Toggle(Transform t) => t.GetComponent<ToggleButton>();

        private static ISFSObject Int(string key, int value)
        {
            ISFSObject o = new SFSObject();
            o.PutInt(key, value);
            return o;
        }
    }
}
