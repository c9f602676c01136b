// Received (what a drone client got) is named in many test files.
global using StandInDrone;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using StandInPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests that go from the program's start to a joined session: the menu, the passcode, the room,
    /// and a second SmartFox client (DroneClient) playing the drone, the admin side or a crew member.</summary>
    public abstract class SessionTest : GameTest
    {
        private readonly Commands player = new Commands();
        private readonly List<DroneClient> drones = new List<DroneClient>();

        /// <summary>The drone has taken off (its game state) and flies 20 m up; the user's right hand points at the video.</summary>
        protected static void TakeOffAndAim(DroneClient drone)
        {
            Assert.NotNull(drone.Get("$Unity.gamestate"));
            ISFSObject state = new SFSObject();
            state.PutInt("rc", 0);
            foreach (string shield in new[] { "fs", "bs", "ls", "rs" }) state.PutFloat(shield, 100f);
            state.PutBool("cmds", true);
            state.PutBool("tf", true);
            state.PutSFSArray("drones", new SFSArray());
            drone.SendExtension("gameState", state);
            // The drone reports its position a few times a second, as it does in flight.
            double next = 0, alt = 20;
            Assert.True(RunUntil(() =>
            {
                if (Engine.RealSeconds >= next)
                {
                    ISFSObject xy = new SFSObject();
                    xy.PutDouble("lng", 7.44);
                    xy.PutDouble("lat", 46.955);
                    xy.PutDouble("alt", alt += 0.1);
                    xy.PutInt("rId", 101);
                    drone.SendExtension("xy", xy);
                    next = Engine.RealSeconds + 0.2;
                }
                return SmartfoxManager.instance.isTakeOff && GameStateManager.instace.mainDrone.position.y > 10f;
            }, 5f), "the drone is not up");
            // The gimbal looks 30 degrees down, so the middle of the video shows the ground.
            ISFSObject tilt = new SFSObject();
            tilt.PutDouble("p", 0);
            tilt.PutDouble("t", -30);
            tilt.PutDouble("r", 0);
            drone.SendPublic("pt_cur", tilt);
            Transform camera = GameStateManager.instace.virtualCamera.transform;
            Assert.True(RunUntil(() => Vector3.Angle(camera.forward, Vector3.down) < 65f, 5f), "the camera does not look down");
            Transform hand = XRManager.Instance.rightHand;
            hand.position = new Vector3(0.2f, 0.1f, -5f);
            hand.rotation = Quaternion.identity;
        }

        /// <summary>The controller's trigger is pulled and let go.</summary>
        protected static void Press(UnityEngine.XR.InputDevice controller)
        {
            XRDevices.SetFeature(controller, UnityEngine.XR.CommonUsages.trigger, 1f);
            Engine.Frame();
            Engine.Frame();
            XRDevices.SetFeature(controller, UnityEngine.XR.CommonUsages.trigger, 0f);
            Engine.Frame();
        }

        protected static ISFSObject Int(string key, int value)
        {
            ISFSObject o = new SFSObject();
            o.PutInt(key, value);
            return o;
        }

        /// <summary>A pointer click on the object, as the user's click reaches its button.</summary>
        protected static void Click(Transform target)
        {
            Assert.NotNull(target);
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The object a component's serialized field holds (as the scene wired it).</summary>
        protected static Transform Field(Component owner, string field)
        {
            object value = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
            return (value as GameObject)?.transform ?? (value as Component)?.transform;
        }

        /// <summary>An SFSObject from name/value pairs (int, double, float, bool, string).</summary>
        protected static ISFSObject Data(params object[] pairs)
        {
            SFSObject o = new SFSObject();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                string key = (string)pairs[i];
                switch (pairs[i + 1])
                {
                    case int v: o.PutInt(key, v); break;
                    case double v: o.PutDouble(key, v); break;
                    case float v: o.PutFloat(key, v); break;
                    case bool v: o.PutBool(key, v); break;
                    case string v: o.PutUtfString(key, v); break;
                }
            }
            return o;
        }

        // GAMETEST_LOG=<file>: the program's log lines (with the stacks of errors) are appended to that file.
        protected SessionTest()
        {
            string log = Environment.GetEnvironmentVariable("GAMETEST_LOG");
            if (!string.IsNullOrEmpty(log)) Application.logMessageReceivedThreaded += (text, stack, type) => File.AppendAllText(log, type + ": " + text + (type == LogType.Log ? "" : "\n" + stack) + "\n");
        }

        /// <summary>One player input line, as typed at the player's prompt ("call MainMenu.OnSubmitClicked",
        /// "set MainMenu.passcodeInput 1001", "key I"). Fails when the player reports the line cannot be done.</summary>
        protected void Do(string line)
        {
            TextWriter old = Console.Error;
            StringWriter complaint = new StringWriter();
            Console.SetError(complaint);
            try
            {
                player.Execute(line);
            }
            finally
            {
                Console.SetError(old);
            }
            Assert.True(complaint.ToString().Length == 0, "'" + line + "': " + complaint);
        }

        /// <summary>What the player's `show` prints (the whole screen, or one component's object).</summary>
        protected static string Show(string component = "") => Commands.Show(component);

        /// <summary>Runs frames until the given scene is the active one (and its first frame ran).</summary>
        protected static bool RunUntilScene(string scene, float seconds = 20f)
        {
            bool reached = RunUntil(() => ActiveScene == scene, seconds);
            if (reached) Engine.Frame();
            return reached;
        }

        /// <summary>The program from its start to the menu scene: the private server started and stored (unless the
        /// test started it first, e.g. to set its replies), the first scene with the terms accepted before, the server
        /// settings popup closed (it opens at start while a private server is stored), Loading.LoadNext (what Loading
        /// does after its 3 s), the splash, MenuPC.</summary>
        protected void OpenMenu()
        {
            if (Server == null) UsePrivateServer();
            PlayerPrefs.SetInt("pv", 1);
            SceneManager.LoadScene(SceneTable.FirstScene);
            Engine.RunFrames(2);
            Do("call ServerSettingsPopup.CloseClicked");
            Do("call Loading.LoadNext");
            Assert.True(RunUntilScene("MenuPC", 5f), "the menu did not load; scene " + ActiveScene);
        }

        /// <summary>OpenMenu, then the version check passed and the resource test closed: the main menu shows.</summary>
        protected void OpenMainMenu()
        {
            OpenMenu();
            MainMenu menu = Find<MainMenu>();
            Assert.True(RunUntil(() => !menu.versionCheckObject.activeSelf, 10f), "version check: " + menu.connectingStatus.text);
            Do("call MainMenu.ResourceTestDoneClicked");
        }

        /// <summary>The program at its passcode entry: OpenMainMenu, then "enter code" clicked.</summary>
        protected void StartAtMenu()
        {
            OpenMainMenu();
            Do("call MainMenu.EnterCodeClicked");
        }

        /// <summary>Types the code into the passcode field and presses submit, as the player does.</summary>
        protected void EnterPasscode(string code)
        {
            Do("set MainMenu.passcodeInput " + code);
            Do("call MainMenu.OnSubmitClicked");
        }

        /// <summary>What the server knows of the program's own SmartFox user (null when not logged in).</summary>
        protected ServerUser ProgramUser => SmartfoxManager.instance == null ? null : Server.Users.FirstOrDefault(u => u.Id == SmartfoxManager.instance.myID);

        /// <summary>True once the program's SmartfoxManager is in its room.</summary>
        protected static bool Joined => SmartfoxManager.instance != null && SmartfoxManager.instance.myRoom != null;

        /// <summary>From the start to the scene the session leads to: menu, passcode, joined room, then the
        /// mission scene (or the cockpit when the room says so). Returns the drone client already in the room.</summary>
        protected DroneClient JoinMission(string code = "1001", string scene = "mission")
        {
            StartAtMenu();
            DroneClient drone = Drone(RoomOf(code));
            EnterPasscode(code);
            Assert.True(RunUntil(() => Joined, 10f), "no room joined; status: " + Find<MainMenu>()?.connectingStatus.text);
            Assert.True(RunUntilScene(scene), "scene " + scene + " not reached; now " + ActiveScene);
            return drone;
        }

        /// <summary>Like JoinMission, but the drone first sets room variable isCockpit = true (plus any given
        /// variables), so that GameStateManager loads the cockpit straight from the code entry.</summary>
        protected DroneClient JoinCockpit(string code = "1001", params RoomVariable[] roomVars)
        {
            StartAtMenu();
            DroneClient drone = Drone(RoomOf(code));
            SFSRoomVariable cockpit = new SFSRoomVariable("isCockpit", true) { IsPersistent = true };
            drone.SetRoomVariables(new RoomVariable[] { cockpit }.Concat(roomVars).ToArray());
            EnterPasscode(code);
            Assert.True(RunUntil(() => Joined, 10f), "no room joined; status: " + Find<MainMenu>()?.connectingStatus.text);
            Assert.True(SmartfoxManager.instance.IsCockpit);
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            return drone;
        }

        /// <summary>A second SmartFox client, logged into zone "Drone" and in the given room (pumped each frame); named
        /// "drone", "drone2" … unless a name is given (names are unique per zone).</summary>
        protected DroneClient Drone(int roomId, string name = null, ISFSObject us = null)
        {
            name = name ?? (drones.Count == 0 ? "drone" : "drone" + (drones.Count + 1));
            DroneClient drone = new DroneClient(Server, roomId, name, us);
            drones.Add(drone);
            return drone;
        }

        /// <summary>The room id the data file gives for a passcode (checkpasscode.json).</summary>
        protected static int RoomOf(string code)
        {
            JsonNode codes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "checkpasscode.json")));
            return int.Parse((string)codes["replies"][code]["info"]["roomId"]);
        }

        public override void Dispose()
        {
            foreach (DroneClient d in drones) d.Dispose();
            base.Dispose();
        }
    }

    /// <summary>The drone console's client (stubs/DroneConsole) in a test: its events are pumped on every engine
    /// frame (by a kept object), and its waits run engine frames.</summary>
    public sealed class DroneClient : StandInDrone.DroneClient
    {
        private readonly GameObject pump;

        public DroneClient(StandInServer server, int roomId, string name = "drone", ISFSObject us = null, string zone = "Drone") : base(server.Host, roomId, name, us, zone)
        {
            pump = new GameObject("DroneClient " + name);
            UnityEngine.Object.DontDestroyOnLoad(pump);
            pump.AddComponent<DroneClientPump>().Client = this;
        }

        protected override bool WaitUntil(Func<bool> done, float seconds) => Engine.RunUntil(() =>
        {
            Pump();
            return done();
        }, seconds);

        public override void Dispose()
        {
            if (pump) UnityEngine.Object.Destroy(pump);
            base.Dispose();
        }
    }

    /// <summary>Pumps a DroneClient's events on every frame.</summary>
    public sealed class DroneClientPump : MonoBehaviour
    {
        public DroneClient Client;

        private void Update()
        {
            Client?.Pump();
        }
    }
}
