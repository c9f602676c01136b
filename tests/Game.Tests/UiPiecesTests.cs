/*
 * Drives individual UI widgets, scene props, XR and gamepad input and server-sent drone messages,
 * then checks the visible results. Each test loads a scene through the same setup-then-frame
 * helper and steps time with RunUntil. Where a field is private, the setup callback writes it by
 * reflection before the scene starts. Fake devices are connected inside try blocks and removed in
 * finally. The voice test uses the session base class to join a cockpit and send public messages
 * as the drone.
 */
using System;
using System.Linq;
using System.Reflection;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using CurvedUI;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Game.Tests
{
    public class UiPiecesTests : SessionTest
    {
        private static void Load(string scene, Action<SceneBuild> setup = null)
        {
            Scenes.Get(scene).Setup = setup;
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        [Fact]
        public void WidgetsShowTheirTooltipCloseTheirPopupAndColourTheirMaterials()
        {
            Load("UiWidgets");
            GameObject button = Find<SelectableCustom>().gameObject;
            GameObject tip = Find<UITooltip>().tooltipObject;
            Assert.Equal("Label", tip.name);
            Assert.False(tip.activeSelf);
            // Pointer enter and exit events are sent straight to the button, with no cursor
            // involved, and must toggle the tooltip object on and off.
            ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.True(tip.activeSelf);
            ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            Assert.False(tip.activeSelf);

            string answer = "";
            PopupWindowManager popups = PopupWindowManager.Instance;
            // Both callbacks append to one string, so the final text shows which ran and in what
            // order.
            popups.CreateWindow("Start Scan ?", () => answer += "yes", () => answer += "cancel");
            PopupWindow window = popups.GetComponentInChildren<PopupWindow>();
            Assert.Equal("Start Scan ?", window.GetComponentInChildren<TMP_Text>().text);
            window.GetComponentsInChildren<Button>()[0].onClick.Invoke();
            // Unity destroys objects at the end of a frame, so a frame must pass before the window
            // is gone; the == null check relies on Unity's equality for destroyed objects, which
            // Assert.Null would not see.
            Engine.Frame();
            Assert.True(window == null, "the window stayed");

            popups.CreateWindow("Format ?", () => answer += "yes", () => answer += "cancel");
            popups.GetComponentInChildren<PopupWindow>().GetComponentsInChildren<Button>()[1].onClick.Invoke();
            Engine.Frame();
            Assert.Null(popups.GetComponentInChildren<PopupWindow>());
            // "yescancel" proves that button 0 confirmed the first window, button 1 cancelled the
            // second, and each callback ran once.
            Assert.Equal("yescancel", answer);

            ColorSetter setter = Find<ColorSetter>();
            setter.SetColor(Color.red);
            Assert.Equal(new[] { Color.red, Color.red }, setter.materials.Select(m => m.color));
            AssertNoErrors();
        }

        [Fact]
        public void ValueChangeStepsWithinItsRangeWhileHeld()
        {
            Load("UiWidgets");
            ValueChange value = Find<ValueChange>();
            int updates = 0;
            value.ValueUpdated += () => updates++;
            value.SetValue(9, 0, 6, 3);
            // After SetValue(9, 0, 6, 3) the value text reads 6 and the range text 3.
            Assert.Equal(new[] { "6", "3" }, new[] { value.ValueText.text, value.ValueRangeText.text });

            value.ValueDecreased();
            value.ValueIncreased();
            value.ValueIncreased();
            // Starting at 6, decrease then increase gives 5 then 6, and the second increase leaves
            // it at 6; yet the updates count is 3, so the event fires on every call, including the
            // one that left the value unchanged.
            Assert.Equal("6", value.ValueText.text);
            Assert.Equal(3, updates);

            value.ValuenDecreasePressed();
            // Holding decrease must keep stepping until the value reaches 2 within 3 seconds; the
            // wait after release shows that stepping stops there.
            Assert.True(RunUntil(() => value.value == 2, 3f));
            value.ValuenDecreaseRelease();
            RunUntil(() => false, 0.3f);
            Assert.Equal("2", value.ValueText.text);

            // With the observer flag set, holding increase for 0.3 seconds must not change the
            // value.
            DroneSettings.isObserver = true;
            value.ValueIncresePressed();
            RunUntil(() => false, 0.3f);
            Assert.Equal(2, value.value);
            AssertNoErrors();
        }

        [Fact]
        public void ButtonTakesGamepadFocusWhenShown()
        {
            Load("UiWidgets");
            GameObject button = Find<SelectedButtonWhenEnable>().gameObject;
            Engine.Frame();
            // Without a gamepad, nothing is selected.
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            try
            {
                Gamepads.Connect();
                // Turning the button off and on again re-runs its enable logic now that a gamepad
                // is present, and after one frame it holds the selection.
                button.SetActive(false);
                button.SetActive(true);
                Engine.Frame();
                Assert.Same(button, EventSystem.current.currentSelectedGameObject);
            }
            finally
            {
                Gamepads.DisconnectAll();
            }
            AssertNoErrors();
        }

        [Fact]
        public void DroneModelSpinsItsGimbalFliesItsCurveAndFacesTheCamera()
        {
            // One frame runs first so that t0 is read after time has begun advancing, giving the
            // baseline for the gimbal angle.
            Engine.Frame();
            float t0 = Time.time;
            Load("DroneModel", b =>
            {
                // Builds a straight curve from (0,5,0) to (10,5,0) by writing BGCurve's private
                // points list, gives the drone a BGCcMath through its private math field, and
                // places the drone at the curve's start.
                GameObject curve = new GameObject("Curve");
                BGCurve points = curve.AddComponent<BGCurve>();
                typeof(BGCurve).GetField("points", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(points, new System.Collections.Generic.List<Vector3> { new Vector3(0, 5, 0), new Vector3(10, 5, 0) });
                b.Get<FlyingDrone>().GetType().GetField("math", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(b.Get<FlyingDrone>(), curve.AddComponent<BGCcMath>());
                b.Get<FlyingDrone>().transform.position = new Vector3(0, 5, 0);
            });
            Transform camera = Camera.main.transform;
            camera.position = new Vector3(0, 0, 10);
            RunUntil(() => false, 0.5f);

            Transform pivot = Find<GimbalAnimation>().transform.GetChild(0);
            // The gimbal must turn about 10 degrees per second within half a degree, so after 0.5
            // seconds it reads about 5 degrees.
            Assert.InRange(pivot.eulerAngles.y, 10 * (Time.time - t0) - 0.5f, 10 * (Time.time - t0) + 0.5f);
            Transform drone = Find<FlyingDrone>().transform;
            // The drone must have left the start point but not passed the far end, and must stay
            // on the curve's line at y 5, z 0.
            Assert.True(drone.position.x > 0.01f && drone.position.x < 10 && drone.position.y == 5 && drone.position.z == 0, "drone at " + drone.position);
            Transform propeller = drone.Find("propellorFL");
            float turned = propeller.localEulerAngles.y;
            // DeltaAngle handles the wrap at 360, so a turn past 0 still counts as more than one
            // degree.
            Assert.True(RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(turned, propeller.localEulerAngles.y)) > 1f, 1f), "propellers still");
            Transform looker = Find<LookAtMainCamera>().transform;
            Assert.True(Vector3.Distance(looker.forward, Vector3.forward) < 0.001f, "facing " + looker.forward);
            // Moving the camera to +x and running one frame must turn the object's forward to face
            // +x.
            camera.position = new Vector3(10, 0, 0);
            Engine.Frame();
            Assert.True(Vector3.Distance(looker.forward, Vector3.right) < 0.001f, "facing " + looker.forward);
            AssertNoErrors();
        }

        [Fact]
        public void CurvedUiDemoFillsItsRingAndChangesColours()
        {
            Load("CurvedUIDemo");
            CurvedUISettings ring = Find<CUI_AnimateCurvedFillOnStart>().GetComponent<CurvedUISettings>();
            Text label = Find<CUI_AnimateCurvedFillOnStart>().GetComponentInChildren<Text>();
            Assert.Equal("Accesing Mainframe...", label.text);
            // The fill has only just started, and the camera controller's static instance must be
            // the one in this scene.
            Assert.InRange(ring.RingFill, 0f, 0.15f);
            Assert.Same(Find<CUI_CameraController>(), CUI_CameraController.instance);

            CUI_ChangeColor changer = Find<CUI_ChangeColor>();
            changer.ChangeColorToBlue();
            Assert.Equal(Color.blue, changer.GetComponent<Renderer>().material.color);
            changer.ChangeColorToCyan();
            Assert.Equal(Color.cyan, changer.GetComponent<Renderer>().material.color);

            Assert.True(RunUntil(() => ring.RingFill == 1f, 4f));
            // The fill must reach exactly 1 while the game clock is between 1.5 and 2.5 seconds,
            // and the label must then change to "Mainframe Active".
            Assert.InRange(Time.time, 1.5f, 2.5f);
            Assert.Equal("Mainframe Active", label.text);
            AssertNoErrors();
        }

        [Fact]
        public void KeptObjectOutlivesTheNextScene()
        {
            Load("DontDestroyOnLoad");
            DontDestroyOnLoad kept = Find<DontDestroyOnLoad>();
            Load("Login");
            // The null check uses Unity's equality, so the kept object would compare as null if
            // loading Login had destroyed it.
            Assert.True(kept != null && kept.gameObject.activeInHierarchy);
            AssertNoErrors();
        }

        [Fact]
        public void ClutchMarkersFollowTheControllerGrips()
        {
            InputDevice right = XRDevices.Connect("right controller", InputDeviceCharacteristics.Right);
            InputDevice left = XRDevices.Connect("left controller", InputDeviceCharacteristics.Left);
            try
            {
                // The grip is set before loading so the first frame already sees the right grip at
                // 0.5.
                XRDevices.SetFeature(right, CommonUsages.grip, 0.5f);
                Load("ClutchDisplay");
                ClutchDisplay clutch = Find<ClutchDisplay>();
                Assert.True(clutch.rightClutch.activeSelf);
                Assert.False(clutch.leftClutch.activeSelf);

                XRDevices.SetFeature(right, CommonUsages.grip, 0f);
                XRDevices.SetFeature(left, CommonUsages.grip, 0.9f);
                // Releasing the right grip and pressing the left to 0.9 must swap which marker is
                // shown after one frame.
                Engine.Frame();
                Assert.False(clutch.rightClutch.activeSelf);
                Assert.True(clutch.leftClutch.activeSelf);
                AssertNoErrors();
            }
            finally
            {
                XRDevices.DisconnectAll();
            }
        }

        [Fact]
        public void VoiceCommandsSpeakTheTiltAndPanTheDroneReports()
        {
            DroneClient drone = JoinCockpit();
            AudioSource prompts = SoundManager.instance.voiceSource;
            SFSObject tilt = new SFSObject();
            tilt.PutInt("tilt", -1);
            tilt.PutInt("pan", 1);
            // The drone sends "pt_vset" with tilt -1 and pan 1, and the voice source is expected
            // to play the tilt-down clip within 5 seconds; the ?. in the failure text covers a
            // clip that is still null.
            drone.SendPublic("pt_vset", tilt);
            Assert.True(RunUntil(() => prompts.clip != null && prompts.clip == VoiceCommandsManager.instance.tiltDownClip, 5f), "prompt " + prompts.clip?.name);

            SFSObject pan = new SFSObject();
            pan.PutInt("pan", -1);
            // A "pt_hset" message with pan -1 must switch the prompt to the rotate-left clip.
            drone.SendPublic("pt_hset", pan);
            Assert.True(RunUntil(() => prompts.clip == VoiceCommandsManager.instance.rotateLeftClip, 5f), "prompt " + prompts.clip?.name);
            AssertNoErrors();
        }
    }
}
