using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test ends with AssertNoErrors, so any error the engine logged during the run fails it,
    /// even when the checked values are right.
    /// </summary>
    public class PanelsTests : SessionTest
    {
        [Fact]
        public void JsonMenuVariableBuildsTheMenuAndClicksWriteItBack()
        {
            DroneClient drone = JoinCockpit("1001");
            // The starting menu has an empty light state and no layers; its three items are built
            // but stay hidden until the activate action is pressed.
            drone.SetRoomVariable("jsonMenu", Menu("", new string[0]));
            JsonUI.Menu menu = Find<JsonUI.Menu>();
            Assert.True(RunUntil(() => menu.menuItems.Count == 3, 2f), "menu not built");
            Assert.DoesNotContain("Landing light", Show("Menu"));

            // Pressing the activate action opens the menu; the same press at the end closes it
            // again.
            Gamepads.Press(menu.activateButton.action);
            string shown = Show("Menu");
            Assert.Contains("Landing light", shown);
            Assert.Contains("Night", shown);
            Assert.Contains("Labels", shown);

            drone.Clear();
            // Each click writes the whole menu back as jsonMenu: the button sets item 0's state to
            // Clicked, and the Night option makes item 1's state Day and Night.
            Click(menu.menuItems["light"].gameObject);
            Assert.Equal("Clicked", Item(drone.WaitFor("jsonMenu", 5f, DroneClient.RoomVar), 0).GetUtfString("state"));
            drone.Clear();
            Click(Option(menu, "mode", "Night"));
            Assert.Equal(new[] { "Day", "Night" }, States(Item(drone.WaitFor("jsonMenu", 5f, DroneClient.RoomVar), 1)));

            // Another crew member's menu changes the state: this menu shows it.
            drone.SetRoomVariable("jsonMenu", Menu("", new[] { "Grid" }));
            // After the crew's change, Grid is on, the light button is no longer clicked and Night
            // is off again, so an incoming menu replaces local clicks instead of merging with
            // them.
            Assert.True(RunUntil(() => Option(menu, "layers", "Grid").GetComponent<Toggle>().isOn, 2f), "the crew's change is not shown");
            Assert.False(((JsonUI.ButtonItem)menu.menuItems["light"]).isClicked);
            Assert.False(Option(menu, "mode", "Night").GetComponent<Toggle>().isOn);

            // The admin side drops the button, then every item, under the same title: a click on the
            // button still shown changes no other item and is still sent.
            SFSObject dropped = new SFSObject();
            dropped.PutUtfString("title", "Flight");
            SFSArray rest = new SFSArray();
            rest.AddSFSObject(MenuItem("mode", "select", "Mode", new[] { "Day", "Night" }, "Day"));
            dropped.PutSFSArray("items", rest);
            // The first pass keeps only the mode item and the second sends an empty item list;
            // each time the test waits until the shared menuSFSO has that many items, then clicks
            // the light button that is still shown.
            foreach (int count in new[] { 1, 0 })
            {
                drone.SetRoomVariable("jsonMenu", dropped);
                Assert.True(RunUntil(() => JsonUI.Menu.menuSFSO.GetSFSArray("items").Count == count, 2f));
                drone.Clear();
                Click(menu.menuItems["light"].gameObject);
                Received sent = drone.WaitFor("jsonMenu", 5f, DroneClient.RoomVar);
                Assert.NotNull(sent);
                // With one item left, the menu sent back keeps mode's state as Day, so the click
                // did not touch the other item.
                if (count == 1) Assert.Equal(new[] { "Day" }, States(Item(sent, 0)));
                // This empties the items for the second pass; the same SFSObject is then set again
                // as the room variable.
                dropped.PutSFSArray("items", new SFSArray());
            }

            Gamepads.Press(menu.activateButton.action);
            Assert.DoesNotContain("Landing light", Show("Menu"));
            AssertNoErrors();
        }

        [Fact]
        public void TextBoxesVariablePlacesUpdatesAndHidesUpToSixPanels()
        {
            DroneClient drone = JoinCockpit("1001");
            Transform root = Find<TextBoxesControl>().transform;
            // Seven entries are sent and only six panels may be placed; every entry after the
            // first has lookAt set, and all of them have scale 2 and a text from Gate 1 to Gate 7.
            drone.SetRoomVariable("textboxes", List("texts", Enumerable.Range(1, 7).Select(i => Entry("id", "t" + i, true, i > 1, 2, "Gate " + i)).ToArray()));
            Assert.True(RunUntil(() => root.childCount == 6, 2f), "panels not placed");
            // Two more frames check that the count stays at six and is not raised later.
            Engine.RunFrames(2);
            Assert.Equal(6, root.childCount);

            Transform first = root.GetChild(0);
            Assert.Contains("Gate 1", Show("TextBoxesControl"));
            Assert.Equal(Vector3.one * 2f, first.localScale);
            // Position [30, 0.2, 3] goes through Util.GetSphericalToCartesian with 1.5 added to
            // the 0.2, and rotation [0, 90, 0] becomes a yaw of 90 degrees, within 0.1 degrees.
            Assert.Equal(Util.GetSphericalToCartesian(30f, 1.5f + 0.2f, 3f), first.localPosition);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), first.localRotation) < 0.1f);
            // The second panel has lookAt set, so its forward axis points back at the root instead
            // of following the given rotation.
            Assert.True(Vector3.Angle(root.position - root.GetChild(1).position, root.GetChild(1).forward) < 0.1f);

            // This update disables t1 and gives t2 a new text; the disabled panel is hidden, not
            // removed, and its text drops out of Show's output.
            drone.SetRoomVariable("textboxes", List("texts", Entry("id", "t1", false, false, 1, "Gate 1"), Entry("id", "t2", true, true, 1, "Finish")));
            Assert.True(RunUntil(() => !first.gameObject.activeSelf, 2f), "panel not hidden");
            Assert.Contains("Finish", Show("TextBoxesControl"));
            Assert.DoesNotContain("Gate 1", Show("TextBoxesControl"));
            AssertNoErrors();
        }

        [Fact]
        public void VideoStreamsVariablePlaysTheListedStreamsAndTheSendUsesTheGivenPosition()
        {
            DroneClient drone = JoinCockpit("1001");
            // When the cockpit loads, the stream list is fetched with getRTMPURLS for room 101.
            Assert.True(RunUntil(() => VideoStreamsList.streams != null, 5f), "stream list not loaded");
            Assert.Contains(Server.WebRequests, r => r.Contains("action=getRTMPURLS&sfsRoomId=101"));
            VideoBoxesController boxes = Find<VideoBoxesController>();
            drone.SetRoomVariable("videostreams", List("streams", Entry("key", "stream1", true, false, 1), Entry("key", "stream2", true, true, 1)));
            Assert.True(RunUntil(() => Show("VideoBoxesController").Contains("live/stream2 (playing"), 3f), Show("VideoBoxesController"));
            Assert.Contains("video rtmp://127.0.0.1/live/stream1 (playing", Show("VideoBoxesController"));
            Assert.Equal(Util.GetSphericalToCartesian(30f, 1.5f + 0.2f, 3f), boxes.transform.GetChild(0).localPosition);

            // A list that disables stream1 hides the first box and stops listing its video.
            drone.SetRoomVariable("videostreams", List("streams", Entry("key", "stream1", false, false, 1)));
            Assert.True(RunUntil(() => !boxes.transform.GetChild(0).gameObject.activeSelf, 2f), "panel not hidden");
            Assert.DoesNotContain("live/stream1", Show("VideoBoxesController"));

            // With position [12, 0.5, 4], the T key sends six streams: the first at y -2.5 and the
            // sixth at y 0, with x and z kept at 12 and 4; stream6 then plays.
            boxes.position = new double[] { 12, 0.5, 4 };
            drone.Clear();
            Do("key T");
            ISFSArray sent = drone.WaitFor("videostreams", 5f, DroneClient.RoomVar).Variable.GetSFSObjectValue().GetSFSArray("streams");
            Assert.Equal(6, sent.Size());
            Assert.Equal(new[] { 12, -2.5, 4 }, Doubles(sent.GetSFSObject(0).GetSFSArray("position")));
            Assert.Equal(new double[] { 12, 0, 4 }, Doubles(sent.GetSFSObject(5).GetSFSArray("position")));
            Assert.True(RunUntil(() => Show("VideoBoxesController").Contains("live/stream6 (playing"), 3f), Show("VideoBoxesController"));
            AssertNoErrors();
        }

        [Fact]
        public void TheQualityPickedInTheBriefingIsStoredAndUsedForTheCockpitStream()
        {
            DroneClient drone = JoinMission("1001");
            // Setting the dropdown's value runs its change handler, which stores 2 under
            // VideoQuality; after READY the cockpit's stream URL ends in 101_normal_low for that
            // quality.
            Find<StreamSettings>().GetComponent<TMP_Dropdown>().value = 2;
            Assert.Equal(2, PlayerPrefs.GetInt("VideoQuality"));
            drone.SendExtension("READY");
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            Assert.Contains("video rtmp://127.0.0.1/live/101_normal_low (playing", Show());
            AssertNoErrors();
        }

        [Fact]
        public void ThePilotShowsAndSharesTheRoomsWeather()
        {
            DroneClient drone = JoinCockpit("1001");
            // On joining, the pilot requests getWeather for room 101 and shares the report
            // publicly as WeatherReport; spaces are removed before the search, so the report's
            // formatting does not matter.
            Received shared = drone.WaitFor("WeatherReport", 5f, DroneClient.Public);
            Assert.Contains("\"clouds_ceilingM\":1200", shared.Data.GetUtfString("report").Replace(" ", ""));
            Assert.Contains(Server.WebRequests, r => r.Contains("action=getWeather&sfsRoomId=101"));
            // The report is first shown in imperial units: 20 °C appears as 68.0°F (20 × 1.8 +
            // 32).
            Assert.True(RunUntil(() => Show("WeatherReport").Contains("68.0°F"), 2f), Show("WeatherReport"));
            string shown = Show("WeatherReport");
            foreach (string part in new[] { "11.2mph", "6.2mi", "3900ft", "40%", "270", "55%", "10%" }) Assert.Contains(part, shown);

            // OnUnitsChange switches the display; one frame later the same report appears in
            // metric units.
            Do("call CompassVideoCalibration.OnUnitsChange");
            Engine.Frame();
            shown = Show("WeatherReport");
            foreach (string part in new[] { "20 °C", "18.0kph", "10.0km", "1200m" }) Assert.Contains(part, shown);
            AssertNoErrors();
        }

        [Fact]
        public void AReplayRoomShowsTheReportItReceives()
        {
            DroneClient drone = JoinCockpit("1005");
            SFSObject data = new SFSObject();
            // The temperature in the report is set to 7, which shows as 44.6°F (7 × 1.8 + 32);
            // seeing that value, with no getWeather request made, proves that room 1005 shows the
            // report it receives.
            data.PutUtfString("report", File.ReadAllText(ServerData("getWeather.json")).Replace("\"temperature\": 20", "\"temperature\": 7"));
            drone.SendPublic("WeatherReport", data);
            Assert.True(RunUntil(() => Show("WeatherReport").Contains("44.6°F"), 2f), Show("WeatherReport"));
            Assert.DoesNotContain(Server.WebRequests, r => r.Contains("getWeather"));
            AssertNoErrors();
        }

        [Fact]
        public void TheMenuListsThePublicFlightSchedule()
        {
            // The main menu loads the public schedule; exactly two items are expected, and only
            // one of them, the Race item, has an icon sprite.
            OpenMainMenu();
            ScheduleLoader schedule = Find<ScheduleLoader>();
            Assert.True(RunUntil(() => Show("ScheduleLoader").Contains("Race"), 5f), Show("ScheduleLoader"));
            string shown = Show("ScheduleLoader");
            foreach (string part in new[] { "Tour", "2024-05-03", "10:00", "14:00" }) Assert.Contains(part, shown);
            ScheduleItem[] items = UnityEngine.Object.FindObjectsOfType<ScheduleItem>();
            Assert.Equal(2, items.Length);
            Assert.Single(items, i => i.iconImage.sprite != null && i.modeText.text == "Race");

            // Closing hides the schedule; when it is shown again, the old items must be destroyed
            // (Unity objects then compare equal to null) and exactly two new ones built, so
            // reopening does not stack rows.
            Do("call ScheduleLoader.OnCloseClicked");
            Assert.False(schedule.gameObject.activeSelf);
            schedule.gameObject.SetActive(true);
            Assert.True(RunUntil(() => items.All(i => i == null) && UnityEngine.Object.FindObjectsOfType<ScheduleItem>().Length == 2, 5f), "the list was not reloaded once");
            AssertNoErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheSessionLogoShowsWherePlacedOrHides(bool hasLogo)
        {
            // The private server starts first so the reply for passcode 1001 can gain logo_url1
            // and logo_txt1 before JoinMission reads it; without them, all three logo components
            // must be absent.
            UsePrivateServer();
            if (hasLogo)
            {
                JsonNode codes = JsonNode.Parse(File.ReadAllText(ServerData("checkpasscode.json")));
                codes["replies"]["1001"]["info"]["logo_url1"] = "{base}data/logo.png";
                codes["replies"]["1001"]["info"]["logo_txt1"] = "Lake Tours";
                Server.SetReply("checkpasscode", codes.ToJsonString());
            }
            JoinMission("1001");

            Assert.Equal(hasLogo, Find<LogoImage>() != null);
            Assert.Equal(hasLogo, Find<LogoMesh>() != null);
            Assert.Equal(hasLogo, Find<LogoText>() != null);
            if (hasLogo)
            {
                // The image and the mesh must both use the texture GameStateManager holds,
                // compared by reference with Assert.Same.
                Texture logo = GameStateManager.instace.logoTexture;
                Assert.NotNull(logo);
                Assert.Same(logo, Find<LogoImage>().GetComponent<RawImage>().texture);
                Assert.Same(logo, Find<LogoMesh>().GetComponent<MeshRenderer>().material.mainTexture);
                Assert.Contains("Lake Tours", Show("LogoText"));
            }
            AssertNoErrors();
        }

        public override void Dispose()
        {
            // These values are set back before base.Dispose; the two casts fetch the shared
            // network variable instances, and their sfso is set to null so their last received
            // value does not carry into the next test.
            LocalDataStore.Instance.videoQuality = 0;
            ((Network.TextBoxes)Network.NetworkVariables.Instance.GetVariableInstance<Network.TextBoxes>()).sfso = null;
            ((Network.VideoStreamBoxes)Network.NetworkVariables.Instance.GetVariableInstance<Network.VideoStreamBoxes>()).sfso = null;
            base.Dispose();
        }

        private static string ServerData(string file) => Path.Combine(AppContext.BaseDirectory, "ServerData", file);

        // A press and release on a widget, as the pointer gives it.
        private static void Click(GameObject target)
        {
            // Fresh event data is used for each event; pointer up is sent before click, which is
            // the order a pointer gives them.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// This finds the toggle whose own TMP_Text reads the option; First throws if no option
        /// matches, which fails the test.
        /// </summary>
        private static GameObject Option(JsonUI.Menu menu, string item, string option) =>
            menu.menuItems[item].GetComponentsInChildren<Toggle>().First(t => t.GetComponent<TMP_Text>()?.text == option).gameObject;

        private static ISFSObject Item(Received menu, int i) => menu.Variable.GetSFSObjectValue().GetSFSArray("items").GetSFSObject(i);

        /// <summary>
        /// This reads the state array's strings in order, for comparison with an expected array.
        /// </summary>
        private static string[] States(ISFSObject item) => Enumerable.Range(0, item.GetSFSArray("state").Size()).Select(i => item.GetSFSArray("state").GetUtfString(i)).ToArray();

        /// <summary>
        /// The method group a.GetDouble serves as the selector, reading the double at each index.
        /// </summary>
        private static double[] Doubles(ISFSArray a) => Enumerable.Range(0, a.Size()).Select(a.GetDouble).ToArray();

        // The admin side's menu: a button, a single and a multiple selection.
        private static ISFSObject Menu(string lightState, string[] layers)
        {
            SFSObject menu = new SFSObject();
            menu.PutUtfString("title", "Flight");
            SFSArray items = new SFSArray();
            // A button keeps one plain string as its state; selections carry an options array and
            // a state array.
            items.AddSFSObject(MenuItem("light", "button", "Landing light", null, lightState));
            items.AddSFSObject(MenuItem("mode", "select", "Mode", new[] { "Day", "Night" }, "Day"));
            ISFSObject multi = MenuItem("layers", "select", "Layers", new[] { "Map", "Grid", "Labels" }, layers);
            // Only layers allows several choices at once; mode stays a single selection.
            multi.PutBool("multiple", true);
            items.AddSFSObject(multi);
            menu.PutSFSArray("items", items);
            return menu;
        }

        /// <summary>
        /// state is params, so a button passes one string and a selection its chosen options;
        /// options null marks a button, and only state[0] is stored for it.
        /// </summary>
        private static ISFSObject MenuItem(string id, string type, string text, string[] options, params string[] state)
        {
            SFSObject item = new SFSObject();
            item.PutUtfString("id", id);
            item.PutUtfString("type", type);
            item.PutUtfString("text", text);
            if (options == null)
            {
                item.PutUtfString("state", state[0]);
                return item;
            }
            item.PutSFSArray("options", Strings(options));
            item.PutSFSArray("state", Strings(state));
            return item;
        }

        private static SFSArray Strings(string[] values)
        {
            SFSArray a = new SFSArray();
            foreach (string v in values) a.AddUtfString(v);
            return a;
        }

        /// <summary>
        /// This wraps the entries in an array under the given key, the shape the textboxes and
        /// videostreams variables take.
        /// </summary>
        private static ISFSObject List(string name, params ISFSObject[] entries)
        {
            SFSArray list = new SFSArray();
            foreach (ISFSObject e in entries) list.AddSFSObject(e);
            SFSObject sfso = new SFSObject();
            sfso.PutSFSArray(name, list);
            return sfso;
        }

        // One placed panel as the admin side sends it: [yaw, pitch offset, distance], rotation, scale.
        private static ISFSObject Entry(string idKey, string id, bool enabled, bool lookAt, double scale, string text = null)
        {
            SFSObject e = new SFSObject();
            e.PutUtfString(idKey, id);
            if (text != null) e.PutUtfString("text", text);
            e.PutBool("enabled", enabled);
            e.PutBool("lookAt", lookAt);
            // Every panel gets the same position [30, 0.2, 3] and rotation [0, 90, 0]; only the
            // id, text, enabled, lookAt and scale vary between entries.
            e.PutSFSArray("position", Numbers(30, 0.2, 3));
            e.PutSFSArray("rotation", Numbers(0, 90, 0));
            e.PutDouble("scale", scale);
            return e;
        }

        private static SFSArray Numbers(params double[] values)
        {
            SFSArray a = new SFSArray();
            foreach (double v in values) a.AddDouble(v);
            return a;
        }
    }
}
