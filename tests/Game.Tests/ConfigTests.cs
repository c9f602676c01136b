/*
 * Checks that a session takes its settings from the uiconf the server hands out for a passcode,
 * and that the layout generator writes what the server serves. ServeLayout must run before
 * EnterPasscode: it reads a uiconf and the passcode replies from the ServerData folder beside the
 * test binaries, edits them and installs both as server replies. Dispose puts the video quality
 * back to 0 after each test.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConfigTests : SessionTest
    {
        [Fact]
        public void SessionUiConfigFillsTheSettings()
        {
            StartAtMenu();
            // Quality 1, set before joining, is what the asserts below tie to video parts of 960
            // by 540.
            LocalDataStore.Instance.SetVideoQuality(1);
            // The edits add the waist tracker, expected as the only spawned tracker, and a
            // forcevectorscale of 0.5 that must reach ConfigLoader unchanged.
            ServeLayout("uiconf_standardgimbal.json", layout =>
            {
                layout["xrtrackers"]["waist"] = true;
                layout["forcevectorscale"] = 0.5;
            });
            EnterPasscode("1001");

            Assert.True(RunUntil(() => ConfigLoader.isConfigLoaded, 10f), "the uiconf was not loaded");
            Assert.True(ConfigLoader.standardMode);
            Assert.True(ConfigLoader.leftStick);
            Assert.False(ConfigLoader.rightStick);
            Assert.False(ConfigLoader.xrController);
            Assert.Equal(0.5f, ConfigLoader.forcevectorscale);
            Assert.Equal("gimbal", ConfigLoader.configData["help"].str);
            Transform trackers = ViveTrackerManager.Instance.transform;
            Assert.Equal(1, trackers.childCount);
            Assert.Equal("waistPrefab(Clone)", trackers.GetChild(0).name);
            Assert.Equal(960, DroneSettings.videoPartWidth);
            Assert.Equal(540, DroneSettings.videoPartHeight);
            AssertNoErrors();
        }

        [Fact]
        public void GeneratorWritesTheSixLayoutsTheServerServes()
        {
            string folder = Application.dataPath + "_uiconfig";
            // Removing an old folder first means only files written by this run are compared.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Do("call ConfigJSONGenarator.GenarateFiles");

            string[] files = { "enterprise", "enterprisegimbal", "enterpriserobot", "standard", "standardgimbal", "customracetour" };
            foreach (string name in files)
            {
                JsonNode written = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, name + ".json")));
                // Enterprise is served as uiconf.json and the others as uiconf_<name>.json; mode
                // and videodetails are dropped from the served copy, since the generated file must
                // equal it without them.
                JsonObject served = JsonNode.Parse(File.ReadAllText(ServerData(name == "enterprise" ? "uiconf.json" : "uiconf_" + name + ".json"))).AsObject();
                served.Remove("mode");
                served.Remove("videodetails");
                Assert.True(JsonNode.DeepEquals(written, served), name + " differs from the served layout");
            }
            Directory.Delete(folder, true);
            AssertNoErrors();
        }

        public override void Dispose()
        {
            LocalDataStore.Instance.videoQuality = 0;
            base.Dispose();
        }

        private static string ServerData(string file) => Path.Combine(AppContext.BaseDirectory, "ServerData", file);

        // The admin side gives passcode 1001 the given layout (a served uiconf file, changed by edit) as its uiconf.
        private void ServeLayout(string file, Action<JsonNode> edit)
        {
            JsonNode layout = JsonNode.Parse(File.ReadAllText(ServerData(file)));
            edit(layout);
            Server.SetReply("uiconf", layout.ToJsonString());
            JsonNode codes = JsonNode.Parse(File.ReadAllText(ServerData("checkpasscode.json")));
            // Passcode 1001's reply is pointed at the uiconf action, so the program fetches the
            // layout installed just above.
            codes["replies"]["1001"]["info"]["uiconf"] = "{base}admin/api.php?action=uiconf";
            Server.SetReply("checkpasscode", codes.ToJsonString());
        }
    }
}
