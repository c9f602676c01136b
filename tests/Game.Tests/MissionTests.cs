using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mission scene: map and mission data, the briefing with crew ready, the scan mission choice
    /// and the observers' seats, each from the passcode on.</summary>
    public class MissionTests : SessionTest
    {
        // Two circle missions and one panorama; the first circle and the panorama have their own markers, waypoints and camera.
        private const string ScanMissions = @"{""success"":1,""info"":{
            ""CIRCLE"":[
              {""missionId"":""21"",""mission_name"":""Tower Circle"",""markers"":[{""latitude"":""46.957"",""longitude"":""7.442"",""short_name"":""T""},
               {""latitude"":""46.958"",""longitude"":""7.443"",""short_name"":""T2""},{""latitude"":""46.959"",""longitude"":""7.444"",""short_name"":""T3""}],
               ""sequence_points"":[{""latitude"":""46.956"",""longitude"":""7.441""},{""latitude"":""46.958"",""longitude"":""7.443""}],""cameraInfo"":[]},
              {""missionId"":""22"",""mission_name"":""River Circle"",""markers"":[],""sequence_points"":[],""cameraInfo"":[]}],
            ""PANORAMA"":[
              {""missionId"":""31"",""mission_name"":""Bridge Pano"",""markers"":[{""latitude"":""46.952"",""longitude"":""7.445"",""short_name"":""B""}],
               ""sequence_points"":[{""latitude"":""46.951"",""longitude"":""7.444""},{""latitude"":""46.953"",""longitude"":""7.446""},{""latitude"":""46.954"",""longitude"":""7.447""}],
               ""cameraInfo"":[{""camerea_name"":""North Gate"",""publish_url"":""rtmp://127.0.0.1/live/gate"",""hfov"":""80"",""vfov"":""45""}]}],
            ""WAYPOINT"":[],""AREA"":[]}}";

        [Fact]
        public void MapAndMissionDataLoadBeforeTheLoadingScreenEnds()
        {
            // JoinMission returns the crew-side DroneClient, but this test only needs the scene
            // and the loaded data, so the value is dropped.
            JoinMission("1001");
            GameStateManager game = GameStateManager.instace;
            // Time.timeScale 5 speeds up the program's timed steps, so the loading screen can fade
            // out within the five-second wait.
            Time.timeScale = 5f;
            // The end of loading is the point at which the data must all be in: once IsLoading is
            // false, the map bounds, textures and mission fields below must already be set and the
            // group's alpha must have reached 0.
            Assert.True(RunUntil(() => !game.IsLoading(), 5f), "the loading screen stayed up");

            MapData map = DroneSettings.mapData;
            // The precision argument 6 rounds both doubles to six decimal places before comparing,
            // which absorbs small errors from parsing the reply's numbers.
            Assert.Equal(7.43, map.topLeftLongitude, 6);
            Assert.Equal(46.95, map.bottomRightLatitude, 6);
            Assert.Equal(46.955, map.takeoffLatitude, 6);
            Assert.Equal(2.5f, DroneSettings.magnetic_declination);
            Assert.NotNull(map.satiliteTexture);
            Assert.NotNull(map.normalTexture);
            Assert.Equal("Valley Run", DroneSettings.missionData.mission_name);
            Assert.Equal(600, DroneSettings.missionData.missionTimeLimit);
            Assert.Equal(3, DroneSettings.missionData.objects.Count);
            Assert.Equal(0f, game.loadingGroup.alpha);
            AssertNoErrors();
        }

        [Fact]
        public void AFailedMapLoadIsTriedAgainUntilTheMapIsIn()
        {
            StartAtMenu();
            // A reply with success 0 makes the map load fail, but joining still succeeds, so the
            // test can check that the scene stays put while loading goes on.
            Server.SetReply("getmaps", "{\"success\":0}");
            EnterPasscode("1001");
            Assert.True(RunUntil(() => Joined, 10f));
            // RunUntil returning false means the scene never became mission during the whole 2.5
            // seconds, not merely that it has not switched yet.
            Assert.False(RunUntil(() => ActiveScene == "mission", 2.5f));
            Assert.True(GameStateManager.instace.IsLoading());

            // Putting back the recorded getmaps reply from the output's ServerData folder lets a
            // later attempt succeed; reaching the mission scene shows the load is retried without
            // entering the passcode again.
            Server.SetReply("getmaps", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "getmaps.json")));
            Assert.True(RunUntilScene("mission", 5f), "the map was not loaded again");
            Assert.Equal("Valley Run", DroneSettings.missionData.mission_name);
            AssertNoErrors();
        }

        [Fact]
        public void LeftSeatReadySendsTheMissionAndTheServersReadyLoadsTheCockpit()
        {
            // Passcode 1001 is the seat that sends the mission; the mset checked below carries rId
            // 101, the user id given to the second crew member by Drone(101, ...).
            DroneClient drone = JoinMission("1001");
            MissionMenu menu = Find<MissionMenu>();
            Assert.Contains("Valley Run", Show("MissionMenu"));
            Assert.Contains("Pilot One", Show("MissionMenu"));
            // The second crew member's "us" variable has isLeft false, so the menu must list its
            // name as the right pilot before the ready click is tried.
            Drone(101, "Ann", Crew("Ann", false));
            Assert.True(RunUntil(() => Show("MissionMenu").Contains("Ann"), 5f), "the right pilot is not shown");

            Assert.True(menu.readyButton.activeSelf);
            // A "call Type.Method" command runs that handler in the same way the ready button's
            // click would.
            Do("call MissionMenu.OnReadyClick");
            // The click does two things: it sends the $Unity.mset extension request with mId, lId
            // and rId, and it posts CrewReady publicly. The button stays hidden until the server
            // answers.
            Received mset = drone.WaitFor("$Unity.mset", 5f, DroneClient.Extension);
            Assert.NotNull(mset);
            Assert.Equal(1, mset.Data.GetInt("mId"));
            Assert.Equal(1, mset.Data.GetInt("lId"));
            Assert.Equal(101, mset.Data.GetInt("rId"));
            Assert.NotNull(drone.WaitFor("CrewReady", 5f, DroneClient.Public));
            Assert.False(menu.readyButton.activeSelf);

            // Room variables missionId 1 and levelId 1 act as the server's confirmation; the
            // program answers with $Unity.msetready, and only the later READY message sets
            // isCockpit to true and loads the cockpit.
            drone.SetRoomVariables(new SFSRoomVariable("missionId", 1), new SFSRoomVariable("levelId", 1));
            Assert.NotNull(drone.WaitFor("$Unity.msetready", 5f, DroneClient.Extension));
            drone.SendExtension("READY");
            Received cockpit = drone.WaitFor("isCockpit", 5f, DroneClient.RoomVar);
            // The ?. turns a timed-out WaitFor into Assert.True(null), which fails cleanly instead
            // of throwing a NullReferenceException.
            Assert.True(cockpit?.Variable.GetBoolValue());
            Assert.True(RunUntilScene("cockpit"), "the cockpit was not loaded");
            AssertNoErrors();
        }

        [Fact]
        public void NotReadyOrAMissingLevelShowsTheReadyButtonAgain()
        {
            DroneClient drone = JoinMission("1001");
            MissionMenu menu = Find<MissionMenu>();

            Do("call MissionMenu.OnReadyClick");
            Assert.NotNull(drone.WaitFor("$Unity.mset", 5f, DroneClient.Extension));
            // NOTREADY from the server must bring the ready button back so the crew can try again.
            drone.SendExtension("NOTREADY");
            Assert.True(RunUntil(() => menu.readyButton.activeSelf, 5f), "NOTREADY left the button hidden");

            // Clear drops the messages received so far, so the next WaitFor for $Unity.mset only
            // matches the request from the second click.
            drone.Clear();
            Do("call MissionMenu.OnReadyClick");
            Assert.NotNull(drone.WaitFor("$Unity.mset", 5f, DroneClient.Extension));
            Assert.False(menu.readyButton.activeSelf);
            // levelId 0 counts as a missing level: the button comes back and no msetready is sent,
            // unlike the levelId 1 path in the test above.
            drone.SetRoomVariables(new SFSRoomVariable("missionId", 1), new SFSRoomVariable("levelId", 0));
            Assert.True(RunUntil(() => menu.readyButton.activeSelf, 5f), "a missing level left the button hidden");
            Assert.Null(drone.Get("$Unity.msetready"));
            AssertNoErrors();
        }

        [Fact]
        public void TheOtherSeatHidesItsReadyButtonOnCrewReadyAndExitQuits()
        {
            // Passcode 1002 joins the other seat: its ready button is shown but not interactable,
            // and it hides only when CrewReady arrives as a public message.
            DroneClient drone = JoinMission("1002");
            MissionMenu menu = Find<MissionMenu>();
            Assert.True(menu.readyButton.activeSelf);
            Assert.False(menu.readyButton.GetComponent<Button>().interactable);

            drone.SendPublic("CrewReady");
            Assert.True(RunUntil(() => !menu.readyButton.activeSelf, 5f), "the ready button stayed");

            Do("call MissionMenu.OnExitClicked");
            Assert.True(RunUntil(() => UnityEngine.StandIn.Engine.QuitRequested, 5f), "exit did not quit");
            AssertNoErrors();
        }

        [Fact]
        public void TheSimulatorButtonStartsTheCockpitInSimulatorMode()
        {
            JoinMission("1001");
            // The simulator path skips the ready handshake: the cockpit loads directly with
            // droneType 3 and a SimulationManager present.
            Do("call MissionMenu.StartSimulator");
            Assert.True(RunUntilScene("cockpit"), "the cockpit was not loaded");
            Assert.Equal(3, DroneSettings.droneType);
            Assert.NotNull(Find<SimulationManager>());
            AssertNoErrors();
        }

        [Fact]
        public void TheChosenScanMissionIsSharedAndLoadsItsWaypointsMarkersAndCameras()
        {
            StartAtMenu();
            // scan_settings with mid 21 is set before the passcode, so the mission scene opens
            // with the first circle mission already chosen.
            Server.SetReply("getScanMissionList", ScanMissions);
            DroneClient drone = Drone(101);
            drone.SetRoomVariable("scan_settings", ScanSettings(21));
            EnterPasscode("1001");
            Assert.True(RunUntilScene("mission"));
            MissionSelection selection = Find<MissionSelection>();
            // Waiting for the pano row shows that the list goes on filling after the chosen
            // mission's row instead of stopping there.
            Assert.True(RunUntil(() => selection.panoParent.childCount == 1, 5f), "the list stopped at the chosen mission");
            Assert.Equal(new[] { "Tower Circle", "River Circle" }, Rows(selection.circleParent).Select(r => r.missionNameText.text));
            Assert.Equal("Bridge Pano", Rows(selection.panoParent)[0].missionNameText.text);
            // Only the first marker, T, is awaited at the faster speed; time goes back to normal
            // so the later markers are still pending when the next mission is chosen.
            Time.timeScale = 5f;
            Assert.True(RunUntil(() => MarkerNames().Contains("T"), 3f), "the chosen mission's markers did not load");
            // the mission's other markers come one each half second: another mission is chosen before they are in
            Time.timeScale = 1f;

            // Tab 1 is the panorama tab: choosing it is shared as scanmissionsync with scanMode 1.
            // The row click then sends mId 0, the row's index in the list, not the mission id 31.
            Do("call TabControl.OnTabSelected 1");
            Assert.Equal(1, drone.WaitFor("scanmissionsync", 5f, DroneClient.Public)?.Data.GetInt("scanMode"));
            drone.Clear();
            Rows(selection.panoParent)[0].GetComponent<Button>().onClick.Invoke();
            Received sync = drone.WaitFor("scanmissionsync", 5f, DroneClient.Public);
            Assert.Equal(1, sync?.Data.GetInt("scanMode"));
            Assert.Equal(0, sync.Data.GetInt("mId"));

            // SelectMission confirms the choice: the public scanmission message carries the mode
            // name and the real mission id, and the map then draws the mission's waypoints under
            // Root.
            Do("call MissionSelection.SelectMission");
            Received chosen = drone.WaitFor("scanmission", 5f, DroneClient.Public);
            Assert.Equal("PANORAMA", chosen?.Data.GetUtfString("scanMode"));
            Assert.Equal(31, chosen.Data.GetInt("mId"));
            Assert.True(RunUntil(() => Find<MapWaypoints>().transform.Find("Root")?.childCount == 5, 2f), "the waypoints are not drawn");
            Assert.True(RunUntil(() => MarkerNames().Contains("B"), 3f), "the chosen mission's markers did not load");
            // RunFor(1.5f) gives the earlier mission's pending markers time to arrive; none of T,
            // T2 or T3 may be in the marker dictionary afterwards.
            UnityEngine.StandIn.Engine.RunFor(1.5f);
            Assert.Empty(MarkerNames().Intersect(new[] { "T", "T2", "T3" }));

            Assert.True(selection.groundCameraTab.activeSelf);
            // The ground camera button's first child is hidden by hand, so the check below can see
            // the camera row's click turn it on again.
            Find<GroundCameraButtonEnabler>().transform.GetChild(0).gameObject.SetActive(false);
            // another seat confirms a mission without cameras: the list shown still plays its own
            ISFSObject other = new SFSObject();
            other.PutUtfString("scanMode", "CIRCLE");
            other.PutInt("mId", 22);
            drone.SendPublic("scanmission", other);
            // missionData follows the other seat's CIRCLE 22, which has no cameras, yet the camera
            // list still holds the panorama's row. Clicking it sets the player's URL and an hFOV
            // of 80 from that row's cameraInfo.
            Assert.True(RunUntil(() => MissionSelection.missionData["mission_name"].str == "River Circle", 5f));
            Rows(selection.groundCamerasParent)[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("rtmp://127.0.0.1/live/gate", CockpitLoader.instance.groundCameraPlayer.m_strFileName);
            Assert.Equal(80, DroneSettings.groundCamera_hFOV);
            Assert.True(Find<GroundCameraButtonEnabler>().transform.GetChild(0).gameObject.activeSelf, "the ground camera button is hidden");
            AssertNoErrors();
        }

        [Fact]
        public void A2DObserverFollowsTheCrewsTabRowAndMission()
        {
            // is2d is set before the menu loads, so passcode 1003 opens mission2d instead of
            // mission.
            DroneSettings.is2d = true;
            StartAtMenu();
            Server.SetReply("getScanMissionList", ScanMissions);
            DroneClient crew = Drone(101);
            EnterPasscode("1003");
            Assert.True(RunUntilScene("mission2d"));
            MissionSelection selection = Find<MissionSelection>();
            Assert.True(RunUntil(() => selection.panoParent.childCount == 1, 5f));

            // the crew opens the empty waypoint tab, then picks a circle row
            ISFSObject sync = new SFSObject();
            sync.PutInt("scanMode", 2);
            sync.PutInt("mId", 0);
            crew.SendPublic("scanmissionsync", sync);
            // The observer's TabControl follows the crew's scanMode, first 2, then 0 after the
            // next sync.
            Assert.True(RunUntil(() => Find<TabControl>().TabSelectedId == 2, 5f), "the crew's tab is not shown");
            // The same SFSObject is reused and PutInt replaces both keys, so the second sync
            // carries scanMode 0 and mId 1, which picks the second circle row by index.
            sync.PutInt("scanMode", 0);
            sync.PutInt("mId", 1);
            crew.SendPublic("scanmissionsync", sync);
            // Only the crew's row may be highlighted; the first row must stay unselected.
            Assert.True(RunUntil(() => Selected(Rows(selection.circleParent)[1]), 5f), "the crew's row is not highlighted");
            Assert.False(Selected(Rows(selection.circleParent)[0]));
            Assert.Equal(0, Find<TabControl>().TabSelectedId);

            ISFSObject mission = new SFSObject();
            mission.PutUtfString("scanMode", "PANORAMA");
            mission.PutInt("mId", 31);
            // The crew's scanmission loads the panorama for the observer too: its waypoints are
            // drawn and missionData names it.
            crew.SendPublic("scanmission", mission);
            Assert.True(RunUntil(() => Find<MapWaypoints>().transform.Find("Root")?.childCount == 5, 5f), "the crew's mission is not drawn");
            Assert.Equal("Bridge Pano", MissionSelection.missionData["mission_name"].str);
            AssertNoErrors();
        }

        [Fact]
        public void ObserversGetASeatAndMoveBetweenViewpoints()
        {
            // Passcode 1003 joins as an observer with an ObserverSeat; a Mouse0 press starts a
            // LeanTween move of the camera, and at five times speed the tween ends with the camera
            // somewhere else.
            JoinMission("1003");
            Assert.NotNull(Find<ObserverSeat>());
            Transform eye = CameraController.Instance.transform;
            Vector3 before = eye.position;
            Do("key Mouse0");
            Assert.True(RunUntil(() => LeanTween.isTweening(eye.gameObject), 2f), "the observer did not move");
            Time.timeScale = 5f;
            Assert.True(RunUntil(() => !LeanTween.isTweening(eye.gameObject), 3f));
            Assert.NotEqual(before, eye.position);
            AssertNoErrors();
        }

        [Fact]
        public void TheCrewSeesItsHelpOnce()
        {
            // Passcode 3001 shows the crew help on the first mission scene and stores crewHelpB as
            // 1; the observer seat is present but its button is not interactable.
            JoinMission("3001");
            Assert.NotNull(Find<ObserverSeat>());
            Assert.False(Find<ObserverSeat>().GetComponent<Button>().interactable);
            CrewHelpScreen help = Find<CrewHelpScreen>();
            Assert.NotNull(help);
            Assert.Equal(1, PlayerPrefs.GetInt("crewHelpB", 0));

            // Reloading the scene with crewHelpB already stored, then running two frames, checks
            // that the help screen is not created a second time.
            UnityEngine.SceneManagement.SceneManager.LoadScene("mission");
            Assert.True(RunUntilScene("mission", 2f));
            UnityEngine.StandIn.Engine.RunFrames(2);
            Assert.Null(Find<CrewHelpScreen>());
            AssertNoErrors();
        }

        [Fact]
        public void ATourBriefingShowsTheTourismMapInsteadOfTheMap()
        {
            // Passcode 1014's mission is a tour: the tourism map must be active in the hierarchy
            // and the normal map inactive.
            JoinMission("1014");
            MapTourisimEnable maps = Find<MapTourisimEnable>();
            Assert.True(maps.mapTourisim.activeInHierarchy);
            Assert.False(maps.mapNormal.activeSelf);
            Assert.Equal("Old Town Tour", DroneSettings.missionData.mission_name);
            AssertNoErrors();
        }

        // The "us" user variable a crew client sets, as the program sets its own.
        private static ISFSObject Crew(string name, bool isLeft)
        {
            // Only name and isLeft differ between callers; every other key gets a fixed value.
            ISFSObject us = new SFSObject();
            us.PutInt("sid", 0);
            us.PutBool("ob", false);
            us.PutBool("isLeft", isLeft);
            us.PutInt("avatarId", 2);
            us.PutInt("pilotId", 77);
            us.PutUtfString("name", name);
            us.PutByte("Codec", 1);
            us.PutInt("FrameSize", 1);
            us.PutInt("SampleRate", 1);
            return us;
        }

        // The scan_settings room variable as the admin side sets it, naming the mission to open.
        private static SFSObject ScanSettings(int missionId)
        {
            SFSObject s = new SFSObject();
            // All eight setting keys are 0; only mid names a mission, matched against the
            // missionId strings in ScanMissions.
            foreach (string key in new[] { "cf", "pf", "av", "sp", "ais", "wpd", "ev", "csd" }) s.PutInt(key, 0);
            s.PutInt("mid", missionId);
            return s;
        }

        /// <summary>
        /// The true argument includes inactive rows, so indexes also count rows that are hidden.
        /// </summary>
        private static MissionItem[] Rows(Transform parent) => parent.GetComponentsInChildren<MissionItem>(true);

        /// <summary>
        /// isSelected is private, so it is read by reflection; if the field were renamed, GetField
        /// would return null and this line would throw.
        /// </summary>
        private static bool Selected(MissionItem item) => (bool)typeof(MissionItem).GetField("isSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);

        /// <summary>
        /// Names come from every marker in ARMarkerManager's dictionary, so markers of an earlier
        /// mission count until they are removed.
        /// </summary>
        private static string[] MarkerNames() => ARMarkerManager.Instance.MakerDictionary.Values.Select(m => m.placeName).ToArray();
    }
}
