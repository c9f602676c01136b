/*
 * Drives the control room through a second client standing in for the admin side: JoinSector
 * enters with passcode 2001 and waits for the scene and its loading cover, then Connect, Status
 * and Position send the room messages that create list rows, status icons and map markers. Rows
 * are then clicked through their buttons and the detail window, map and AR view are checked.
 * Private UI references are read by reflection through Field. Each test ends by asserting that no
 * errors were logged.
 */
using System.Linq;
using Mapbox.Unity.Map;
using Mapbox.Utils;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ControlRoomTests : SessionTest
    {
        /// <summary>From the menu with the sector passcode into the control room, its loading finished; returns the
        /// admin side, a second client in the sector's room.</summary>
        private DroneClient JoinSector()
        {
            StartAtMenu();
            // The admin client is created before the passcode is entered, so it is already in the
            // sector room when the program joins it.
            DroneClient admin = Drone(RoomOf("2001"), "admin");
            EnterPasscode("2001");
            // Failure messages carry the menu's connecting status or the scene actually reached,
            // so a stalled join shows where it stopped.
            Assert.True(RunUntil(() => Joined, 10f), "no room joined; status: " + Find<MainMenu>()?.connectingStatus.text);
            Assert.True(RunUntilScene("ControlRoom"), "control room not reached; now " + ActiveScene);
            // Waiting for the loading cover to drop keeps tests from clicking rows or reading the
            // map while the scene is still loading.
            Assert.True(RunUntil(() => !GameStateManager.instace.IsLoading(), 5f), "the loading cover stayed up");
            return admin;
        }

        /// <summary>The admin side announces a drone room (droneconnect) and the program lists it.</summary>
        private static ControlListItem Connect(DroneClient admin, int roomId, string name, int t)
        {
            // In the droneconnect payload, t is the room's kind: 0 gives a drone row and 1 a
            // gimbal row in the tests below. The stream URL ends in the room id, which the video
            // check expects, and lcode 7001 is what the detail window shows as the left code.
            SFSObject data = new SFSObject();
            data.PutInt("roomId", roomId);
            data.PutInt("s", 1);
            data.PutUtfString("roomName", name);
            data.PutUtfString("streamurl", "rtmp://127.0.0.1/live/" + roomId);
            data.PutInt("lcode", 7001);
            data.PutInt("ocode", 7002);
            data.PutInt("uId", 9);
            data.PutInt("t", t);
            admin.SendPublic("droneconnect", data);
            // row is assigned inside the polled lambda, so the item found by the wait is returned
            // without a second search.
            ControlListItem row = null;
            Assert.True(RunUntil(() => (row = Row(name)) != null, 5f), name + " not listed");
            return row;
        }

        /// <summary>
        /// Returns the first listed item whose name text matches, or null while none is shown, so
        /// it serves both as a poll condition and as a lookup for the camera row.
        /// </summary>
        private static ControlListItem Row(string name) =>
            Object.FindObjectsOfType<ControlListItem>().FirstOrDefault(r => r.itemName.text == name);

        /// <summary>
        /// Payload shared by the multi_dronestatus, multi_missionstatus and multi_autopilot
        /// messages: a room id and a status value s.
        /// </summary>
        private static SFSObject Status(int roomId, int s)
        {
            SFSObject data = new SFSObject();
            data.PutInt("roomId", roomId);
            data.PutInt("s", s);
            return data;
        }

        /// <summary>The drone's position report ("xy", relayed by the server as an extension response).</summary>
        private static void Position(DroneClient admin, int roomId, double lat, double lng, double alt)
        {
            // rId ties the report to the row that Connect created with the same room id.
            SFSObject xy = new SFSObject();
            xy.PutDouble("lat", lat);
            xy.PutDouble("lng", lng);
            xy.PutDouble("alt", alt);
            xy.PutInt("rId", roomId);
            admin.SendExtension("xy", xy);
        }

        /// <summary>
        /// Reads an instance field, public or not, by reflection so tests can reach private UI
        /// references; a wrong name makes GetField return null and the call then throws.
        /// </summary>
        private static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);

        [Fact]
        public void SectorPasscodeOpensTheControlRoomWithItsMapAndCameras()
        {
            JoinSector();

            // Passcode 2001's sector is expected to give room 102, the map centre, zoom and street
            // imagery, the sector name, and one camera named North Gate.
            Assert.Equal(102, SmartfoxManager.instance.myRoom.Id);
            AbstractMap map = Find<AbstractMap>();
            Assert.Equal("map centre 46.95500, 7.44000, zoom 14, MapboxStreets", map.Show());
            Assert.Equal("Sector North", Field<TMPro.TMP_Text>(Find<ControlRoomManager>(), "sectorNameText").text);
            ControlListItem camera = Row("North Gate");
            Assert.NotNull(camera);
            Assert.Equal(ItemType.CAMERA, camera.type);
            CameraMarker marker = Find<CameraMarker>();
            Assert.Equal("North Gate", marker.markerName.text);
            // The camera marker must sit at the map's world position for the camera's own
            // coordinates, 46.958, 7.436, not at the map centre.
            Assert.Equal(map.GeoToWorldPosition(new Vector2d(46.958, 7.436), false), marker.transform.localPosition);
            AssertNoErrors();
        }

        [Fact]
        public void DronesAreListedWithTheirStatusAndARowClickShowsItsDetailsAndVideo()
        {
            DroneClient admin = JoinSector();
            ControlListItem row = Connect(admin, 201, "Drone A", 0);
            // Drone status 0, mission status 1 and autopilot 1 should give the in-flight sprite, a
            // yellow second icon and a hidden autopilot icon; the wait targets the effect of the
            // last message before the others are checked.
            admin.SendPublic("multi_dronestatus", Status(201, 0));
            admin.SendPublic("multi_missionstatus", Status(201, 1));
            admin.SendPublic("multi_autopilot", Status(201, 1));
            Assert.True(RunUntil(() => !row.status4.gameObject.activeSelf, 5f), "autopilot icon still shown");
            Assert.Equal("droneInFlight", row.status1.sprite.name);
            Assert.True(row.status2.gameObject.activeSelf);
            Assert.Equal(Color.yellow, row.status2.color);

            // Invoking onClick runs the row's handlers directly, without pointer input.
            row.GetComponent<Button>().onClick.Invoke();
            SectorRoomLeftWindow window = Find<SectorRoomLeftWindow>();
            Assert.Equal("Drone A", Field<TMPro.TMP_Text>(window, "userText").text);
            Assert.Equal("7001", Field<TMPro.TMP_Text>(window, "leftCodeText").text);
            Assert.True(Field<GameObject>(window, "dronePanel").activeSelf);
            Assert.True(RunUntil(() => !Field<GameObject>(window, "noVideoObject").activeSelf, 5f), "no video");
            Assert.Equal("rtmp://127.0.0.1/live/201", Find<MediaPlayerCtrl>().m_strFileName);

            // Selecting the camera row swaps the drone panel for the camera panel and switches the
            // player to the camera's stream; the null-conditional keeps the poll running while no
            // player is found.
            Row("North Gate").GetComponent<Button>().onClick.Invoke();
            Assert.True(Field<GameObject>(window, "cameraPanel").activeSelf);
            Assert.False(Field<GameObject>(window, "dronePanel").activeSelf);
            Assert.Equal("North Gate", Field<TMPro.TMP_Text>(window, "cameraNameText").text);
            Assert.Equal("75", Field<TMPro.TMP_Text>(window, "hFOVText").text);
            Assert.True(RunUntil(() => Find<MediaPlayerCtrl>()?.m_strFileName == "rtmp://127.0.0.1/live/gate", 5f), "camera video not loaded");
            AssertNoErrors();
        }

        [Fact]
        public void AGimbalRoomIsListedAsAGimbalAndItsRowShowsItsDetails()
        {
            DroneClient admin = JoinSector();
            // With t set to 1 the row becomes a gimbal; its details still use the drone panel, but
            // the speed text is hidden and the selected drone id becomes 202.
            ControlListItem row = Connect(admin, 202, "Gimbal B", 1);
            Assert.Equal(ItemType.GIMBAL, row.type);

            row.GetComponent<Button>().onClick.Invoke();
            SectorRoomLeftWindow window = Find<SectorRoomLeftWindow>();
            Assert.Equal("Gimbal B", Field<TMPro.TMP_Text>(window, "userText").text);
            Assert.True(Field<GameObject>(window, "dronePanel").activeSelf);
            Assert.False(Field<TMPro.TMP_Text>(window, "speedText").gameObject.activeInHierarchy);
            Assert.Equal(202, ControlRoomManager.selectedDrone);
            AssertNoErrors();
        }

        [Fact]
        public void DronesAndScanRoutesArePinnedToTheMapAndTheImageryCanSwitch()
        {
            DroneClient admin = JoinSector();
            Connect(admin, 201, "Drone A", 0);
            DroneMarker marker = Find<DroneMarker>();
            // Connecting alone draws no drone marker; one appears only after the first position
            // report.
            Assert.Null(marker);

            Position(admin, 201, 46.956, 7.441, 30.0);
            Assert.True(RunUntil(() => (marker = Find<DroneMarker>()) != null, 5f), "drone marker not shown");
            AbstractMap map = Find<AbstractMap>();
            Engine.Frame();
            Assert.Equal(map.GeoToWorldPosition(new Vector2d(46.956, 7.441), false), marker.transform.localPosition);
            Assert.Equal("Drone A", marker.markerName.text);

            SFSObject scan = new SFSObject();
            scan.PutUtfString("scanMode", "CIRCLE");
            scan.PutInt("mId", 21);
            scan.PutInt("roomId", 201);
            // A CIRCLE scan mission for room 201 is expected to draw a two-point route under the
            // map markers, with its second point at the world x of 46.958, 7.443, compared to
            // three decimals.
            admin.SendPublic("scanmission", scan);
            LineRenderer line = null;
            Assert.True(RunUntil(() => (line = Find<MapMarkersMapbox>().GetComponentInChildren<LineRenderer>()) != null, 5f), "scan route not drawn");
            Assert.Equal(2, line.positionCount);
            Assert.Equal(map.GeoToWorldPosition(new Vector2d(46.958, 7.443), false).x, line.GetPosition(1).x, 3);

            // OnSatilliteImageChange switches the imagery both ways, and map.Show reports the
            // current imagery as its last word.
            Do("call MapMarkersMapbox.OnSatilliteImageChange true");
            Assert.EndsWith("MapboxSatellite", map.Show());
            Do("call MapMarkersMapbox.OnSatilliteImageChange false");
            Assert.EndsWith("MapboxStreets", map.Show());
            AssertNoErrors();
        }

        [Fact]
        public void TheARViewFollowsTheSelectedCameraOrDroneAndShowsItsMission()
        {
            DroneClient admin = JoinSector();
            ARDrone ar = Find<ARDrone>();
            Row("North Gate").GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
            // Expected AR offset for North Gate: x is (7.436 − 7.44) × cos 46.955° × 364173, about
            // −0.004 × 0.6826 × 364173 ≈ −994, and z is 0.003 × 364173 ≈ 1092.5, each within 0.5.
            float cos = Mathf.Cos(46.955f * Mathf.Deg2Rad);
            Assert.Equal((7.436 - 7.44) * cos * 364173, ar.transform.localPosition.x, 0.5);
            Assert.Equal(0.003 * 364173, ar.transform.localPosition.z, 0.5);
            // The rotation is compared by angle against pitch −20 and heading 90 degrees, so small
            // float drift still passes.
            Assert.True(Quaternion.Angle(Quaternion.Euler(-20f, 90f, 0f), ar.transform.localRotation) < 0.01f);

            ControlListItem row = Connect(admin, 201, "Drone A", 0);
            row.GetComponent<Button>().onClick.Invoke();
            // After two reports at altitude 30 the test waits for y to reach 98.4252, then expects
            // x and z to be positive with a horizontal distance between 430 and 455.
            Position(admin, 201, 46.956, 7.441, 30.0);
            Position(admin, 201, 46.957, 7.442, 30.0);
            Assert.True(RunUntil(() => Mathf.Abs(ar.transform.localPosition.y - 98.4252f) < 0.01f, 5f), "AR drone at " + ar.transform.localPosition);
            Vector3 p = ar.transform.localPosition;
            Assert.True(p.x > 0 && p.z > 0, "AR drone at " + p);
            Assert.InRange(new Vector2(p.x, p.z).magnitude, 430f, 455f);

            SFSObject scan = new SFSObject();
            scan.PutUtfString("scanMode", "CIRCLE");
            scan.PutInt("mId", 21);
            scan.PutInt("roomId", 201);
            admin.SendPublic("scanmission", scan);
            ARMarker3DItem sign = null;
            Assert.True(RunUntil(() => (sign = Find<ARMarker3DItem>()) != null, 5f), "mission markers not shown");
            // The first mission sign's text is a size-200 number 1 above a line reading T.
            Assert.Equal("<size=200>1</size>\nT", sign.descriptionText[0].text);
            AssertNoErrors();
        }
    }
}
