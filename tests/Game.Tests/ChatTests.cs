/*
 * Drives a joined session from outside and checks what the audience sees. A drone client sends
 * comments, reactions, a chat channel name, seat counts and relayed chat lines through the room,
 * and RunUntil waits for the scene's objects to show them. The chat-channel test plays both ends
 * of the IRC link: the test server logs each line the program sends as "nick: line", and a Viewer
 * socket speaks as a chat user. Private fields of scene components are read by reflection through
 * Field, and every test ends with AssertNoErrors.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using Sfs2X.Entities.Data;
using TMPro;
using TwitchChat;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The audience side: live comments and reactions, the session's chat channel, votes, emotes, hand
    /// raises, seat counts and the user list.</summary>
    public class ChatTests : SessionTest
    {
        /// <summary>
        /// Looks up an instance field by name, public or not, on the owner's runtime type, and
        /// casts its value. A private field declared on a base class is not found. A wrong name
        /// makes GetField return null, and the GetValue call then throws, so a renamed field fails
        /// the test loudly.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        // ---------------- live comments and reactions ----------------

        private static ISFSObject Reactions(int angry, int like, int wow)
        {
            // All eight reaction keys are written, with only angry, like and wow able to be
            // non-zero. The test expects a panel to show an icon only for a kind whose count is
            // above zero.
            ISFSObject r = new SFSObject();
            r.PutInt("reactions_angry", angry);
            r.PutInt("reactions_haha", 0);
            r.PutInt("reactions_like", like);
            r.PutInt("reactions_love", 0);
            r.PutInt("reactions_pride", 0);
            r.PutInt("reactions_sad", 0);
            r.PutInt("reactions_thankful", 0);
            r.PutInt("reactions_wow", wow);
            return r;
        }

        [Fact]
        public void CommentsAndReactionsShowInEachSeatsPanel()
        {
            DroneClient drone = JoinCockpit("1001");
            LiveCommentsManager comments = Find<LiveCommentsManager>();
            ISFSObject cmt = new SFSObject();
            cmt.PutUtfString("from", "Ann");
            cmt.PutUtfString("message", "what a view");
            // The first comment goes out as an extension message and the second as a public
            // message, so both paths are expected to reach the panels.
            drone.SendExtension("CMT", cmt);
            // StartsWith is used because older lines follow the newest one. The sender is expected
            // in bold, followed by the message.
            Assert.True(RunUntil(() => comments.leftSeat.chatText.text.StartsWith("<b>Ann:</b> what a view"), 5f));
            // The right seat is checked without waiting, so both panels are expected to be updated
            // in the same pass.
            Assert.StartsWith("<b>Ann:</b> what a view", comments.rightSeat.chatText.text);

            cmt.PutUtfString("from", "Bob");
            cmt.PutUtfString("message", "higher!");
            drone.SendPublic("CMT", cmt);
            // Bob's line comes first, with a newline before Ann's, so each panel lists the newest
            // comment on top.
            Assert.True(RunUntil(() => comments.leftSeat.chatText.text.StartsWith("<b>Bob:</b> higher!\n<b>Ann:</b>"), 5f));

            drone.SendExtension("RET", Reactions(1, 0, 3));
            // The right seat's like icon turning off marks the reaction message as handled. Angry
            // 1 and wow 3 should show, and like 0 should not.
            Assert.True(RunUntil(() => !comments.rightSeat.likeObject.activeSelf, 5f));
            foreach (LiveComments seat in new[] { comments.leftSeat, comments.rightSeat })
            {
                Assert.True(seat.angryObject.activeSelf);
                Assert.True(seat.wowObject.activeSelf);
                Assert.False(seat.likeObject.activeSelf);
                // The reaction animation keeps its own icon objects in private fields. They must
                // follow the same counts as the panel icons.
                Assert.True(Field<GameObject>(seat.reactionAnimation, "angryObject").activeSelf);
                Assert.False(Field<GameObject>(seat.reactionAnimation, "likeObject").activeSelf);
            }
            // This time the counts go the other way: angry 0 and like 2, sent on the public path.
            // The icons flip to match.
            drone.SendPublic("RET", Reactions(0, 2, 0));
            Assert.True(RunUntil(() => comments.leftSeat.likeObject.activeSelf, 5f));
            Assert.False(comments.leftSeat.angryObject.activeSelf);
            Assert.True(Field<GameObject>(comments.rightSeat.reactionAnimation, "likeObject").activeSelf);
            AssertNoErrors();
        }

        // ---------------- chat channel ----------------

        private static TwitchChatManager Chat => Field<TwitchChatManager>(GameStateManager.instace, "twitchChatClient");

        // The scene points the chat client at this machine; the test's server listens on its own port.
        private void UseTestChatPort()
        {
            // Both the 3D and the 2D chat client get the test server's port. The test calls this
            // before sending the channel name, so whichever client connects reaches the test
            // server.
            foreach (string field in new[] { "twitchChatClient", "twitchChatClient2d" })
            {
                TwitchChatManager chat = Field<TwitchChatManager>(GameStateManager.instace, field);
                typeof(TwitchChatManager).GetField("ircPort", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chat, Server.IrcPort);
            }
        }

        /// <summary>
        /// A raw TCP client that talks IRC to the test server as another chat user. Dispose closes
        /// the socket.
        /// </summary>
        private sealed class Viewer : IDisposable
        {
            private readonly TcpClient client;
            private readonly StreamWriter writer;

            public Viewer(int port, string nick, string channel)
            {
                client = new TcpClient("127.0.0.1", port);
                // AutoFlush sends each WriteLine at once. Without it, the lines would stay in the
                // writer's buffer and the server would never see them.
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.WriteLine("NICK " + nick);
                writer.WriteLine("JOIN #" + channel);
            }

            /// <summary>
            /// The colon marks the trailing IRC parameter, so spaces in the text are kept.
            /// </summary>
            public void Say(string channel, string text) => writer.WriteLine("PRIVMSG #" + channel + " :" + text);

            public void Dispose() => client.Close();
        }

        /// <summary>
        /// Returns the text of each child under the chat manager's parentTransform, in child order,
        /// one TMP_Text per shown line.
        /// </summary>
        private string[] ChatLines() => Field<Transform>(Chat, "parentTransform").Cast<Transform>().Select(t => t.GetComponent<TMP_Text>().text).ToArray();

        [Fact]
        public void TheSessionsChannelIsJoinedItsLinesShowWithTheirSenderAndTheMainPilotRelaysThem()
        {
            DroneClient drone = JoinMission("1001");
            UseTestChatPort();
            ISFSObject channel = new SFSObject();
            channel.PutUtfString("twitchchannelname", "dronechan");
            // The channel name alone should make the program join that channel. The failure
            // message dumps every line the server logged.
            drone.SendPublic("chatchannel", channel);
            Assert.True(RunUntil(() => Server.IrcReceived.Contains("justinfan12345: JOIN #dronechan"), 5f), string.Join("\n", Server.IrcReceived));
            // This is checked without waiting, so the tags capability request must arrive no later
            // than the join.
            Assert.Contains("justinfan12345: CAP REQ :twitch.tv/tags", Server.IrcReceived);

            using (Viewer viewer = new Viewer(Server.IrcPort, "viewer1", "dronechan"))
            {
                viewer.Say("dronechan", "hello drone");
                Assert.True(RunUntil(() => ChatLines().Length == 1, 5f));
                // The line shows the sender in a colour tag, then the message text.
                Assert.Equal("<color=#3391B7ff>viewer1:</color> hello drone", ChatLines()[0]);
                Received relay = drone.WaitFor("TCHAT", 5f, DroneClient.Public);
                Assert.NotNull(relay);
                // The main pilot forwards the raw IRC line as a public TCHAT message. EndsWith is
                // used because the raw prefix before PRIVMSG is not fixed by the test.
                Assert.EndsWith("PRIVMSG #dronechan :hello drone", relay.Data.GetUtfString("msg"));

                // the chat server's ping is answered
                Server.IrcPing();
                // The server's PING must be answered with a PONG carrying the same server name.
                Assert.True(RunUntil(() => Server.IrcReceived.Contains("justinfan12345: PONG :tmi.twitch.tv"), 5f));

                // lines that come in together all show; 15 lines are kept
                for (int i = 2; i <= 17; i++)
                {
                    viewer.Say("dronechan", "line " + i);
                }
                // no frame runs while they come in
                System.Threading.Thread.Sleep(300);
                Assert.True(RunUntil(() => ChatLines().LastOrDefault() == "<color=#3391B7ff>viewer1:</color> line 17", 5f));
                Engine.Frame();
                Assert.Equal(15, ChatLines().Length);
                Assert.Equal("<color=#3391B7ff>viewer1:</color> line 3", ChatLines()[0]);
            }

            // another channel: the first is left
            channel.PutUtfString("twitchchannelname", "otherchan");
            // Naming a new channel should leave the old one and join the new one.
            drone.SendPublic("chatchannel", channel);
            // the old connection's PART and the new one's JOIN reach the server on two connections, in either order
            Assert.True(RunUntil(() => Server.IrcReceived.Contains("justinfan12345: JOIN #otherchan") && Server.IrcReceived.Contains("justinfan12345: PART #dronechan"), 5f), string.Join("\n", Server.IrcReceived));
            AssertNoErrors();
        }

        [Fact]
        public void AReplayRoomShowsTheRelayedChatLines()
        {
            // The drone client is placed in room 1005 before the passcode is entered. That room is
            // expected to be a replay room.
            UsePrivateServer();
            StartAtMenu();
            DroneClient drone = Drone(RoomOf("1005"));
            EnterPasscode("1005");
            Assert.True(RunUntil(() => Joined, 10f));
            Assert.True(DroneSettings.isReplayRoom);
            ISFSObject line = new SFSObject();
            // This is a raw IRC line with tags. The screen should show the display-name Pilot7
            // rather than the lowercase nick from the prefix.
            line.PutUtfString("msg", "@badge-info=;display-name=Pilot7;emotes=;user-type= :pilot7!pilot7@pilot7.tmi.twitch.tv PRIVMSG #dronechan :great landing");
            drone.SendPublic("TCHAT", line);
            Assert.True(RunUntil(() => ChatLines().Length == 1, 5f));
            Assert.Equal("<color=#3391B7ff>Pilot7:</color> great landing", ChatLines()[0]);
            // Show is expected to list the line exactly once on screen.
            Assert.Single(Show().Split('\n'), l => l.Contains("great landing"));
            AssertNoErrors();
        }

        // ---------------- audience ----------------

        [Fact]
        public void VotesEmotesHandRaisesCountsAndTheUserListFollowTheSession()
        {
            DroneClient admin = JoinCockpit("1001");
            TourInteractiveEvents audience = Find<TourInteractiveEvents>();
            Button tour3 = Field<Button>(audience, "tour3");
            // The vote button stays disabled until the admin sends audienceStart.
            Assert.False(tour3.interactable);

            admin.SendPublic("audienceStart");
            Assert.True(RunUntil(() => tour3.interactable, 5f));
            Do("call TourInteractiveEvents.Tour3Clicked");
            // A vote goes to the admin as $Admin.TwitchFeedBack, with the button's name, the
            // pilot's name and the room id 101. Afterwards the button is disabled and the
            // selection marker shows.
            Received vote = admin.WaitFor("$Admin.TwitchFeedBack", 5f, DroneClient.Extension);
            Assert.NotNull(vote);
            ISFSObject request = vote.Data.GetSFSObject("requestData");
            Assert.Equal("tour3", request.GetUtfString("ret"));
            Assert.Equal(DroneSettings.pilotName, request.GetUtfString("twN"));
            Assert.Equal(101, request.GetInt("srId"));
            Assert.False(tour3.interactable);
            Assert.True(Field<RectTransform>(audience, "selectedTransform").gameObject.activeSelf);

            Do("call TourInteractiveEvents.HappyClicked");
            Received emote = admin.WaitFor("$Admin.TwitchEmo", 5f, DroneClient.Extension);
            Assert.Equal("ha", emote.Data.GetSFSObject("requestData").GetUtfString("ret"));

            // HandRaiseClicked toggles. The first click sends handraising with the room id and
            // code, and the second sends handraising_clear.
            Do("call TourInteractiveEvents.HandRaiseClicked");
            Received hand = admin.WaitFor("$Unity.handraising", 5f, DroneClient.Extension);
            Assert.Equal(101, hand.Data.GetInt("rId"));
            Assert.Equal("1001", hand.Data.GetUtfString("code"));
            Do("call TourInteractiveEvents.HandRaiseClicked");
            Assert.NotNull(admin.WaitFor("$Unity.handraising_clear", 5f, DroneClient.Extension));

            // The crew count is expected to be privateCrewCnt + crewCnt: 1 + 2 shows "3". The
            // voice count comes from unmutedCnt, 3.
            ISFSObject counts = Data("privateCrewCnt", 1, "crewCnt", 2, "observerCnt", 5, "unmutedCnt", 3, "handRaiseCnt", 4);
            admin.SendPublic("cockpitSeatsCount", counts);
            HandRaiseCounts shown = Find<HandRaiseCounts>();
            Assert.True(RunUntil(() => Field<TMP_Text>(shown, "crewCountText").text == "3", 5f));
            Assert.Equal("5", Field<TMP_Text>(shown, "observerCountText").text);
            Assert.Equal("3", Field<TMP_Text>(shown, "activeVoiceCountText").text);
            Assert.Equal("4", Field<TMP_Text>(shown, "handRaiseCountText").text);

            UserList users = Find<UserList>();
            Transform list = Field<Transform>(users, "parentTransform");
            // Collects the names on active rows only, skipping null children, so a hidden or
            // removed row doesn't count.
            string[] Names() => list.Cast<Transform>().Where(t => t != null && t.gameObject.activeSelf).Select(t => t.GetComponent<UserListItem>().userName.text).ToArray();
            Assert.Contains(DroneSettings.pilotName, Names());
            // A second client joining with crew info should add its name to the list. Disposing it
            // should remove the name.
            DroneClient viewer = Drone(RoomOf("1001"), "viewer", CrewTests.CrewInfo("Viewer Nine"));
            Assert.True(RunUntil(() => Names().Contains("Viewer Nine"), 5f));
            viewer.Dispose();
            Assert.True(RunUntil(() => !Names().Contains("Viewer Nine"), 5f));
            AssertNoErrors();
        }
    }
}
