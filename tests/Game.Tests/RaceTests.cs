using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Race mode (passcode 1006, gameMode "0"): rings and the race, shields, weapons, leaderboards.</summary>
    public class RaceTests : SessionTest
    {
        [Fact]
        public void LeaderboardsLoadInTheMissionRoomAndTheTabIsMirrored()
        {
            DroneClient crew = JoinMission("1006");
            LoadLeaderBoard boards = Find<LoadLeaderBoard>();
            LastRaceDisplay lastRace = Find<LastRaceDisplay>();
            Assert.True(RunUntil(() => Rows<LeaderBoardItem>(boards.leaderBoardParent).Length == 2 && Rows<LeaderBoardItem>(boards.leaderBoardRecentParent).Length == 2
                && Rows<LeaderBoardPilotItem>(boards.leaderBoardPilotParent).Length == 1 && Rows<LeaderBoardPilotItem>(boards.leaderBoardPilotRecentParent).Length == 1
                && Rows<LastRaceItem>(Part<Transform>(lastRace, "listParent")).Length == 1, 10f), "boards not filled");

            LeaderBoardItem first = Rows<LeaderBoardItem>(boards.leaderBoardParent)[0];
            Assert.Equal(new[] { "1", "Racer", "2:05", "80" }, new[] { first.rank.text, first.nickName.text, first.time.text, first.score.text });
            LeaderBoardPilotItem race = Rows<LeaderBoardPilotItem>(boards.leaderBoardPilotParent)[0];
            Assert.Equal(new[] { "Valley Run", "2:05", "80" }, new[] { race.race.text, race.time.text, race.score.text });
            LastRaceItem last = Rows<LastRaceItem>(Part<Transform>(lastRace, "listParent"))[0];
            Assert.Equal(new[] { "1", "Racer", "3", "2:05" }, new[] { last.rank.text, last.nickName.text, last.rings.text, last.time.text });

            // The pilot opens the history tab: the crew and observers are told (state 2).
            crew.Clear();
            boards.leaderBoardPilotToggle.isOn = true;
            Received sent = crew.WaitFor("LeaderState", 5f, DroneClient.Public);
            Assert.NotNull(sent);
            Assert.Equal(2, sent.Data.GetInt("state"));
            Assert.True(boards.leaderBoardPilot.activeSelf && !boards.LastRaceObject.activeSelf && !boards.lastRaceToggle.isOn);
            Assert.True(boards.leaderBoardPilotParent.gameObject.activeSelf && !boards.leaderBoardPilotRecentParent.gameObject.activeSelf);
            boards.leaderBoardPilotRecent.isOn = true;
            Assert.True(!boards.leaderBoardPilotParent.gameObject.activeSelf && boards.leaderBoardPilotRecentParent.gameObject.activeSelf);

            // Another crew member goes back to the last race: this screen follows.
            ISFSObject state = new SFSObject();
            state.PutInt("state", 5);
            crew.SendPublic("LeaderState", state);
            Assert.True(RunUntil(() => boards.LastRaceObject.activeSelf && !boards.leaderBoardPilot.activeSelf, 5f));
            AssertNoErrors();
        }

        [Fact]
        public void TheLeftPilotsArrivalLoadsTheBoardsAgainWithoutDoubledRows()
        {
            DroneClient drone = JoinMission("1007");
            LoadLeaderBoard boards = Find<LoadLeaderBoard>();
            Assert.True(RunUntil(() => Rows<LeaderBoardItem>(boards.leaderBoardParent).Length == 2, 10f), "boards not filled");
            int loads = Server.WebRequests.Count(r => r.Contains("getleftpilotsraceleaderboard"));
            // the left seat is told twice (its pilot, then their avatar), and both reach the program before its next frame
            ISFSObject left = CrewTests.CrewInfo("Lee");
            left.PutBool("isLeft", true);
            left.PutInt("sid", 0);
            drone.SetRoomVariable("pilotsLeftAv", left);
            left.PutInt("avatarId", 2);
            drone.SetRoomVariable("pilotsLeftAv", left);
            System.Threading.Thread.Sleep(300);
            Assert.True(RunUntil(() => Server.WebRequests.Count(r => r.Contains("getleftpilotsraceleaderboard")) >= loads + 2, 5f), "the boards were not loaded again");
            Engine.RunFor(1f);
            Assert.Equal(2, Rows<LeaderBoardItem>(boards.leaderBoardParent).Length);
            Assert.Single(Rows<LeaderBoardPilotItem>(boards.leaderBoardPilotParent));
            Assert.Single(Rows<LastRaceItem>(Part<Transform>(Find<LastRaceDisplay>(), "listParent")));
            AssertNoErrors();
        }

        [Fact]
        public void AFailedLeaderboardLoadIsRetried()
        {
            StartAtMenu();
            string good = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "getleftpilotsraceleaderboard.json"));
            Server.SetReply("getleftpilotsraceleaderboard", "{\"success\":0}");
            // Once the first failed answer has reached the program (it logs each answer), the server answers again.
            Action<LogType, string> recover = (type, text) =>
            {
                if (text.Contains("getleftpilotsraceleaderboard")) Server.SetReply("getleftpilotsraceleaderboard", good);
            };
            Engine.Logged += recover;
            try
            {
                EnterPasscode("1006");
                Assert.True(RunUntilScene("mission"), "mission not reached; now " + ActiveScene);
                LoadLeaderBoard boards = Find<LoadLeaderBoard>();
                Assert.True(RunUntil(() => Rows<LeaderBoardItem>(boards.leaderBoardParent).Length == 2, 10f), "the leaderboard was not loaded again");
                AssertNoErrors();
            }
            finally
            {
                Engine.Logged -= recover;
            }
        }

        [Fact]
        public void RingsArePassedInOrderTheRankingFollowsAndTheLastRingEndsTheRace()
        {
            // The rival was two rings in when this pilot joined (game state "drones").
            DroneClient drone = JoinRace(GameState(1f, 1f, 1f, 1f, Rival(2)));
            List<Collectable> rings = ClientARObjectManager.instance.ringCollection;
            Assert.Equal(3, rings.Count);
            PositionUI position = Find<PositionUI>();
            Assert.Equal("2/<size=30>2</size>", position.positionText.text);

            // A ring out of order does nothing; the next one is passed and reported. Still second.
            Collider body = DroneBody();
            rings[1].SendMessage("OnTriggerEnter", body);
            rings[0].SendMessage("OnTriggerEnter", body);
            Received pass = drone.WaitFor("ring_pass", 5f, DroneClient.Public);
            Assert.Equal(1, pass.Data.GetInt("rNum"));
            Assert.Equal(1, drone.WaitFor("$Unity.ring_pass_time", 5f, DroneClient.Extension).Data.GetInt("rNum"));
            Assert.Single(drone.All("ring_pass"));
            Assert.StartsWith("2/", position.positionText.text);

            // From now on the server reports the rival (p_xy) twice a second, far back on the map.
            rivalReport = RivalAt(2, 7.43, 46.96);
            // Second ring: level with the rival and nearer the next ring: first place.
            rings[1].SendMessage("OnTriggerEnter", body);
            Assert.True(RunReporting(drone, () => position.positionText.text.StartsWith("1/"), 5f), "place: " + position.positionText.text);
            Assert.Equal("Clip1stPlace", SoundManager.instance.voiceSource.clip.name);
            MessageDisplay messages = Find<MessageDisplay>();
            Assert.True(RunReporting(drone, () => messages.boxText.text == " You Passed Rival", 5f), "message: " + messages.boxText.text);

            // The rival passes the last ring: its label moves to the reported place and it leads again.
            rivalReport = RivalAt(3, 7.4416, 46.9566);
            VirtualDroneControl rival = GameStateManager.instace.droneManager.dronesList.First(d => d.name == "Rival").virtualDrone;
            Assert.True(RunReporting(drone, () => position.positionText.text.StartsWith("2/") && rival.transform.localPosition.magnitude < 1000f, 5f),
                "place: " + position.positionText.text + ", rival label at " + rival.transform.localPosition);
            Assert.Equal("Clip2ndPlace", SoundManager.instance.voiceSource.clip.name);

            // A watcher's reaction button goes to the admin side (front shield).
            Do("call RaceInteractiveEvents.ShieldFrontClicked");
            Received reaction = drone.WaitFor("$Admin.TwitchEmo", 5f, DroneClient.Extension);
            Assert.Equal("sf", reaction.Data.GetSFSObject("requestData").GetUtfString("ret"));

            // The last ring ends the race: results shown, sent to the room and to the server.
            rings[2].SendMessage("OnTriggerEnter", body);
            Received end = drone.WaitFor("$Unity.endofmission", 5f, DroneClient.Extension);
            Assert.NotNull(end);
            Assert.Equal(1, end.Data.GetInt("mSc"));
            ISFSArray pilots = end.Data.GetSFSArray("pilots");
            Assert.Equal(3, Enumerable.Range(0, pilots.Count).Select(pilots.GetSFSObject).Single(p => p.GetUtfString("pilot_name") != "Rival").GetInt("rings_collected"));
            Assert.Equal(1, drone.WaitFor("emission", 5f, DroneClient.Public).Data.GetInt("status"));
            Assert.True(GameStateManager.instace.isMissionCompleted);
            Assert.Equal("COMPLETED", RaceEndResults.Instance.status.text);
            Assert.True(RaceEndResults.Instance.gameObject.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void EnergyBallsHitTheShieldOnTheirSideShieldsRepairAndABrokenShieldLocksTheControls()
        {
            DroneClient drone = JoinRace(GameState(1f, 1f, 1f, 0.15f), atMenu: UseDefenceMission);
            InputCommands input = Find<InputCommands>();
            Assert.True(input.controlObject.activeSelf);

            // The silo fires at the drone (shared with the room); the ball reaches the left shield.
            Assert.NotNull(drone.WaitFor("energyBall", 5f, DroneClient.Public));
            Weapon ball = ClientARObjectManager.instance.enegyBalls[0];
            ball.SendMessage("OnCollisionEnter", Hit(Part("left")));
            Received state = WaitForShields(drone, s => Math.Abs(s.GetDouble("ls") - 0.8) < 0.015);
            Assert.Equal(1.0, state.Data.GetDouble("fs"), 2);
            Assert.Equal(0.8f, Fill("sheildLeftCollect"), 2);

            // The right shield (0.15 and repairing) takes a hit and breaks: the controls lock.
            Assert.True(RunUntil(() => ClientARObjectManager.instance.enegyBalls.Count > 0, 5f), "the silo did not fire again");
            ClientARObjectManager.instance.enegyBalls.Last().SendMessage("OnCollisionEnter", Hit(Part("right")));
            Assert.True(RunUntil(() => !input.controlObject.activeSelf, 2f), "controls not locked");
            MessageDisplay messages = Find<MessageDisplay>();
            Assert.True(RunUntil(() => messages.boxText.text == "Check Shields", 4f), "message: " + messages.boxText.text);

            // The admin's room settings make the repair quicker; once repaired the controls come back.
            drone.SendExtension("SVS", RoomSettings(0.05));
            Assert.True(RunUntil(() => input.controlObject.activeSelf, 3f), "controls still locked at " + Fill("sheildRightCollect"));
            Assert.True(Fill("sheildRightCollect") >= 0.1f);
            Assert.NotNull(WaitForShields(drone, s => s.GetDouble("rs") >= 0.1));
            AssertNoErrors();
        }

        [Fact]
        public void TheCrewSeesEachShieldOfTheSharedStateAndIsLockedOutByABrokenOne()
        {
            // A copilot's seat in the race room; it does not repair, it follows the pilot's DroneState.
            DroneClient drone = JoinRace(GameState(1f, 0.5f, 0.75f, 0.25f), "1007");
            Assert.False(DroneSettings.isMainPilot);
            Engine.RunFrames(3);
            Assert.Equal(new[] { 1f, 0.5f, 0.75f, 0.25f }, new[] { Fill("sheildFrontCollect"), Fill("sheildBackCollect"), Fill("sheildLeftCollect"), Fill("sheildRightCollect") });

            InputCommands input = Find<InputCommands>();
            Assert.True(input.controlObject.activeSelf);
            drone.SendPublic("DroneState", Shields(1, 0.5, 0.05, 0.25));
            Assert.True(RunUntil(() => !input.controlObject.activeSelf, 3f), "controls not locked");
            Assert.Equal(0.05f, Fill("sheildLeftCollect"), 3);
            drone.SendPublic("DroneState", Shields(1, 0.5, 0.12, 0.25));
            Assert.True(RunUntil(() => input.controlObject.activeSelf, 3f), "controls still locked");
            AssertNoErrors();
        }

        [Fact]
        public void WeaponsAreChosenFiredAndReloadedHitsDamageTheDefenceAndItCountsWhenTimeRunsOut()
        {
            Gamepad pad = Gamepads.Connect();
            try
            {
                DroneClient drone = JoinRace(GameState(1f, 1f, 1f, 1f), atMenu: () =>
                {
                    UseDefenceMission();
                    Server.SetReply("weaponslevelsettings", WeaponLevels(1, 30));
                });
                WeaponSelection weapons = WeaponSelection.instance;

                // Salvos load on their own timers: missiles (1 s) are ready, flares (30 s) are not.
                Assert.True(RunUntil(() => Part<Text>(weapons, "missileSalvoText").text == "2", 4f), "missiles: " + Part<Text>(weapons, "missileSalvoText").text);
                Assert.True(Part<Slider>(weapons, "flareSalvoSlider").value < 0.5f);
                Assert.Equal("", Part<Text>(weapons, "flareSalvoText").text);

                // The pilot picks the missile; the gunner's pick (flare) arrives from the room.
                Do("call WeaponSelection.OnMissileSelected");
                Received picked = drone.WaitFor("SelectedWeapon", 5f, DroneClient.Public);
                Assert.Equal(1, picked.Data.GetInt("Selected"));
                Assert.True(picked.Data.GetBool("isLeft"));
                ISFSObject gunner = new SFSObject();
                gunner.PutInt("Selected", 2);
                gunner.PutBool("isLeft", false);
                drone.SendPublic("SelectedWeapon", gunner);
                Assert.True(RunUntil(() => weapons.rightDot.anchoredPosition.x == 690f, 5f), "gunner's mark at " + weapons.rightDot.anchoredPosition);
                Assert.Equal(-152f, weapons.leftDot.anchoredPosition.x);

                // The gamepad's left trigger fires a missile: spawned here, sent to the crew, one less in the salvo.
                drone.Clear();
                Gamepads.Tap(pad.leftTrigger);
                Received shot = drone.WaitFor("shoot", 5f, DroneClient.Public);
                Assert.NotNull(shot);
                Assert.Equal(1, shot.Data.GetInt("weaponType"));
                Assert.Equal("1", Part<Text>(weapons, "missileSalvoText").text);
                Weapon missile = Shots(WeaponType.Missile).Single();

                // The gunner's flare, fired on the gunner's client, is spawned here too.
                ISFSObject flare = new SFSObject();
                foreach (string k in new[] { "px", "py", "pz", "vx", "vy" }) flare.PutFloat(k, 0f);
                flare.PutFloat("vz", 1f);
                flare.PutInt("targetobjectId", -1);
                flare.PutInt("weaponType", 2);
                drone.SendPublic("shoot", flare);
                Assert.True(RunUntil(() => Shots(WeaponType.Flare).Length == 1, 5f), "no flare spawned");

                // The missile hits the defence: its health drops by the missile's damage, shared with the room.
                ARObject defence = Find<ARObject>();
                missile.SendMessage("OnCollisionEnter", Hit(defence.GetComponent<Collider>()));
                Received health = drone.WaitFor("ARHealth", 5f, DroneClient.Public);
                Assert.Equal(90, health.Data.GetInt("health"));
                Assert.Equal(4, health.Data.GetInt("objectID"));
                Assert.True(RunUntil(() => !missile, 2f), "the missile is still flying");

                // The crew's next hit destroys it.
                ISFSObject finished = new SFSObject();
                finished.PutInt("health", -1);
                finished.PutInt("objectID", 4);
                drone.SendPublic("ARHealth", finished);
                Assert.True(RunUntil(() => !defence, 5f), "the defence is still there");

                // The time runs out: the race ends as failed, the destroyed defence counted.
                ISFSObject timer = new SFSObject();
                timer.PutInt("seconds", 0);
                drone.SendExtension("timer", timer);
                Received end = drone.WaitFor("emission", 5f, DroneClient.Public);
                Assert.NotNull(end);
                Assert.Equal(new[] { 2, 1, 1 }, new[] { end.Data.GetInt("status"), end.Data.GetInt("defenceDes"), end.Data.GetInt("defenceCount") });
                Assert.Equal(2, drone.WaitFor("$Unity.endofmission", 5f, DroneClient.Extension).Data.GetInt("mSc"));
                Assert.Equal("FAILED - TIMEOUT", RaceEndResults.Instance.status.text);
                Assert.Equal("1/1", RaceEndResults.Instance.attackScore.text);
                Assert.True(GameStateManager.instace.isMissionCompleted);
                AssertNoErrors();
            }
            finally
            {
                Gamepads.Disconnect(pad);
            }
        }

        [Fact]
        public void PilotCockpitUIDoesTheRaceJobsInItsOwnSceneEachMessageOnce()
        {
            // The race pilot in the mission room; the all-in-one cockpit screen is its scene's only race component.
            DroneClient drone = JoinMission("1006");
            UnityEngine.SceneManagement.SceneManager.LoadScene("PilotCockpit");
            Assert.True(RunUntilScene("PilotCockpit", 5f));
            PilotCockpitUI cockpit = PilotCockpitUI.instance;
            Assert.NotNull(cockpit);

            // The main pilot's first preset goes to the room once the presets are loaded.
            Assert.NotNull(drone.WaitFor("preset_change", 5f, DroneClient.Public));

            // Shields: the shared state shows, and the main pilot's repair is sent once per step.
            drone.SendPublic("DroneState", Shields(1, 0.5, 1, 1));
            Transform back = cockpit.transform.Find("sheildBackCollect");
            Assert.True(RunUntil(() => Math.Abs(back.GetComponentInChildren<UnityEngine.UI.Image>().fillAmount - 0.5f) < 0.02f, 5f));
            Assert.True(RunUntil(() => drone.All("DroneState", DroneClient.Public).Count >= 2, 4f), "no repair sent");

            // The pilot picks the flare; the time runs out: failed, with results shown.
            Do("call PilotCockpitUI.OnFlareSelected");
            Assert.Equal(2, drone.WaitFor("SelectedWeapon", 5f, DroneClient.Public).Data.GetInt("Selected"));
            ISFSObject timer = new SFSObject();
            timer.PutInt("seconds", 0);
            drone.SendExtension("timer", timer);
            Assert.Equal(2, drone.WaitFor("emission", 5f, DroneClient.Public).Data.GetInt("status"));
            Assert.Equal(2, drone.WaitFor("$Unity.endofmission", 5f, DroneClient.Extension).Data.GetInt("mSc"));
            Assert.Equal("FAILED - TIMEOUT", cockpit.raceEndResults.status.text);
            Engine.RunFor(0.5f);

            // Nothing went out twice.
            foreach (string message in new[] { "preset_change", "SelectedWeapon", "emission", "$Unity.endofmission" })
            {
                Assert.True(drone.All(message).Count == 1, message + " sent " + drone.All(message).Count + " times");
            }
            List<double> repaired = drone.All("DroneState", DroneClient.Public).Select(r => r.Data.GetDouble("bs")).ToList();
            Assert.Equal(repaired.Count, repaired.Distinct().Count());
            AssertNoErrors();
        }

        // ---- the race session ----

        /// <summary>A race code (1006 pilot, or 1007 copilot) straight into the cockpit of room 104;
        /// the drone answers the program's game state request with the given state and flies above the AR objects' altitude.</summary>
        private DroneClient JoinRace(ISFSObject gameState, string code = "1006", Action atMenu = null)
        {
            // What a fresh program run starts with (these settings are kept in statics).
            DroneSettings.freeFlight = false;
            DroneSettings.auto_repair_shields_seconds = 1;
            StartAtMenu();
            atMenu?.Invoke();
            DroneClient drone = Drone(RoomOf("1006"));
            drone.SetRoomVariables(new SFSRoomVariable("isCockpit", true) { IsPersistent = true });
            EnterPasscode(code);
            Assert.NotNull(drone.WaitFor("$Unity.gamestate", 10f, DroneClient.Extension));
            drone.SendExtension("gameState", gameState);
            Assert.True(RunUntil(() => GameStateManager.instace.virtualObject.activeSelf, 10f), "cockpit not loading");
            ISFSObject xy = Data("lng", 7.44, "lat", 46.955, "alt", 40.0);
            xy.PutInt("rId", RoomOf("1006"));
            drone.SendExtension("xy", xy);
            Assert.True(RunUntilScene("cockpit"), "cockpit not reached; now " + ActiveScene);
            Assert.True(RunUntil(() => ClientARObjectManager.instance.arParent.gameObject.activeInHierarchy, 5f), "AR objects not shown");
            return drone;
        }

        private ISFSObject rivalReport;

        /// <summary>Runs frames until done, the drone side sending rivalReport (p_xy) every half second as the server does.</summary>
        private bool RunReporting(DroneClient drone, Func<bool> done, float seconds)
        {
            double next = 0;
            return RunUntil(() =>
            {
                if (Engine.RealSeconds >= next)
                {
                    drone.SendExtension("p_xy", rivalReport);
                    next = Engine.RealSeconds + 0.5;
                }
                return done();
            }, seconds);
        }

        private static ISFSObject GameState(float front, float back, float left, float right, params ISFSObject[] drones)
        {
            ISFSObject state = new SFSObject();
            state.PutInt("rc", 0);
            state.PutFloat("fs", front);
            state.PutFloat("bs", back);
            state.PutFloat("ls", left);
            state.PutFloat("rs", right);
            state.PutBool("cmds", true);
            state.PutBool("tf", true);
            ISFSArray list = new SFSArray();
            foreach (ISFSObject d in drones) list.AddSFSObject(d);
            state.PutSFSArray("drones", list);
            return state;
        }

        private static ISFSObject Rival(int seq)
        {
            ISFSObject d = new SFSObject();
            d.PutInt("id", 900);
            d.PutInt("seq", seq);
            d.PutUtfString("nn", "Rival");
            return d;
        }

        private static ISFSObject RivalAt(int seq, double lng, double lat)
        {
            ISFSObject d = Rival(seq);
            d.PutDouble("lng", lng);
            d.PutDouble("lat", lat);
            d.PutDouble("alt", 20.0);
            d.PutDouble("rot", 90.0);
            ISFSArray pilots = new SFSArray();
            pilots.AddSFSObject(d);
            ISFSObject data = new SFSObject();
            data.PutSFSArray("pilot_xy", pilots);
            return data;
        }

        /// <summary>The drone's body as the physics engine reports it to a ring's trigger (the stand-in does not simulate collisions).</summary>
        private static Collider DroneBody()
        {
            GameObject body = new GameObject("drone body");
            body.tag = "Player";
            return body.AddComponent<SphereCollider>();
        }

        /// <summary>The fill a shield's bar shows (the RacingController's PowerUpCollect of that name).</summary>
        private static float Fill(string shield)
        {
            return RacingController.instance.transform.Find(shield).GetComponentInChildren<UnityEngine.UI.Image>().fillAmount;
        }

        private static Received WaitForShields(DroneClient drone, Func<ISFSObject, bool> match)
        {
            Received found = null;
            RunUntil(() => (found = drone.All("DroneState", DroneClient.Public).LastOrDefault(r => match(r.Data))) != null, 5f);
            Assert.True(found != null, "no such DroneState: " + string.Join(" ", drone.All("DroneState").Select(r => r.Data.ToJson())));
            return found;
        }

        private static ISFSObject Shields(double front, double back, double left, double right)
        {
            ISFSObject s = new SFSObject();
            s.PutDouble("fs", front);
            s.PutDouble("bs", back);
            s.PutDouble("ls", left);
            s.PutDouble("rs", right);
            return s;
        }

        private static ISFSObject RoomSettings(double repairSeconds)
        {
            ISFSObject s = Data("brightness_level", 1.0, "angle_above_horizon", 45.0, "angle_from_north", 0.0);
            s.PutDouble("auto_repair_shields_seconds", repairSeconds);
            return s;
        }

        /// <summary>The map's mission is the rings plus one defence silo near the take-off point.</summary>
        private void UseDefenceMission()
        {
            string maps = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "getmaps.json"));
            Server.SetReply("getmaps", maps.Replace("mission1.json", "mission_defence.json"));
        }

        /// <summary>A part of the drone (a shield side or its body) as the physics engine reports it in a contact.</summary>
        private static Collider Part(string name)
        {
            return new GameObject(name).AddComponent<BoxCollider>();
        }

        /// <summary>The contact the physics engine hands to OnCollisionEnter (the stand-in does not simulate collisions).</summary>
        private static Collision Hit(Collider other)
        {
            return (Collision)Activator.CreateInstance(typeof(Collision), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { other }, null);
        }

        /// <summary>A scene part a component holds in a serialized field (an object named after the field).</summary>
        private static T Part<T>(Component owner, string field) where T : Component
        {
            return owner.transform.Find(field).GetComponent<T>();
        }

        private static Weapon[] Shots(WeaponType type)
        {
            return UnityEngine.Object.FindObjectsOfType<Weapon>().Where(w => w.type == type).ToArray();
        }

        /// <summary>The weapon levels with the missile and flare salvo loading times given (seconds).</summary>
        private static string WeaponLevels(int missileSeconds, int flareSeconds)
        {
            JsonNode levels = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "weaponslevelsettings.json")));
            foreach (JsonNode weapon in levels["info"].AsArray())
            {
                string name = weapon["name"].GetValue<string>();
                if (name == "Missile") weapon["levels"][0]["salvo_loading_time"] = missileSeconds;
                if (name == "Flare") weapon["levels"][0]["salvo_loading_time"] = flareSeconds;
            }
            return levels.ToJsonString();
        }

        private static T[] Rows<T>(Transform parent) where T : Component
        {
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<T>()).Where(c => c != null).ToArray();
        }
    }
}
