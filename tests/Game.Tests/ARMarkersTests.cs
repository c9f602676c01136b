/*
 * Runs the game against simulated drone clients and checks AR markers and AR objects through both
 * the UI and the messages the game sends. Each test joins a session as main pilot or crew, then
 * either drives the UI with Click and pointer or XR presses, or injects messages with SendPublic
 * and SendExtension. It then waits with WaitFor on what the game sent, or with RunUntil on scene
 * state. Marker tests cover the map, the list and the video labels, the split between crew
 * requests and main-pilot answers, ground units and flying to a marker; object tests cover mission
 * objects restored from a game state and tour objects. The private helpers build the message
 * payloads and the position report that makes AR visible.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>AR markers on the map, in the list and in the video, shared by the crew; AR objects of tours and missions.</summary>
    public class ARMarkersTests : SessionTest
    {
        [Fact]
        public void MainPilotAddsSelectsAndRemovesMarkersOnTheMap()
        {
            // The first AddMarker the drone sees is the session's stored marker, id 1 named Tower,
            // and the map must then hold exactly one item for it.
            DroneClient drone = JoinMission("1001");
            ISFSObject loaded = drone.WaitFor("AddMarker").Data;
            Assert.Equal(1, loaded.GetInt("id"));
            Assert.Equal("Tower", loaded.GetUtfString("name"));
            ARMarkerMap map = Find<ARMarkerMap>();
            Transform items = Field(map, "objectsParent");
            Assert.True(RunUntil(() => items.childCount == 1, 5f));

            // The AddMarker for id 1 was already received, and the next wait must match only the
            // marker created by the map click, which expects id 2.
            drone.Clear();
            Click(Find<ARObjectAddDeleteUI>().transform.Find("Add"));
            Assert.True(ARMarkerManager.Instance.isAddActive);
            // A click on the map in add mode creates the marker at the click point, here 40 right
            // of and 30 below the map's origin.
            ExecuteEvents.Execute(map.gameObject, new PointerEventData(EventSystem.current) { position = new Vector2(40f, -30f) }, ExecuteEvents.pointerClickHandler);
            ISFSObject added = drone.WaitFor("AddMarker").Data;
            Assert.Equal(2, added.GetInt("id"));
            Assert.Equal(DroneSettings.pilotName, added.GetUtfString("name"));
            // The longitude is derived from the click: centerLongitude − 40 / mapXFactor, checked
            // to 6 decimals, so a click to the right gives a smaller longitude in this mapping.
            Assert.Equal(DroneSettings.mapData.centerLongitude - 40 / DroneSettings.mapData.mapXFactor, added.GetDouble("lon"), 6);
            Assert.Equal(2, items.childCount);
            RectTransform item = (RectTransform)items.GetChild(1);
            // The new item sits exactly where the click was, to one decimal place, so the map's
            // pixel-to-coordinate mapping must round-trip.
            Assert.Equal(40f, item.anchoredPosition.x, 1);
            Assert.Equal(-30f, item.anchoredPosition.y, 1);
            Assert.Contains("2", Show("ARMarkerMap"));

            // Clicking the item selects it and broadcasts MarkerSelect; Delete then acts on that
            // selection, so these two clicks must stay in this order.
            Click(item);
            Assert.Equal(2, drone.WaitFor("MarkerSelect").Data.GetInt("id"));
            Click(Find<ARObjectAddDeleteUI>().transform.Find("Delete"));
            Assert.Equal(2, drone.WaitFor("RemoveMarker").Data.GetInt("id"));
            Assert.True(RunUntil(() => items.childCount == 1, 5f));
            Assert.False(ARMarkerManager.Instance.MakerDictionary.ContainsKey(2));
            AssertNoErrors();
        }

        [Fact]
        public void CrewRequestsAreAnsweredByTheMainPilotAndANewcomerGetsAllMarkers()
        {
            // The crew joins the cockpit and flies above AR height so that the 3D labels are
            // shown; the list text is passed as the failure message.
            DroneClient crew = JoinCockpit("1001");
            FlyAbove(crew);
            Assert.True(RunUntil(() => Show("ARMakerListMenu").Contains("Tower"), 5f), Show("ARMakerListMenu"));
            Assert.Contains(Labels(), l => l.EndsWith("Tower"));

            crew.Clear();
            // The crew's request carries id 0; the answer the main pilot broadcasts carries the
            // next free id, 2, and keeps the name.
            crew.SendPublic("AddMarkerRequest", Marker(0, "Gate", 7.441, 46.956));
            ISFSObject added = crew.WaitFor("AddMarker").Data;
            Assert.Equal(2, added.GetInt("id"));
            Assert.Equal("Gate", added.GetUtfString("name"));
            Assert.True(RunUntil(() => Show("ARMakerListMenu").Contains("Gate"), 5f));
            // A video label is the id in a size-200 rich-text tag, a line break, then the name,
            // which is why the other checks match on the label's end.
            Assert.Contains("<size=200>2</size>\nGate", Labels());

            crew.SendPublic("MarkerSelect", Int("id", 2));
            // FindObjectsOfType(true) also finds inactive labels, so the item is found even if it
            // is not shown.
            ARMarker3DItem gate = Object.FindObjectsOfType<ARMarker3DItem>(true).First(i => i.descriptionText[0].text.EndsWith("Gate"));
            Assert.True(RunUntil(() => gate.selectObject.activeSelf, 5f), "the crew's selection is not shown");

            crew.SendPublic("RemoveMarkerRequest", Int("id", 2));
            Assert.Equal(2, crew.WaitFor("RemoveMarker").Data.GetInt("id"));
            Assert.True(RunUntil(() => !Show("ARMakerListMenu").Contains("Gate"), 5f));
            Assert.DoesNotContain(Labels(), l => l.EndsWith("Gate"));

            // A newcomer in the same room must receive one AllMarkers message holding only Tower,
            // proving the removed Gate is no longer in the session's list.
            DroneClient newcomer = Drone(RoomOf("1001"), "crew2");
            ISFSObject all = newcomer.WaitFor("AllMarkers").Data;
            Assert.Equal(1, all.GetSFSArray("markers").Size());
            Assert.Equal("Tower", all.GetSFSArray("markers").GetSFSObject(0).GetUtfString("name"));
            AssertNoErrors();
        }

        [Fact]
        public void ACrewMembersMarkersGoAsRequestsToTheMainPilot()
        {
            // In room 1002 this client is crew, not main pilot, so its own adds and deletes must
            // go out as requests.
            DroneClient pilot = JoinCockpit("1002");
            Assert.False(DroneSettings.isMainPilot);
            ISFSObject all = new SFSObject();
            ISFSArray markers = new SFSArray();
            markers.AddSFSObject(Marker(1, "Tower", 7.442, 46.957));
            all.PutSFSArray("markers", markers);
            // The simulated main pilot sends the session's markers, which the list must show
            // before the test goes on.
            pilot.SendPublic("AllMarkers", all);
            Assert.True(RunUntil(() => Show("ARMakerListMenu").Contains("Tower"), 5f), "the markers of the session are not shown");

            Click(Find<ARObjectAddDeleteUI>().transform.Find("Add"));
            ExecuteEvents.Execute(Find<ARMarkerMap>().gameObject, new PointerEventData(EventSystem.current) { position = new Vector2(10f, 10f) }, ExecuteEvents.pointerClickHandler);
            Assert.Equal(DroneSettings.pilotName, pilot.WaitFor("AddMarkerRequest").Data.GetUtfString("name"));
            // No AddMarker may be sent by the crew: the marker exists only once the main pilot's
            // AddMarker with id 2 arrives.
            Assert.Null(pilot.Get("AddMarker"));
            pilot.SendPublic("AddMarker", Marker(2, DroneSettings.pilotName, 7.4401, 46.9551));
            Assert.True(RunUntil(() => ARMarkerManager.Instance.MakerDictionary.ContainsKey(2), 5f));

            // Child 0 is Tower, so child 1 is the marker just added.
            Click(Field(Find<ARMarkerMap>(), "objectsParent").GetChild(1));
            Click(Find<ARObjectAddDeleteUI>().transform.Find("Delete"));
            Assert.Equal(2, pilot.WaitFor("RemoveMarkerRequest").Data.GetInt("id"));
            // The delete request alone leaves the marker in place; only the main pilot's
            // RemoveMarker takes it out.
            Assert.True(ARMarkerManager.Instance.MakerDictionary.ContainsKey(2));
            pilot.SendPublic("RemoveMarker", Int("id", 2));
            Assert.True(RunUntil(() => !ARMarkerManager.Instance.MakerDictionary.ContainsKey(2), 5f));
            AssertNoErrors();
        }

        [Fact]
        public void GroundUnitsFollowTheirPositions()
        {
            DroneClient unit = JoinCockpit("1001");
            FlyAbove(unit);
            unit.Clear();
            // A gps_lla report from a ground unit becomes a marker of type 1 whose sid is the
            // report's uId, 7, and whose name is the report's name.
            unit.SendPublic("gps_lla", Position(46.956, 7.441));
            ISFSObject added = unit.WaitFor("AddMarker").Data;
            Assert.Equal(1, added.GetInt("type"));
            Assert.Equal(7, added.GetInt("sid"));
            Assert.Equal("Rover", added.GetUtfString("name"));
            Assert.True(RunUntil(() => Show("ARMakerListMenu").Contains("Rover"), 5f));
            int id = added.GetInt("id");
            RectTransform item = (RectTransform)Field(Find<ARMarkerMap>(), "objectsParent").GetChild(1);
            Vector2 before = item.anchoredPosition;
            ARMarker3DItem label = Object.FindObjectsOfType<ARMarker3DItem>(true).First(i => i.descriptionText[0].text.EndsWith("Rover"));
            Vector3 labelBefore = label.transform.localPosition;

            // A second report 0.002 degrees north and east must move the same item on the map and
            // its label in the video by more than 100 units.
            unit.SendPublic("gps_lla", Position(46.958, 7.443));
            Assert.True(RunUntil(() => item.anchoredPosition != before, 5f), "the unit did not move on the map");
            Assert.True(RunUntil(() => (label.transform.localPosition - labelBefore).magnitude > 100f, 5f), "the unit did not move in the video");
            Assert.Equal(7.443, ARMarkerManager.Instance.MakerDictionary[id].longitude, 6);
            // Exactly one type-1 marker must remain, so a repeated report updates the unit's
            // marker and never adds a second one.
            Assert.Single(ARMarkerManager.Instance.MakerDictionary.Values, m => m.type == 1);
            AssertNoErrors();
        }

        [Fact]
        public void FlyingToAMarkerStartsCancelsAndEndsAtTheDestination()
        {
            DroneClient drone = JoinCockpit("1001");
            ARMakerListMenu list = Find<ARMakerListMenu>();
            Assert.True(RunUntil(() => Show("ARMakerListMenu").Contains("Tower"), 5f));
            // Clicking the first list entry selects marker 1, which the fly button then uses as
            // its destination.
            Click(Field(list, "placeListParent").GetChild(0));
            Assert.Equal(1, drone.WaitFor("MarkerSelect").Data.GetInt("id"));

            Transform fly = list.transform.Find("AutoFly/FlyButton");
            Click(fly);
            // The destination message has type 0 and the marker's longitude and latitude, with no
            // uId as a ground unit's would have.
            ISFSObject destination = drone.WaitFor("dest_points").Data;
            Assert.Equal(0, destination.GetInt("type"));
            Assert.Equal(ARMarkerManager.Instance.MakerDictionary[1].longitude, destination.GetDouble("lng"));
            Assert.Equal(ARMarkerManager.Instance.MakerDictionary[1].latitude, destination.GetDouble("lat"));
            Assert.False(destination.ContainsKey("uId"));
            ToggleButton toggle = fly.GetComponent<ToggleButton>();
            Assert.True(toggle.isOn);
            // The drone's dest_reached turns the fly toggle off on its own.
            drone.SendPublic("dest_reached");
            Assert.True(RunUntil(() => !toggle.isOn, 5f));

            drone.Clear();
            // The first click sends a new destination; the second click, while the toggle is on,
            // cancels it with dest_cancel and turns the toggle off at once, with no wait.
            Click(fly);
            Assert.NotNull(drone.WaitFor("dest_points"));
            Click(fly);
            Assert.NotNull(drone.WaitFor("dest_cancel"));
            Assert.False(toggle.isOn);
            AssertNoErrors();
        }

        [Fact]
        public void MissionObjectsArePlacedWithTheStateOfTheSession()
        {
            StartAtMenu();
            // The map list is served with its mission file swapped for the one holding AR objects,
            // so room 1006 loads those objects.
            Server.SetReply("getmaps", ServerData("getmaps.json").Replace("mission1.json", "mission_arobjects.json"));
            DroneClient drone = Drone(RoomOf("1006"));
            // The persistent isCockpit room variable must be set before the passcode is entered;
            // the game then asks for the game state through the $Unity.gamestate extension
            // request.
            drone.SetRoomVariables(new Sfs2X.Entities.Variables.SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode("1006");
            Assert.NotNull(drone.WaitFor("$Unity.gamestate", 10f, DroneClient.Extension));
            ISFSObject state = new SFSObject();
            state.PutInt("rc", 1);
            // All four shield values are set to 100 for this state.
            foreach (string shield in new[] { "fs", "bs", "ls", "rs" }) state.PutFloat(shield, 100f);
            state.PutBool("cmds", true);
            state.PutBool("tf", true);
            // Object 2 is listed under obsd and must come out inactive; the ARS entry sets object
            // 3's health to 40, while object 5, without an entry, keeps 100.
            state.PutIntArray("obsd", new[] { 2 });
            ISFSArray healths = new SFSArray();
            ISFSObject portal = new SFSObject();
            portal.PutInt("aOID", 3);
            portal.PutInt("aOSt", 40);
            healths.AddSFSObject(portal);
            state.PutSFSArray("ARS", healths);
            state.PutSFSArray("drones", new SFSArray());
            drone.SendExtension("gameState", state);
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            FlyAbove(drone, 104);

            ClientARObjectManager objects = ClientARObjectManager.instance;
            Assert.Equal(6, objects.arParent.childCount);
            Assert.Equal(1, objects.totalRingCount);
            Assert.Equal(1, objects.totalDiskCount);
            Assert.Equal(2, objects.totalDefenceCount);
            Assert.False(objects.ringCollection[0].gameObject.activeSelf);
            Assert.False(objects.GetARObject(2).gameObject.activeSelf);
            Assert.Equal(40, objects.GetARObject(3).health);
            Assert.Equal(100, objects.GetARObject(5).health);
            Assert.Equal(50f, objects.GetARObject(4).detection_distance);
            Assert.Equal(2f, objects.GetARObject(4).fire_rate);
            Assert.NotNull(objects.GetARObject(6).GetComponent<ARObjectSilo>());
            Vector3 portalAt = objects.GetARObject(3).transform.localPosition;
            // The portal's z is its latitude offset from the map centre times 364173, rounded to
            // whole units; an offset of 0.001 degrees, for example, gives about 364.2.
            Assert.Equal((46.9565 - DroneSettings.mapData.centerLatitude) * 364173, portalAt.z, 0);
            Assert.Equal(10f, portalAt.y);
            Assert.True(RunUntil(() => objects.missileSalvo == 2, 5f), "weapon settings not loaded");
            Assert.Equal(40, objects.GetWeaponSettings(WeaponType.Missile).initial_speed);

            ISFSObject hit = new SFSObject();
            hit.PutInt("health", 30);
            hit.PutInt("objectID", 3);
            // A live ARHealth message must update the same object's health, here from 40 to 30.
            drone.SendPublic("ARHealth", hit);
            Assert.True(RunUntil(() => objects.GetARObject(3).health == 30, 5f));
            AssertNoErrors();
        }

        [Fact]
        public void TourObjectsArePlacedWithTheirDescriptions()
        {
            DroneClient drone = JoinCockpit("1014");
            // Room 1014 runs game mode 3, and its one AR object is already placed before the drone
            // reports a position.
            Assert.Equal("3", GameStateManager.gameMode);

            Transform ar = ClientARObjectManager.instance.arParent;
            Assert.Equal(1, ar.childCount);
            // The room id is passed so that the position report goes to this tour's room instead
            // of the default 101.
            FlyAbove(drone, RoomOf("1014"));
            TourismARItem bridge = ar.GetChild(0).GetComponent<TourismARItem>();
            Assert.Equal("Built in 1844.", Field(bridge, "descriptionText").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal(15f, bridge.transform.localPosition.y);
            Assert.Equal(45f, bridge.transform.localEulerAngles.y, 3);
            // The place's image arrives later than the rest of the item, so the test waits for it.
            Assert.True(RunUntil(() => Field(bridge, "placeImage").GetComponent<UnityEngine.UI.RawImage>().texture != null, 5f), "the place's image did not load");
            AssertNoErrors();
        }

        [Fact]
        public void AVideoClickInAddModePlacesAMarkerThere()
        {
            DroneClient drone = JoinCockpit("1001");
            // With add mode on, pressing a right-hand controller places a marker where the video
            // is aimed.
            TakeOffAndAim(drone);
            Click(Find<ARObjectAddDeleteUI>().transform.Find("Add"));
            drone.Clear();
            Press(XRDevices.Connect("right controller", UnityEngine.XR.InputDeviceCharacteristics.Right));

            ISFSObject added = drone.WaitFor("AddMarker").Data;
            Assert.Equal(2, added.GetInt("id"));
            Assert.Equal(DroneSettings.pilotName, added.GetUtfString("name"));
            // The new marker is placed at the AR altitude, and its latitude is the inverse of the
            // z mapping: centerLatitude + pz / 364173, so a pz of 364.173 means 0.001 degrees
            // north of the centre.
            Assert.Equal((float)DroneSettings.arAltitude, added.GetFloat("py"));
            ARMarker marker = ARMarkerManager.Instance.MakerDictionary[2];
            Assert.Equal(marker.latitude, DroneSettings.mapData.centerLatitude + added.GetFloat("pz") / 364173.0, 6);
            Assert.True(RunUntil(() => Field(Find<ARMarkerMap>(), "objectsParent").childCount == 2, 5f));
            // No locAdres message may be sent for a marker added from the video.
            Assert.Null(drone.Get("locAdres"));
            AssertNoErrors();
        }

        // ---------------- helpers ----------------

        private static string ServerData(string file) => System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "ServerData", file));

        /// <summary>The drone reports its position 20 m up, above the height from which AR shows in the video.</summary>
        private static void FlyAbove(DroneClient drone, int room = 101)
        {
            // A position report at longitude 7.44, latitude 46.955 and altitude 20 for the given
            // room; the helper fails the test if AR is not shown within 5 seconds.
            ISFSObject xy = new SFSObject();
            xy.PutDouble("lng", 7.44);
            xy.PutDouble("lat", 46.955);
            xy.PutDouble("alt", 20);
            // The room defaults to 101; the mission and tour tests pass their own.
            xy.PutInt("rId", room);
            drone.SendExtension("xy", xy);
            Assert.True(RunUntil(() => ClientARObjectManager.instance.arParent.gameObject.activeInHierarchy, 5f), "AR not shown");
        }

        /// <summary>What the 3D marker labels in the video say.</summary>
        private static string[] Labels() => Object.FindObjectsOfType<ARMarker3DItem>().Select(i => i.descriptionText[0].text).ToArray();

        /// <summary>
        /// Builds a marker payload with a fixed height of 150 and zero x and z.
        /// </summary>
        private static ISFSObject Marker(int id, string name, double lon, double lat)
        {
            ISFSObject o = new SFSObject();
            o.PutInt("id", id);
            o.PutUtfString("name", name);
            o.PutDouble("lon", lon);
            o.PutDouble("lat", lat);
            o.PutFloat("px", 0f);
            o.PutFloat("py", 150f);
            o.PutFloat("pz", 0f);
            // These markers are type 2 with sid 0, unlike the type-1 ground-unit marker built from
            // a gps_lla report.
            o.PutInt("type", 2);
            o.PutInt("sid", 0);
            return o;
        }

        /// <summary>
        /// Builds a gps_lla payload for a ground unit: altitude 5, uId 7, type 1 and the name
        /// Rover, the values the ground-unit test expects to see on the marker.
        /// </summary>
        private static ISFSObject Position(double lat, double lng)
        {
            ISFSObject o = new SFSObject();
            o.PutDouble("lat", lat);
            o.PutDouble("lng", lng);
            o.PutDouble("alt", 5);
            o.PutInt("uId", 7);
            o.PutInt("type", 1);
            o.PutUtfString("name", "Rover");
            return o;
        }

    }
}
