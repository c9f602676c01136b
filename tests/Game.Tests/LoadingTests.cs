using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LoadingTests : SessionTest
    {
        /// <summary>
        /// Scene names in the order they were loaded since the last StartProgram; the terms test
        /// compares the whole sequence.
        /// </summary>
        private readonly List<string> loaded = new List<string>();


        [Fact]
        public void SplashLoadsTheMenuAfterOneSecond()
        {
            UsePrivateServer();
            // With "pv" at 1 the terms count as already agreed, so the splash goes on by itself.
            PlayerPrefs.SetInt("pv", 1);
            StartProgram();
            Assert.True(RunUntil(() => ActiveScene == "LoadingScene", 6f));
            // The clock starts only once LoadingScene is active, so the 0.95 s bound measures the
            // one-second wait, less a margin for frame timing.
            Stopwatch clock = Stopwatch.StartNew();

            Assert.True(RunUntil(() => ActiveScene == "MenuPC", 5f));
            Assert.True(clock.Elapsed.TotalSeconds >= 0.95);
            Assert.NotNull(Find<MainMenu>());
            AssertNoErrors();
        }

        [Fact]
        public void TermsAreAskedOnTheFirstStartAndAgreeingGoesOnToTheMenu()
        {
            UsePrivateServer();
            StartProgram();
            Assert.True(TermsWindow.activeSelf);
            // While the terms window is open, 3.2 s pass and the program is still in Loading.
            Engine.RunFor(3.2f);
            Assert.Equal("Loading", ActiveScene);

            Do("call Loading.AgreeAndContinue");
            Assert.False(TermsWindow.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("pv", 0));
            Assert.True(RunUntilScene("MenuPC", 5f));
            // Every load after StartProgram is recorded, so LoadingScene must sit between Loading
            // and MenuPC with nothing else in between.
            Assert.Equal(new[] { "Loading", "LoadingScene", "MenuPC" }, loaded);

            // Restart keeps the saved PlayerPrefs, so "pv" is still 1 and the second start shows
            // no terms window, yet still takes at least 3 s before reaching LoadingScene.
            Restart();
            Stopwatch clock = Stopwatch.StartNew();
            StartProgram();
            Assert.False(TermsWindow.activeSelf);
            Assert.True(RunUntil(() => ActiveScene == "LoadingScene", 5f));
            Assert.True(clock.Elapsed.TotalSeconds >= 3.0);
            AssertNoErrors();
        }

        [Fact]
        public void NotAgreeingQuits()
        {
            UsePrivateServer();
            StartProgram();
            Do("call Loading.NotAgreeAndExit");
            Assert.True(RunUntil(() => Engine.QuitRequested, 5f));
            Assert.Equal(0, PlayerPrefs.GetInt("pv", 0));
            AssertNoErrors();
        }

        [Fact]
        public void SavedServerSettingsBecomeTheServerOfTheNextLoad()
        {
            string ip = TypePrivateServer();
            Do("call ServerSettingsPopup.SaveClicked");

            Assert.Equal(1, PlayerPrefs.GetInt("prs_selected", 0));
            Assert.Equal(ip, PlayerPrefs.GetString("serverip", ""));
            AssertLoadsFrom(ip);
        }

        [Fact]
        public void ClosedServerSettingsApplyWithoutBeingStored()
        {
            string ip = TypePrivateServer();
            Do("call ServerSettingsPopup.CloseClicked");

            Assert.False(PlayerPrefs.HasKey("prs_selected"));
            Assert.False(PlayerPrefs.HasKey("serverip"));
            AssertLoadsFrom(ip);
        }

        // The program's first scene, built and started.
        private void StartProgram()
        {
            loaded.Clear();
            // From here the handler adds the name of each scene the program loads to loaded.
            SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
            SceneManager.LoadScene(SceneTable.FirstScene);
            Engine.RunFrames(2);
            // UsePrivateServer sets this key, so in those tests the popup is closed here, before
            // any assertion runs.
            if (PlayerPrefs.GetInt("prs_selected", 0) == 1)
            {
                // a stored private server opens the settings popup at start; the user closes it
                Do("call ServerSettingsPopup.CloseClicked");
            }
        }

        /// <summary>
        /// If the field is renamed, GetField returns null and reading it throws
        /// NullReferenceException instead of failing an assertion.
        /// </summary>
        private static GameObject TermsWindow => (GameObject)Field(Find<Loading>(), "TC_PrivacypolicyWindow");

        private static GameObject Popup => (GameObject)Field(Find<ServerSettingsPopup>(), "popupObject");

        /// <summary>
        /// Only non-public instance fields are searched, so a public field of that name would not
        /// be found.
        /// </summary>
        private static object Field(object holder, string name) => holder.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(holder);

        // Terms accepted before, no server stored: key I opens the settings, the address is typed, the private toggle turned on.
        private string TypePrivateServer()
        {
            // Unlike UsePrivateServer, this stores no server in PlayerPrefs, so the popup starts
            // closed, as the next assertion checks.
            Server = StandInServer.Start(0, 0);
            PlayerPrefs.SetInt("pv", 1);
            StartProgram();
            Assert.False(Popup.activeSelf);
            Do("key I");
            Engine.RunFrames(2);
            Assert.True(Popup.activeSelf);

            string ip = "127.0.0.1:" + Server.HttpPort;
            Do("set ServerSettingsPopup.inputField " + ip);
            Toggle toggle = (Toggle)Field(Find<ServerSettingsPopup>(), "privateToggle");
            Assert.False(toggle.isOn);
            Do("set ServerSettingsPopup.privateToggle on");
            Assert.True(toggle.isOn);
            return ip;
        }

        // Once the popup is gone, Loading loads on: the address becomes host and base URL, and the server list comes from there.
        private void AssertLoadsFrom(string ip)
        {
            bool serversLoaded = false;
            // Subscribed before the popup closes, so a load that finishes early is not missed.
            ServerLocationSettings.OnServersDataLoad += () => serversLoaded = true;
            Assert.True(RunUntil(() => !Popup.activeSelf, 2f));
            Assert.True(RunUntil(() => ActiveScene == "LoadingScene", 5f), "still at " + ActiveScene);
            Assert.Equal(ip, DroneSettings.host);
            Assert.Equal("http://" + ip + "/", DroneSettings.baseUrl);
            // The video server must equal the typed address as well, and only once the server list
            // has arrived.
            Assert.True(RunUntil(() => serversLoaded && DroneSettings.videoServer == ip, 5f));
            Assert.Equal(ip, ServerLocationSettings.Instance.serversData["info"][0]["ip"].str);
            AssertNoErrors();
        }
    }
}
