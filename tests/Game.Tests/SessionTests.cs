/*
 * Drives the program from its menu against a private test server and drone clients. It checks the
 * version gate, the resource test, passcode, crew and replay joins, session end, and the
 * keep-alive reconnect. Each test sets server replies with Server.SetReply before the menu opens,
 * sends commands with Do, and waits on conditions with RunUntil, each bounded by a number of
 * seconds. It then checks what the menu shows and which users the server holds. JoinMission and
 * JoinCockpit return a drone client already in the pilot's room, whose messages can be awaited or
 * sent, and most tests end with AssertNoErrors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GameServer;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SessionTests : SessionTest
    {
        /// <summary>
        /// Looked up on every read rather than cached, so it reaches whatever MainMenu exists at
        /// that moment, including after a return to the menu scene.
        /// </summary>
        private static MainMenu Menu => Find<MainMenu>();

        /// <summary>
        /// Every refusal and server message below is asserted against this label, so the expected
        /// strings must match it exactly, trailing spaces included.
        /// </summary>
        private static string Status => Menu.connectingStatus.text;

        // ---------------- version gate ----------------

        [Fact]
        public void AVersionFlaggedByTheServerBlocksWithItsMessage()
        {
            UsePrivateServer();
            // Flag 1 with a message is expected to become the status while the version check panel
            // stays up.
            Server.SetReply("clientversion", "{\"flag\":1,\"msg\":\"Please install the new version\"}");
            OpenMenu();

            Assert.True(RunUntil(() => Status == "Please install the new version", 5f), Status);
            Assert.True(Menu.versionCheckObject.activeSelf);
            // A passcode submitted while blocked must neither show loading nor log anyone in, as
            // the checks below prove.
            Do("set MainMenu.passcodeInput 1001");
            Do("call MainMenu.OnSubmitClicked");
            // Half a second of engine time gives a wrongly accepted submit the chance to show
            // itself before the negative checks run.
            Engine.RunFor(0.5f);
            Assert.False(Menu.loadingObject.activeSelf);
            Assert.Equal("Please install the new version", Status);
            Assert.Empty(Server.Users);
            AssertNoErrors();
        }

        [Fact]
        public void APassedVersionCheckOpensTheResourceTestThenThePasscodeEntry()
        {
            OpenMenu();
            // With the default replies the version passes, shown by the version check panel
            // closing.
            Assert.True(RunUntil(() => !Menu.versionCheckObject.activeSelf, 5f), Status);
            ResourceCheck check = Find<ResourceCheck>();
            Assert.True(check.transform.Find("ResourceCanvas").gameObject.activeSelf);
            // the bandwidth test downloads the large image from the private server
            Assert.True(RunUntil(() => check.bandwidthText.text.EndsWith("Mbps"), 10f), check.bandwidthText.text);

            // Closing the resource test brings up the main menu, and only from there does
            // EnterCodeClicked open the passcode entry.
            Do("call MainMenu.ResourceTestDoneClicked");
            Assert.False(check.transform.Find("ResourceCanvas").gameObject.activeSelf);
            Assert.True(Menu.mainmenuObject.activeSelf);
            Do("call MainMenu.EnterCodeClicked");
            Assert.True(Menu.EnterCodeObject.activeSelf);
            AssertNoErrors();
        }

        // ---------------- passcode entry ----------------

        [Fact]
        public void APasscodeJoinsTheRoomAndLoadsTheMission()
        {
            DroneClient drone = JoinMission("1001");

            // Passcode 1001 leads to room 101, both in the program's settings and in its SmartFox
            // room.
            Assert.Equal(101, DroneSettings.roomID);
            Assert.Equal(101, SmartfoxManager.instance.myRoom.Id);
            ServerUser me = ProgramUser;
            Assert.Equal("Drone", me.Zone);
            Assert.Equal(101, me.RoomId);
            // The login parameters carry the typed passcode and an rjak value of the form
            // rjak-101.
            Assert.Equal("1001", me.LoginParams.GetUtfString("passcode"));
            Assert.Equal("rjak-101", me.LoginParams.GetUtfString("rjak"));
            // The drone sees the pilot's user variables: us holds the name and the isLeft flag,
            // and vp must be set.
            User seen = drone.UserInRoom(me.Id);
            Assert.Equal("Pilot One", seen.GetVariable("us").GetSFSObjectValue().GetUtfString("name"));
            Assert.True(seen.GetVariable("us").GetSFSObjectValue().GetBool("isLeft"));
            Assert.NotNull(seen.GetVariable("vp"));
            // Loading the mission shows up as a settings_request public message reaching the
            // drone.
            Assert.NotNull(drone.WaitFor("settings_request", 5f, DroneClient.Public));
            AssertNoErrors();
        }

        [Fact]
        public void ARoomInTheCockpitLoadsTheCockpit()
        {
            DroneClient drone = JoinCockpit("1001");

            // In the cockpit the program asks for the game state through the $Unity.gamestate
            // extension request, naming its room in rId.
            Received request = drone.WaitFor("$Unity.gamestate", 5f, DroneClient.Extension);
            Assert.Equal(101, request.Data.GetInt("rId"));
            AssertNoErrors();
        }

        [Fact]
        public void AnUnknownCodeOrACodeInUseIsRefusedWithItsMessage()
        {
            StartAtMenu();
            // 9999 is unknown and 1004 is in use; both must leave the keyboard up, hide the
            // loading panel and log nobody in.
            EnterPasscode("9999");
            Assert.True(RunUntil(() => Status == "incorrect code, please try again", 5f), Status);
            Assert.True(Menu.passcodeKeyboard.activeSelf);
            Assert.False(Menu.loadingObject.activeSelf);

            EnterPasscode("1004");
            Assert.True(RunUntil(() => Status == "Sorry, your session code is currently in use.", 5f), Status);
            Assert.True(Menu.passcodeKeyboard.activeSelf);
            Assert.False(Menu.loadingObject.activeSelf);
            Assert.Empty(Server.Users);
            AssertNoErrors();
        }

        [Fact]
        public void APasscodeOnThePlayersCommandLineJoinsItsRoom()
        {
            UsePrivateServer();
            // Saved before the player starts, so the separate process can read it from the data
            // directory handed over with --data.
            PlayerPrefs.SetInt("pv", 1);
            PlayerPrefs.Save();
            string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            // The player runs as its own dotnet process with all three standard streams
            // redirected, so the test can type console commands and watch its output.
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (string arg in new[] { player, "--data", Application.persistentDataPath, "--quit-after", "30", "--passcode", "1001" })
            {
                // ArgumentList passes each entry as one argument, so a data path containing spaces
                // is not split.
                start.ArgumentList.Add(arg);
            }
            using (Process run = Process.Start(start))
            {
                try
                {
                    bool started = false;
                    // Set on the output reader's thread when the player prints its private-server
                    // line; SpinUntil polls it from the test thread.
                    run.OutputDataReceived += (sender, e) => started |= e.Data != null && e.Data.Contains("privateServerSelected 1");
                    // Standard error is read and dropped so a full pipe cannot stall the player.
                    run.ErrorDataReceived += (sender, e) => { };
                    run.BeginOutputReadLine();
                    run.BeginErrorReadLine();
                    // Wall-clock waits are used here because the player's time does not run in
                    // this test's engine.
                    Assert.True(SpinUntil(() => started, 15f), "the player did not start");
                    // the stored private server opens the settings popup at start; the user closes it
                    run.StandardInput.WriteLine("call ServerSettingsPopup.CloseClicked");
                    run.StandardInput.Flush();

                    // The passcode from the command line alone must bring a user into room 101,
                    // with no typed entry.
                    Assert.True(SpinUntil(() => Server.Users.Any(u => u.RoomId == 101), 15f), "no user joined room 101");
                    Assert.Equal("1001", Server.Users.Single(u => u.RoomId == 101).LoginParams.GetUtfString("passcode"));
                }
                finally
                {
                    // Stops a player still running after an assertion fails, so no process
                    // outlives the test.
                    if (!run.HasExited) run.Kill();
                }
            }
        }

        // ---------------- join crew and replay ----------------

        [Fact]
        public void JoinCrewReachesTheSessionRoom()
        {
            StartAtCrewMenu();
            // The first click only shows the crew welcome and records creWelcome as 1; nothing
            // connects until the second click.
            Do("call MainMenu.JoinCrewClicked");
            Assert.True(Menu.crewWelocme.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("creWelcome", 0));
            Assert.Empty(Server.Users);

            Do("call MainMenu.JoinCrewClicked");
            // A crew join logs in with passcode 3001 into room 101 and sets the crew flag before
            // the mission scene loads.
            Assert.True(RunUntil(() => Joined, 10f), Status);
            Assert.Equal(101, ProgramUser.RoomId);
            Assert.Equal("3001", ProgramUser.LoginParams.GetUtfString("passcode"));
            Assert.True(DroneSettings.isCrew);
            Assert.True(RunUntilScene("mission"), ActiveScene);
            AssertNoErrors();
        }

        [Fact]
        public void JoinCrewRefusalsShowTheirTexts()
        {
            StartAtCrewMenu();
            // Marking the welcome as seen lets each click below go straight to the join request.
            PlayerPrefs.SetInt("creWelcome", 1);
            // Each result code is paired with the exact status it must show; pressing the loading
            // menu's back button after each resets the menu for the next round.
            foreach ((int result, string text) in new[] { (3, "Check schedule for next session "), (4, "Session is full, please try again later. "), (5, "Connecting Error") })
            {
                Server.SetReply("join_crew", "{\"result\":" + result + "}");
                Do("call MainMenu.JoinCrewClicked");
                Assert.True(RunUntil(() => Status == text, 5f), Status);
                Assert.True(Menu.loadingMenuObject.activeSelf);
                Do("call MainMenu.LoadingMenuBackClicked");
            }
            // A reply the server fails to give (HTTP 500) shows the same error and the way back.
            Server.SetReply("join_crew", "{");
            Do("call MainMenu.JoinCrewClicked");
            Assert.True(RunUntil(() => Status == "Connecting Error" && Menu.loadingMenuObject.activeSelf, 5f), Status);
            Assert.Empty(Server.Users);
            AssertNoErrors();
        }

        [Fact]
        public void AReplayJoinsItsRoomAndAsksForTheFlight()
        {
            StartAtCrewMenu();
            // The drone waits in the room of passcode 1005, which is room 103, before the click so
            // it is there to receive replayFlight.
            DroneClient drone = Drone(RoomOf("1005"));
            Do("call MainMenu.ReplayStartClicked");

            Assert.True(RunUntil(() => Joined, 10f), Status);
            Assert.Equal(103, ProgramUser.RoomId);
            Received replay = drone.WaitFor("replayFlight", 5f, DroneClient.Public);
            // The replay request names flight 7, after which the program goes to the cockpit.
            Assert.Equal(7, replay.Data.GetInt("flightID"));
            Assert.True(RunUntilScene("cockpit"), ActiveScene);
            AssertNoErrors();
        }

        [Fact]
        public void NoReplayShowsItsTextAndGoesBackToTheMenu()
        {
            UsePrivateServer();
            // success 0 means no replay: the status shows its text, and the main menu is hidden,
            // then returns within 3 seconds.
            Server.SetReply("watchReplay", "{\"success\":0}");
            StartAtCrewMenu();
            Do("call MainMenu.ReplayStartClicked");
            Assert.True(RunUntil(() => Status == "No replay available currently, try again later", 5f), Status);
            Assert.False(Menu.mainmenuObject.activeSelf);
            Assert.True(RunUntil(() => Menu.mainmenuObject.activeSelf, 3f));
            Assert.Empty(Server.Users);
            AssertNoErrors();
        }

        // ---------------- session end ----------------

        [Fact]
        public void SessionEndFromTheRoomGoesBackToTheMenu()
        {
            DroneClient drone = JoinMission("1001");
            // The pilot's id is kept beforehand because ProgramUser becomes null once the server
            // drops the user.
            int me = ProgramUser.Id;
            drone.SendPublic("sessionend");

            AssertBackAtTheMenu(drone, me);
        }

        [Fact]
        public void AKickFromTheServerGoesBackToTheMenu()
        {
            DroneClient drone = JoinMission("1001");
            int me = ProgramUser.Id;
            // A kick removes the pilot from the server's side, a second way into the same return
            // path.
            Server.Kick(me);

            AssertBackAtTheMenu(drone, me);
        }

        /// <summary>
        /// Checks the full return: scene MenuPC, room and connection cleared, user type reset, the
        /// drone seeing this id exit, the server listing no pilot, and the version check passing
        /// again.
        /// </summary>
        private void AssertBackAtTheMenu(DroneClient drone, int me)
        {
            Assert.True(RunUntilScene("MenuPC"), ActiveScene);
            Assert.Null(SmartfoxManager.instance.myRoom);
            Assert.Null(SmartfoxManager.instance.sfs);
            Assert.Equal(UserType.NONE, DroneSettings.userType);
            Assert.True(RunUntil(() => drone.Received.Any(r => r.Kind == DroneClient.Exit && r.SenderId == me), 5f));
            Assert.True(RunUntil(() => ProgramUser == null, 5f));
            Assert.True(RunUntil(() => !Menu.versionCheckObject.activeSelf, 5f), Status);
            AssertNoErrors();
        }

        // ---------------- keep-alive ----------------

        [Fact]
        public void WithoutAPingFor15SecondsTheProgramReconnectsAndRejoins()
        {
            DroneClient drone = JoinMission("1001");
            SmartfoxConnectionMessage badge = Find<SmartfoxConnectionMessage>();
            // statusText is a private field, read by reflection to see the connection badge's
            // text.
            Text badgeText = (Text)typeof(SmartfoxConnectionMessage).GetField("statusText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(badge);
            Assert.Equal("connected", badgeText.text);
            // Kept to prove later that the reconnect logs in as a new user.
            int first = ProgramUser.Id;
            // A ping answered with a pong shows the keep-alive link works before the pings stop.
            drone.SendExtension("$Unity.PING");
            Assert.NotNull(drone.WaitFor("$Unity.PONG", 5f, DroneClient.Extension));
            bool disconnected = false;
            // Subscribed only after joining, so the first connection's setup cannot count as the
            // disconnect looked for.
            SmartfoxManager.onSFSDisconnect += () => disconnected = true;

            // game time runs five times faster from here: 15 s of it pass in 3 s
            Time.timeScale = 5f;
            Assert.True(RunUntil(() => disconnected, 6f));
            Assert.Equal("Reconnecting", badgeText.text);
            // The rejoin must be a different user id in the same room 101, with the drone having
            // seen the first id exit and the mission scene still loaded.
            Assert.True(RunUntil(() => ProgramUser != null && ProgramUser.Id != first && ProgramUser.RoomId == 101, 5f));
            Assert.True(RunUntil(() => badgeText.text == "connected", 5f));
            Assert.True(drone.Received.Any(r => r.Kind == DroneClient.Exit && r.SenderId == first));
            Assert.Equal("mission", ActiveScene);
            AssertNoErrors();
        }

        [Fact]
        public void ALostConnectionShowsReconnecting()
        {
            JoinMission("1001");
            SmartfoxConnectionMessage badge = Find<SmartfoxConnectionMessage>();
            Text badgeText = (Text)typeof(SmartfoxConnectionMessage).GetField("statusText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(badge);
            // Disposing the server drops the connection without any kick or session end; the badge
            // must switch to Reconnecting while the mission scene stays.
            Server.Dispose();

            Assert.True(RunUntil(() => badgeText.text == "Reconnecting", 5f), badgeText.text);
            Assert.Equal("mission", ActiveScene);
            AssertNoErrors();
        }

        // The main menu (version passed, resource test closed), where join crew and replay are.
        private void StartAtCrewMenu()
        {
            OpenMainMenu();
            Assert.True(Menu.mainmenuObject.activeSelf);
        }

        /// <summary>
        /// Polls every 20 ms on the real clock, independent of engine time, and returns true as
        /// soon as the condition holds or false once more than the given seconds have passed. The
        /// condition is tested before the timeout, so one already true returns at once, even for 0
        /// seconds.
        /// </summary>
        private static bool SpinUntil(Func<bool> condition, float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }
    }
}
