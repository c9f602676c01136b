using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The simulator, from the program's start: the hidden unlock on the main menu, a simulator session's
    /// passcode logging into the "Simulator" zone, the mission's simulator button, and take-off and positions coming
    /// back to drive the cockpit.</summary>
    public class SimulatorTests : SessionTest
    {
        [Fact]
        public void ASimulatorSessionTakesOffAndItsPositionsDriveTheCockpit()
        {
            UsePrivateServer();
            JsonNode codes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "checkpasscode.json")));
            codes["replies"]["1001"]["info"]["simulator_mode"] = "1";
            Server.SetReply("checkpasscode", codes.ToJsonString());
            OpenMainMenu();
            MainMenu menu = Find<MainMenu>();
            Assert.False(menu.SimulatorButton.activeSelf);
            for (int i = 0; i < 7; i++) Do("call MainMenu.CheatButtonCliecked");
            Assert.True(menu.SimulatorButton.activeSelf);
            Assert.True(menu.cheatDot.activeSelf);
            Do("call MainMenu.SimulatorStartClicked");
            Assert.True(menu.simulatorMenuObject.activeSelf);
            Assert.False(menu.mainmenuObject.activeSelf);
            Do("call MainMenu.EnableMainmenu");

            using (SimulatorClient sim = new SimulatorClient(Server.Host, 101))
            {
                Do("call MainMenu.EnterCodeClicked");
                EnterPasscode("1001");
                Assert.True(RunUntil(() => Joined, 10f), menu.connectingStatus.text);
                Assert.Equal("Simulator", ProgramUser.Zone);
                Assert.Equal(101, ProgramUser.RoomId);
                Assert.True(RunUntilScene("mission"), ActiveScene);

                Do("call MissionMenu.StartSimulator");
                Assert.True(RunUntilScene("cockpit"), ActiveScene);
                SimulationManager simulation = CockpitLoader.simulationManager;
                Assert.NotNull(simulation);
                Assert.True(RunUntil(() => simulation.environmentObject != null, 5f), "no environment loaded");
                Assert.Equal("Missile_park_environment(Clone)", simulation.environmentObject.name);

                TakeoffLanding button = Find<TakeoffLanding>();
                Do("call TakeoffLanding.OnClicked");
                Assert.NotNull(sim.WaitFor("t1"));
                ISFSObject status = sim.WaitFor("takeoffstatus");
                Assert.Equal(1, status.GetInt("s"));
                Assert.Equal(1, status.GetInt("t"));
                Assert.True(RunUntil(() => button.GetComponent<Image>().sprite?.name == "homeSprite", 5f));
                Assert.True(SmartfoxManager.instance.isTakeOff);

                SFSObject position = new SFSObject();
                position.PutDouble("lat", 46.956);
                position.PutDouble("lng", 7.441);
                position.PutFloat("alt", 10f);
                position.PutFloat("yaw", 90f);
                position.PutFloat("tilt", -10f);
                sim.SendPublic("sim_position", position);
                TMPro.TMP_Text altitude = Field<TMPro.TMP_Text>(Find<AltitudeDisplay>(), "AltitudeText");
                Transform dial = Field<Transform>(Find<CompassDisplay>(), "yawCircle");
                Assert.True(RunUntil(() => altitude.text == (DroneSettings.isMetricUnits ? "10" : "32"), 5f), "altitude " + altitude.text);
                Assert.True(RunUntil(() => Quaternion.Angle(dial.localRotation, Quaternion.Euler(0, 0, 90)) < 1f, 5f), "dial " + dial.localRotation.eulerAngles);

                sim.SendPublic("sim_end", new SFSObject());
                Assert.True(sim.WaitUntil(() => sim.Room.GetVariable("isCockpit") != null && !sim.Room.GetVariable("isCockpit").GetBoolValue()), "isCockpit still set");
            }
            AssertNoErrors();
        }

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        /// <summary>A second SmartFox client in the "Simulator" zone, in the given room: sends public messages and
        /// records those of others.</summary>
        private sealed class SimulatorClient : IDisposable
        {
            private readonly SmartFox sfs = new SmartFox { ThreadSafeMode = true };
            private readonly List<(string Cmd, ISFSObject Data)> received = new List<(string, ISFSObject)>();

            public SimulatorClient(string host, int roomId)
            {
                bool connected = false, loggedIn = false;
                sfs.AddEventListener(SFSEvent.CONNECTION, e => connected = (bool)e.Params["success"]);
                sfs.AddEventListener(SFSEvent.LOGIN, e => loggedIn = true);
                sfs.AddEventListener(SFSEvent.ROOM_JOIN, e => Room = (Room)e.Params["room"]);
                sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e =>
                {
                    if (((User)e.Params["sender"]).Id != sfs.MySelf.Id) received.Add(((string)e.Params["message"], e.Params["data"] as ISFSObject));
                });
                sfs.Connect(new ConfigData { Host = host, Zone = "Simulator" });
                Assert.True(Pump(() => connected), "simulator client: no connection");
                sfs.Send(new LoginRequest("simulator", "", "Simulator", new SFSObject()));
                Assert.True(Pump(() => loggedIn), "simulator client: no login");
                sfs.Send(new JoinRoomRequest(roomId));
                Assert.True(Pump(() => Room != null), "simulator client: room not joined");
            }

            public Room Room { get; private set; }

            public void SendPublic(string cmd, ISFSObject data) => sfs.Send(new PublicMessageRequest(cmd, data));

            /// <summary>Runs frames until the program's public message cmd arrives; its data, or null.</summary>
            public ISFSObject WaitFor(string cmd)
            {
                RunUntil(() =>
                {
                    sfs.ProcessEvents();
                    return received.Any(r => r.Cmd == cmd);
                }, 5f);
                return received.Any(r => r.Cmd == cmd) ? received.First(r => r.Cmd == cmd).Data ?? new SFSObject() : null;
            }

            public void Dispose()
            {
                sfs.RemoveAllEventListeners();
                sfs.Disconnect();
            }

            public bool WaitUntil(Func<bool> done) => Pump(done);

            private bool Pump(Func<bool> done)
            {
                return RunUntil(() =>
                {
                    sfs.ProcessEvents();
                    return done();
                }, 5f);
            }
        }
    }
}
