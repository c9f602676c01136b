/*
 * Loads each tool scene through the test engine, optionally adjusting a component before it
 * starts, then steps frames and checks component fields, UI text, static settings, player prefs
 * and logged messages. The constructor hooks Engine.Logged so every message lands in a per-test
 * list that tests search, and Dispose unhooks it before the base cleanup. Tests that connect XR
 * controllers remove them in a finally block so a failed assertion still leaves no devices behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Game.Tests
{
    public class ToolScenesTests : GameTest
    {
        /// <summary>
        /// Assigning Setup before LoadScene lets the callback edit components while the scene is
        /// built; passing null overwrites any setup left by an earlier load of the same scene. The
        /// single frame afterwards lets the scene come up before the test looks at it.
        /// </summary>
        private static void Load(string scene, Action<SceneBuild> setup = null)
        {
            Scenes.Get(scene).Setup = setup;
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        /// <summary>
        /// Holds the text of every logged message of any LogType, in arrival order.
        /// </summary>
        private readonly List<string> logged = new List<string>();

        public ToolScenesTests()
        {
            Engine.Logged += Log;
        }

        private void Log(LogType type, string message) => logged.Add(message);

        public override void Dispose()
        {
            // Detaches the handler added in the constructor so this list stops collecting once the
            // test is done.
            Engine.Logged -= Log;
            base.Dispose();
        }

        [Fact]
        public void AltitudeLadderFollowsTheRisingValueAndRecyclesItsItems()
        {
            Load("AltitudeTest", b => b.Get<AltitudeTest>().targetValue = 5);
            AltitudeTest altitude = Find<AltitudeTest>();
            // The condition never holds, so this just runs 0.3 seconds of frames.
            RunUntil(() => false, 0.3f);

            Assert.InRange(altitude.currentValue, 5f, 6f);
            // The label is the value times 100, truncated: a value of 5.4 reads "540".
            Assert.Equal(((int)(altitude.currentValue * 100)).ToString(), altitude.currentValueText.text);
            Assert.Equal(-altitude.currentValue, altitude.panelTrans.anchoredPosition.y);
            float lowest = altitude.values[0].itemValue;
            // With a current value of 5.4 the lowest item must lie between 2.4 and 3.4.
            Assert.InRange(lowest, altitude.currentValue - 3, altitude.currentValue - 2);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(lowest + i, altitude.values[i].itemValue);
                Assert.Equal(lowest + i, altitude.values[i].rectTrans.anchoredPosition.y);
                // The integer cast comes before the multiply, so an item value of 2.4 gives "-
                // 200".
                Assert.Equal("- " + (int)(lowest + i) * 100, altitude.values[i].text.text);
            }
            AssertNoErrors();
        }

        [Fact]
        public void ArParameterSlidersSetTheFieldOfViewAndTheProjectionDistance()
        {
            Load("ARParameterTest");
            ARParameterTest tool = Find<ARParameterTest>();
            tool.OnUpdateVerticle(30);
            tool.OnUpdateHorizontal(60);
            tool.OnUpdateDistance(2.5f);
            Assert.Equal(new[] { 30f, 60f }, new[] { DroneSettings.vFOV, DroneSettings.hFOV });
            // A distance of 2.5 places the projection 2.5 units behind its parent on z.
            Assert.Equal(new Vector3(0, 0, -2.5f), Find<CameraProjection>().transform.localPosition);
            // Child Text order is vertical, horizontal, then distance.
            Assert.Equal(new[] { "30", "60", "2.5" }, tool.GetComponentsInChildren<Text>().Select(t => t.text));
            AssertNoErrors();
        }

        [Fact]
        public void AddressableTestLoadsTheCatalogThenTheTypedAddress()
        {
            Load("AddressableTest");
            // The "loading object" message is the sign that the catalog has loaded and an address
            // can be requested.
            Assert.True(RunUntil(() => logged.Contains("loading object"), 2f));
            AddressableTest tool = Find<AddressableTest>();
            TMP_InputField address = tool.GetComponentInChildren<TMP_InputField>();

            address.text = "Props/flag.prefab";
            tool.LoadClicked();
            Assert.True(RunUntil(() => tool.transform.Find("flag(Clone)") != null, 2f));
            Assert.Equal(Vector3.zero, tool.transform.Find("flag(Clone)").localPosition);
            AssertNoErrors();

            // An empty address must fail: the status shows "Load failed" and exactly one error is
            // recorded, so AssertNoErrors is not called after this point.
            address.text = "";
            tool.LoadClicked();
            TMP_Text status = tool.GetComponentInChildren<TMP_Text>();
            Assert.True(RunUntil(() => status.text == "Load failed", 2f));
            Assert.Single(Engine.LastErrors);
        }

        [Fact]
        public void BackCameraHearsTheDeviceCameraSwitch()
        {
            Load("DeviceBackCamera");
            Find<DeviceCameraSwitchButton>().OnButtonClicked();
            Find<DeviceCameraSwitchButton>().OnButtonClicked();
            // Only SetDeviceCam messages are kept, and the two clicks must produce true then
            // false, in that order.
            Assert.Equal(new[] { "SetDeviceCamTrue", "SetDeviceCamFalse" }, logged.Where(m => m.StartsWith("SetDeviceCam")));
            AssertNoErrors();
        }

        [Fact]
        public void DeviceCameraSettingsStepAndSaveTheFieldOfView()
        {
            // The stored horizontal value must show in the menu, while the vertical value is
            // expected to read 42.
            PlayerPrefs.SetInt("hFOV", 80);
            Load("DeviceCameraSettings");
            DeviceCameraSettings settings = Find<DeviceCameraSettings>();
            Assert.Equal(new[] { "80", "42" }, new[] { settings.fovHText.text, settings.fovVText.text });
            GameObject menu = settings.transform.GetChild(0).gameObject;

            settings.OpenSettingMenu();
            Assert.True(menu.activeSelf);
            // Each button moves its value by exactly one degree: 80 goes to 81 and 42 goes to 41.
            settings.FovHIncreseClicked();
            settings.FOVVDecreaseClicked();
            Assert.Equal(new[] { "81", "41" }, new[] { settings.fovHText.text, settings.fovVText.text });
            settings.SaveSettings();
            Assert.False(menu.activeSelf);
            Assert.Equal(new[] { 81, 41 }, new[] { PlayerPrefs.GetInt("hFOV"), PlayerPrefs.GetInt("vFOV") });
            Assert.True(settings.settingsButtonObject.activeSelf);

            // With the crew flag set, a fresh load of the same scene must hide the settings
            // button.
            DroneSettings.isCrew = true;
            Load("DeviceCameraSettings");
            Assert.False(Find<DeviceCameraSettings>().settingsButtonObject.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void VrInputTestPulsesTheLeftController()
        {
            InputDevice left = XRDevices.Connect("left controller", InputDeviceCharacteristics.Left);
            InputDevice right = XRDevices.Connect("right controller", InputDeviceCharacteristics.Right);
            try
            {
                Load("VRInputTest");
                Assert.Contains("stereo separation0.022", logged);
                // Exactly one impulse is expected on the left controller, on channel 0 with
                // amplitude 0.5 for 1 second, and none on the right.
                Assert.Equal(new[] { (0u, 0.5f, 1f) }, XRDevices.HapticImpulses(left));
                Assert.Empty(XRDevices.HapticImpulses(right));
                AssertNoErrors();
            }
            finally
            {
                XRDevices.DisconnectAll();
            }
        }

        [Fact]
        public void SoundTestSweepsTheMusicAcrossAndPlaysItLeft()
        {
            Load("SoundTest");
            AudioSource music = SoundManager.instance.bgmusicSource;
            SoundTest tool = Find<SoundTest>();
            RunUntil(() => false, 0.3f);
            // After 0.3 seconds the sweep has moved the pan slightly right, and the slider mirrors
            // the source.
            Assert.InRange(music.panStereo, 0.01f, 0.2f);
            Assert.Equal(music.panStereo, tool.audioPan.value);

            tool.OnPlayLeft();
            Assert.Equal(-1f, music.panStereo);
            // Deactivating the tool object must return the music pan to centre.
            tool.gameObject.SetActive(false);
            Assert.Equal(0f, music.panStereo);
            AssertNoErrors();
        }
    }
}
