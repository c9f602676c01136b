/*
 * Runs one simulator session end to end against the private test server, with a second client
 * named simulator in room 101 of the Simulator zone playing the simulator's side of the messages.
 * The stored passcode reply is rewritten first so that 1001 counts as a simulator session.
 * Take-off, a position and the end of the simulation are then exchanged, and the program's state
 * is checked after each. Field reads component fields of any visibility by reflection.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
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
            // The reply file shipped beside the tests is loaded and only 1001's simulator_mode is
            // changed to "1", so every other reply keeps its shipped values.
            JsonNode codes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "checkpasscode.json")));
            codes["replies"]["1001"]["info"]["simulator_mode"] = "1";
            Server.SetReply("checkpasscode", codes.ToJsonString());
            OpenMainMenu();
            MainMenu menu = Find<MainMenu>();
            Assert.False(menu.SimulatorButton.activeSelf);
            // Seven clicks on the hidden button must unlock the simulator button and show the
            // cheat dot.
            for (int i = 0; i < 7; i++) Do("call MainMenu.CheatButtonCliecked");
            Assert.True(menu.SimulatorButton.activeSelf);
            Assert.True(menu.cheatDot.activeSelf);
            Do("call MainMenu.SimulatorStartClicked");
            Assert.True(menu.simulatorMenuObject.activeSelf);
            Assert.False(menu.mainmenuObject.activeSelf);
            // Returns from the simulator menu to the main menu, from where the passcode entry is
            // reached.
            Do("call MainMenu.EnableMainmenu");

            // The client joins room 101 before the pilot, so it is present to receive t1 and
            // takeoffstatus; using disposes it before the final error check.
            using (DroneClient sim = new DroneClient(Server, 101, "simulator", zone: "Simulator"))
            {
                Do("call MainMenu.EnterCodeClicked");
                EnterPasscode("1001");
                Assert.True(RunUntil(() => Joined, 10f), menu.connectingStatus.text);
                // A simulator session logs into the Simulator zone instead of Drone.
                Assert.Equal("Simulator", ProgramUser.Zone);
                Assert.Equal(101, ProgramUser.RoomId);
                Assert.True(RunUntilScene("mission"), ActiveScene);

                Do("call MissionMenu.StartSimulator");
                Assert.True(RunUntilScene("cockpit"), ActiveScene);
                SimulationManager simulation = CockpitLoader.simulationManager;
                Assert.NotNull(simulation);
                Assert.True(RunUntil(() => simulation.environmentObject != null, 5f), "no environment loaded");
                // The environment is an instantiated prefab, hence the (Clone) suffix on its name.
                Assert.Equal("Missile_park_environment(Clone)", simulation.environmentObject.name);

                TakeoffLanding button = Find<TakeoffLanding>();
                // Take-off must send t1 and a takeoffstatus with s and t both 1, then turn the
                // button to the home sprite.
                Do("call TakeoffLanding.OnClicked");
                Assert.NotNull(sim.WaitFor("t1"));
                ISFSObject status = sim.WaitFor("takeoffstatus").Data;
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
                // 10 m of altitude shows as 10 in metric units, or as 32 in feet, since 10 ×
                // 3.28084 ≈ 32.8 with the fraction dropped.
                Assert.True(RunUntil(() => altitude.text == (DroneSettings.isMetricUnits ? "10" : "32"), 5f), "altitude " + altitude.text);
                // Yaw 90 must turn the compass dial to 90 degrees about z.
                Assert.True(RunUntil(() => Quaternion.Angle(dial.localRotation, Quaternion.Euler(0, 0, 90)) < 1f, 5f), "dial " + dial.localRotation.eulerAngles);

                sim.SendPublic("sim_end", new SFSObject());
                // Ending the simulation sets the room's isCockpit variable to false; a missing
                // variable counts as not yet ended.
                Assert.True(RunUntil(() => sim.Room.GetVariable("isCockpit") != null && !sim.Room.GetVariable("isCockpit").GetBoolValue(), 5f), "isCockpit still set");
            }
            AssertNoErrors();
        }

        /// <summary>
        /// Reads an instance field of any visibility; a missing name makes GetField return null so
        /// GetValue throws, and a wrong T fails the cast.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }
}
