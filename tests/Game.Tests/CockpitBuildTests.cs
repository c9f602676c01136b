/*
 * Tests what a client builds on entering a cockpit session and how the session's settings change
 * that build. A test first sets up the session: it edits the passcode reply from the JSON
 * fixtures, or it has the drone's room variables say "cockpit". Then it joins through the
 * SessionTest helpers and checks the video player, stream address, cockpit model, screen panels
 * and settings tabs that result. Other tests cover basic-mode help, which shows on the first
 * cockpit only, and the "cockpitobjects" room variable, which places objects and later updates
 * them. Dispose resets the video quality and the last cockpitobjects payload, so the next test
 * does not inherit them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CockpitBuildTests : SessionTest
    {
        [Fact]
        public void EnteringTheCockpitBuildsModelVideoAndPanels()
        {
            LocalDataStore.Instance.SetVideoQuality(2);
            JoinCockpit("1001");

            Assert.Contains("video rtmp://127.0.0.1/live/101_normal_low (playing", Show());
            GameObject model = GameObject.Find("cockpit0(Clone)");
            Assert.NotNull(model.GetComponent<CockpitData>());

            Transform screen = GameObject.Find("screenFlat(Clone)").transform;
            // These counts and active flags are the panel layout expected for passcode 1001 from
            // the fixtures.
            Assert.Equal(3, screen.Find("leftParent").childCount);
            Assert.Equal(5, screen.Find("rightParent").childCount);
            Assert.NotNull(screen.Find("rightParent").GetComponentInChildren<PhotoButton>());
            Assert.True(screen.Find("settingsButton").gameObject.activeSelf);
            Assert.True(screen.Find("fpvcockpitButton").gameObject.activeSelf);
            Assert.Equal(1, screen.Find("rootGlobal").childCount);
            Assert.Equal(150, DroneSettings.arAltitude);

            Transform settings = Find<CockpitSettingConfig>().transform;
            Assert.True(settings.Find("settingsTab").gameObject.activeSelf);
            Assert.True(settings.Find("missionTab").gameObject.activeSelf);
            Assert.True(settings.Find("enterpriseTab").gameObject.activeSelf);
            Assert.Contains("Valley Run", Show("CockpitTitleText"));

            // The first click hides the cockpit model and the second shows it again, so the button
            // toggles it and does not swap it.
            Do("call CockpitChangeButton.OnClicked");
            Assert.False(model.activeSelf);
            Do("call CockpitChangeButton.OnClicked");
            Assert.True(model.activeSelf);
            AssertNoErrors();
        }

        [Theory]
        [InlineData("stereo", "videoStereo(Clone)", "rtmp://127.0.0.1/live/101_stereo_high")]
        [InlineData("recorded", "videoStereo(Clone)", "rtmp://127.0.0.1/live/101_stereo_high")]
        [InlineData("recorded360", "screen360Prefab(Clone)", "rtmp://127.0.0.1/live/101_360_high")]
        [InlineData("replay", "videoObject(Clone)", "rtmp://127.0.0.1/live/101_normal_high")]
        [InlineData("360", "screen360Prefab(Clone)", "rtmp://127.0.0.1/live/101_360")]
        [InlineData("gunner", "screen360Prefab(Clone)", "rtmp://127.0.0.1/live/101_360")]
        [InlineData("simulator", null, null)]
        public void SessionKindPicksTheVideoPlayer(string kind, string player, string url)
        {
            StartAtMenu();
            JsonNode codes = ServerData("checkpasscode.json");
            JsonNode info = codes["replies"]["1001"]["info"];
            switch (kind)
            {
                case "stereo": info["main_stream"] = "STEREO"; break;
                case "recorded": info["is_recorded_room"] = "1"; info["stereo_stream_video_source"] = "stereo_front"; break;
                case "recorded360": info["is_recorded_room"] = "1"; info["stereo_stream_video_source"] = "360_front"; break;
                case "replay": info["is_replay_room"] = "1"; break;
                case "360": Do("call CockpitSelection.OnCockpitChangeClick"); break;
                case "gunner": info["is_gunner"] = "1"; break;
                case "simulator":
                    // The simulator has no drone to say "cockpit": its layout starts in the cockpit (fpv).
                    info["simulator_mode"] = "1";
                    JsonNode layout = ServerData("uiconf.json");
                    layout["startmode"] = "fpv";
                    Server.SetReply("uiconf", layout.ToJsonString());
                    // The reply now points the client at the "uiconf" reply set just above, so the
                    // client fetches the layout whose startmode is "fpv".
                    info["uiconf"] = "{base}admin/api.php?action=uiconf";
                    break;
            }
            Server.SetReply("checkpasscode", codes.ToJsonString());
            DroneClient drone = Drone(101);
            // A persistent "isCockpit" variable in the drone's room is what sends the client on to
            // the cockpit scene once the passcode is accepted.
            drone.SetRoomVariables(new SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode("1001");
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);

            if (player != null)
            {
                Assert.Equal(player, DroneSettings.videoPlayer.name);
                Assert.Contains("video " + url + " (playing", Show());
            }
            GameObject model = CockpitLoader.currentCockpitData.gameObject;
            switch (kind)
            {
                case "stereo":
                    Transform screen = GameObject.Find("screenFlat(Clone)").transform;
                    Assert.True(screen.Find("screenStereo").gameObject.activeSelf);
                    Assert.False(screen.Find("screenMono").gameObject.activeSelf);
                    break;
                case "360":
                    Assert.Equal("cockpit1(Clone)", model.name);
                    break;
                case "gunner":
                    Assert.Equal("cockpit1(Clone)", model.name);
                    // In gunner sessions the cockpit model and the camera both hang under the 360
                    // player object.
                    Assert.Equal(player, model.transform.parent.name);
                    Assert.Equal(player, CameraController.Instance.transform.parent.name);
                    break;
                case "simulator":
                    Assert.NotNull(Find<SimulationManager>());
                    // The simulator adds a SimulationManager and keeps the cockpit model inactive.
                    Assert.False(model.activeSelf);
                    break;
            }
            AssertNoErrors();
        }

        [Fact]
        public void ABasicSessionShowsItsHelpOnItsFirstCockpitOnly()
        {
            StartAtMenu();
            DroneClient drone = Drone(RoomOf("1017"));
            drone.SetRoomVariables(new SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode("1017");
            // In a basic session a welcome panel comes first, and its next button is what leads
            // into the cockpit.
            Assert.True(RunUntil(() => Find<MainMenu>().basicWelocme.activeSelf, 5f), "no welcome panel");
            Do("call MainMenu.OnBasicNextClicked");
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            Assert.Contains("helpScreen", Show("BasicModeHelp"));

            // The drone is disposed and the program restarted. Joining 1017 again must then skip
            // the help screen, so the fact that it was shown outlives the restart.
            drone.Dispose();
            Restart();
            JoinCockpit("1017");
            Assert.DoesNotContain("helpScreen", Show("BasicModeHelp"));
            AssertNoErrors();
        }

        [Fact]
        public void CockpitObjectsVariablePlacesAndUpdatesItsObjects()
        {
            DroneClient drone = JoinCockpit("1001");
            // The first payload has one root entry ("hand", empty parentId), at scale 0.5 and
            // enabled.
            drone.SetRoomVariable("cockpitobjects", Objects(Entry("hand", "", 0.5, true)));
            Transform root = Find<CockpitObjectsController>().transform;
            Assert.True(RunUntil(() => root.Find("robotLeftHand(Clone)") != null, 2f), "object not placed");

            Transform hand = root.Find("robotLeftHand(Clone)");
            Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), hand.localPosition);
            Assert.Equal(Vector3.one * 0.5f, hand.localScale);
            // The entry's color "#FF0000FF" arrives as Color.red on the first material.
            Assert.Equal(Color.red, hand.GetComponent<ColorSetter>().materials[0].color);

            // The second payload changes "hand" to scale 2 and disabled. It also adds "wrist" with
            // parentId "hand", so the wrist's model must appear under the hand and not under the
            // root.
            drone.SetRoomVariable("cockpitobjects", Objects(Entry("hand", "", 2, false), Entry("wrist", "hand", 1, true)));
            Assert.True(RunUntil(() => hand.Find("robotLeftHand(Clone)") != null, 2f), "child object not placed");
            Assert.False(hand.gameObject.activeSelf);
            Assert.Equal(Vector3.one * 2f, hand.localScale);
            // Only one root-level hand exists after the update, so the update reused the placed
            // object and did not add a second one.
            Assert.Single(root.Cast<Transform>(), t => t.name == "robotLeftHand(Clone)");
            AssertNoErrors();
        }

        public override void Dispose()
        {
            // Both values live on singletons that persist from test to test, so they are reset
            // before the base cleanup.
            LocalDataStore.Instance.videoQuality = 0;
            ((Network.CockpitObjects)Network.NetworkVariables.Instance.GetVariableInstance<Network.CockpitObjects>()).sfso = null;
            base.Dispose();
        }

        /// <summary>
        /// Wraps the entries in an "objects" array, the shape the "cockpitobjects" variable
        /// carries.
        /// </summary>
        private static ISFSObject Objects(params ISFSObject[] entries)
        {
            SFSArray list = new SFSArray();
            foreach (ISFSObject e in entries) list.AddSFSObject(e);
            SFSObject sfso = new SFSObject();
            sfso.PutSFSArray("objects", list);
            return sfso;
        }

        // One "cockpitobjects" entry for the left-hand model, as the admin side sends it.
        private static ISFSObject Entry(string id, string parentId, double scale, bool enabled)
        {
            SFSObject e = new SFSObject();
            e.PutUtfString("id", id);
            e.PutUtfString("object", "leftHand");
            e.PutUtfString("parentId", parentId);
            e.PutUtfString("color", "#FF0000FF");
            SFSArray position = new SFSArray();
            position.AddDouble(0.1);
            position.AddDouble(0.2);
            position.AddDouble(0.3);
            e.PutSFSArray("position", position);
            SFSArray rotation = new SFSArray();
            rotation.AddDouble(0);
            rotation.AddDouble(90);
            rotation.AddDouble(0);
            e.PutSFSArray("rotation", rotation);
            e.PutDouble("scale", scale);
            e.PutBool("enabled", enabled);
            return e;
        }

        /// <summary>
        /// Reads a fixture from the ServerData folder beside the test binaries and returns it as a
        /// mutable JsonNode, which tests edit and then pass to Server.SetReply.
        /// </summary>
        private static JsonNode ServerData(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", file)));
    }
}
