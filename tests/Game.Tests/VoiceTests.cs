/*
 * Exercises voice in three ways through the SessionTest helpers, where extra DroneClient logins
 * stand in for crew members, the pilot side or a remote voice peer. The first two tests join a
 * mission room. One sends room voice packets built by Audio and watches DissonanceComms players
 * appear, speak and leave. The other checks which microphone frames the program lets out under
 * push-to-talk and the crew-voice switch. The last test loads the standalone client scene on its
 * own and checks commands and telemetry. It then exchanges voice-engine packets, built by Packet
 * and wrapped by Wrap, in both directions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Dissonance;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Voice between crew members through the room, its gates (crew-voice switch, push-to-talk), and the
    /// standalone voice and command client.</summary>
    public class VoiceTests : SessionTest
    {
        // A voice packet as the program's voice network sends it: speaking flag, session, sequence, time, frame.
        private static ISFSObject Audio(int userId, uint session, uint sequence, byte[] frame)
        {
            // The header is 17 bytes: a speaking flag of 1 at index 0, the session at 1 to 4, the
            // sequence at 5 to 8 and the send time as an 8-byte DateTime.ToBinary at 9 to 16. The
            // frame follows, so a 4-byte frame gives a 21-byte buffer. BitConverter writes in the
            // machine's byte order.
            byte[] buf = new byte[17 + frame.Length];
            buf[0] = 1;
            BitConverter.GetBytes(session).CopyTo(buf, 1);
            BitConverter.GetBytes(sequence).CopyTo(buf, 5);
            BitConverter.GetBytes(DateTime.UtcNow.ToBinary()).CopyTo(buf, 9);
            frame.CopyTo(buf, 17);
            ISFSObject sfso = new SFSObject();
            sfso.PutByteArray("da", new ByteArray(buf));
            // The sequence goes in twice, inside the buffer and as "co", and "uId" names the
            // sender whose id the program turns into a voice player name.
            sfso.PutInt("co", (int)sequence);
            sfso.PutInt("uId", userId);
            sfso.PutByte("c", 1);
            return sfso;
        }

        /// <summary>
        /// DissonanceComms is looked up through Find on each access, not kept.
        /// </summary>
        private static DissonanceComms Comms => Find<DissonanceComms>();

        [Fact]
        public void ACrewMembersVoiceIsHeardUntilAnotherSpeaksOrTheyFallSilentOrLeave()
        {
            JoinMission("1001");
            DroneClient a = Drone(RoomOf("1001"), "crewA", CrewTests.CrewInfo("Crew A"));
            DroneClient b = Drone(RoomOf("1001"), "crewB", CrewTests.CrewInfo("Crew B"));
            byte[] frameA = { 10, 20, 30, 40 };
            byte[] frameB = { 50, 60, 70 };

            a.SendExtension("$Udp.au", Audio(a.Id, 1, 0, frameA));
            // Voice players are keyed by the sender's SmartFox user id as a string.
            Assert.True(RunUntil(() => Comms.FindPlayer(a.Id.ToString())?.IsSpeaking == true, 5f));
            VoicePlayerState playerA = Comms.FindPlayer(a.Id.ToString());
            Assert.Equal(frameA, Voice.Frames(playerA).Last());

            // another crew member starts speaking: the one speaking before stops
            a.SendExtension("$Udp.au", Audio(a.Id, 1, 1, frameA));
            // The count of 2 shows that A's second packet (sequence 1) landed before B starts, so
            // A was still speaking when B took over.
            Assert.True(RunUntil(() => Voice.Frames(playerA).Count == 2, 5f));
            b.SendExtension("$Udp.au", Audio(b.Id, 1, 0, frameB));
            Assert.True(RunUntil(() => Comms.FindPlayer(b.Id.ToString())?.IsSpeaking == true, 5f));
            VoicePlayerState playerB = Comms.FindPlayer(b.Id.ToString());
            Assert.False(playerA.IsSpeaking);
            Assert.Equal(frameB, Voice.Frames(playerB).Last());

            // no more packets: silent
            Assert.True(RunUntil(() => !playerB.IsSpeaking, 3f));

            // leaving the room disconnects the player
            b.Dispose();
            // Disposing B's client takes its login out of the room, and only B's voice player must
            // go; A's stays.
            Assert.True(RunUntil(() => Comms.FindPlayer(b.Id.ToString()) == null, 5f));
            Assert.NotNull(Comms.FindPlayer(a.Id.ToString()));
            AssertNoErrors();
        }

        [Fact]
        public void TheCrewVoiceSwitchAndPushToTalkGateWhatTheMicSends()
        {
            DroneClient admin = JoinMission("3001");
            int me = ProgramUser.Id;
            byte[] frame = { 1, 2, 3, 4, 5 };
            // The gates are tested only after the program has been in the room for more than 1.2
            // s.
            Assert.True(RunUntil(() => SmartfoxManager.instance.roomJoinTime > 1.2f, 5f));
            Assert.True(DroneSettings.isPushToTalk);

            // push-to-talk not held: nothing goes out
            Voice.Speak(Comms, frame);
            // The short 0.5 s wait returns null when no voice packet arrived in that time.
            Assert.Null(admin.WaitFor("$Udp.au", 0.5f, DroneClient.Extension));

            // held: the mic opens and the crew is told
            Engine.SetKey(KeyCode.LeftControl, true);
            Assert.NotNull(admin.WaitFor("pushtotalk", 5f, DroneClient.Public));
            Assert.True(DroneSettings.micEnabled);

            // crew voice switched off by the pilot: still nothing
            ISFSObject off = new SFSObject();
            off.PutUtfString("code", "");
            off.PutBool("enabled", false);
            admin.SendPublic("CrewVoice", off);
            Assert.True(RunUntil(() => !DroneSettings.canSpeak, 5f));
            Voice.Speak(Comms, frame);
            Assert.Null(admin.WaitFor("$Udp.au", 0.5f, DroneClient.Extension));

            // switched on: the frame reaches the room
            ISFSObject on = new SFSObject();
            on.PutUtfString("code", "");
            on.PutBool("enabled", true);
            admin.SendPublic("CrewVoice", on);
            Assert.True(RunUntil(() => DroneSettings.canSpeak, 5f));
            Voice.Speak(Comms, frame);
            // Both gates are open now: the key is held and crew voice is enabled.
            Received sent = admin.WaitFor("$Udp.au", 5f, DroneClient.Extension);
            Assert.NotNull(sent);
            Assert.Equal(me, sent.Data.GetInt("uId"));
            byte[] da = sent.Data.GetByteArray("da").Bytes;
            // A 5-byte frame gives 17 + 5 = 22 bytes, the same header layout Audio builds, and the
            // frame follows the header unchanged.
            Assert.Equal(17 + frame.Length, da.Length);
            Assert.Equal(frame, da.Skip(17).ToArray());

            // released: closed again
            Engine.SetKey(KeyCode.LeftControl, false);
            Assert.True(RunUntil(() => !DroneSettings.micEnabled, 5f));
            // Older messages are dropped so a packet received before the release cannot satisfy
            // the null check below.
            admin.Clear();
            Voice.Speak(Comms, frame);
            Assert.Null(admin.WaitFor("$Udp.au", 0.5f, DroneClient.Extension));
            AssertNoErrors();
        }

        // ---------------- the standalone voice and command client ----------------

        private const byte ToServer = 173;
        /// <summary>
        /// Direction codes placed in the "code" field by Wrap: peers send ToServer and the host
        /// answers with ToClient.
        /// </summary>
        private const byte ToClient = 174;

        // The voice engine's packets, as a peer on another machine sends them: marker, type, then the fields.
        private static byte[] Packet(byte type, Action<BinaryWriter> body)
        {
            // Layout: the 0xD5 marker, the type byte, then the body. BinaryWriter prefixes strings
            // with their UTF-8 length, and ToArray still works after the using block closes the
            // stream.
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(stream, Encoding.UTF8))
            {
                w.Write((byte)0xD5);
                w.Write(type);
                body(w);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Type 1 packet: the peer's name followed by the fields given here.
        /// </summary>
        private static byte[] Handshake(string name) => Packet(1, w =>
        {
            w.Write(name);
            w.Write((byte)1);
            w.Write(960u);
            w.Write(48000);
        });

        /// <summary>
        /// Type 5 packet: name, channel type, channel name, sequence, then the frame length as a
        /// 4-byte int directly before the frame bytes.
        /// </summary>
        private static byte[] VoiceFrame(string name, uint sequence, byte[] frame) => Packet(5, w =>
        {
            w.Write(name);
            w.Write((byte)ChannelType.Room);
            w.Write("Global");
            w.Write(sequence);
            w.Write(frame.Length);
            w.Write(frame);
        });

        /// <summary>
        /// The raw packet travels in "da", with the direction code and the sending peer's user id
        /// beside it.
        /// </summary>
        private static ISFSObject Wrap(DroneClient peer, byte code, byte[] packet)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutByteArray("da", new ByteArray(packet));
            sfso.PutInt("code", code);
            sfso.PutInt("sfsUserId", peer.Id);
            return sfso;
        }

        [Fact]
        public void TheVoiceAndCommandClientJoinsItsRoomCarriesVoiceAndCommandsAndShowsTelemetry()
        {
            UsePrivateServer();
            DroneClient drone = Drone(5);
            Scenes.Load("VoiceCommandClient");
            SmartfoxDissonanace client = Find<SmartfoxDissonanace>();
            // the setting points at this machine; the test's server listens on its own port
            typeof(SmartfoxDissonanace).GetField("Host", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, Server.Host);

            Assert.True(RunUntil(() => client.myRoom != null, 10f), "room not joined");
            Assert.Equal(5, client.myRoom.Id);
            // The client logged in with passcode 1001.
            Assert.Equal("1001", Server.Users.Single(u => u.Id == client.myID).LoginParams.GetUtfString("passcode"));

            // drone commands
            Do("call SmartfoxDissonanace.SendLandCommand");
            Assert.NotNull(drone.WaitFor("t0", 5f, DroneClient.Public));
            Do("call SmartfoxDissonanace.SendSpeed 25");
            // The list must show 25 and no longer show 50, so an old selection left on screen
            // fails the check.
            Assert.True(RunUntil(() => Show("ButtonToggleList").Contains("25 | 25") && !Show("ButtonToggleList").Contains("50 | 50"), 5f), Show("ButtonToggleList"));
            // A speed set from the drone side must replace the client's own choice of 25.
            drone.SendPublic("SV", Int("set_custom_speed", 100));
            Assert.True(RunUntil(() => Show("ButtonToggleList").Contains("100 | 100") && !Show("ButtonToggleList").Contains("25 | 25"), 5f), Show("ButtonToggleList"));

            // telemetry
            ISFSObject xy = new SFSObject();
            xy.PutDouble("x", 12);
            xy.PutDouble("y", -3);
            xy.PutDouble("a", 42.7);
            drone.SendExtension("xy", xy);
            ISFSObject speed = new SFSObject();
            speed.PutDouble("speed", 8.2);
            drone.SendExtension("s_xyz", speed);
            ISFSObject battery = new SFSObject();
            battery.PutInt("battery_charge", 77);
            drone.SendPublic("bc", battery);
            DroneUIManager ui = Find<DroneUIManager>();
            string Text(string field) => ((TMPro.TMP_Text)typeof(DroneUIManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui)).text;
            Assert.True(RunUntil(() => Text("batteryText") == "77%", 5f));
            // Altitude 42.7 shows as "42" and speed 8.2 as "8", so the fraction is dropped, not
            // rounded (rounding would give 43).
            Assert.Equal("42", Text("altitudeText"));
            Assert.Equal("8", Text("speedText"));

            // voice: the main pilot's client hosts the voice session; the drone plays a peer that joins it
            DissonanceComms comms = client.commsNetwork.GetComponent<DissonanceComms>();
            // The handshake is sent only once the client has become the voice host, and the
            // drone's old messages are cleared so the wait sees only the reply.
            Assert.True(RunUntil(() => client.commsNetwork.Mode == Dissonance.Networking.NetworkMode.Host, 5f));
            drone.Clear();
            drone.SendExtension("$Udp.au", Wrap(drone, ToServer, Handshake("peer")));
            // the host answers the peer alone
            Received answer = drone.WaitFor("audiop", 5f, DroneClient.Private);
            Assert.NotNull(answer);
            // The reply is private to the peer, marked ToClient, and carries the client's own id
            // as sender.
            Assert.Equal(ToClient, answer.Data.GetInt("code"));
            Assert.Equal(client.myID, answer.Data.GetInt("sfsUserId"));

            byte[] heard = { 9, 8, 7, 6 };
            drone.SendExtension("$Udp.au", Wrap(drone, ToServer, VoiceFrame("peer", 0, heard)));
            Assert.True(RunUntil(() => comms.FindPlayer("peer")?.IsSpeaking == true, 5f));
            Assert.Equal(heard, Voice.Frames(comms.FindPlayer("peer")).Last());

            drone.Clear();
            byte[] said = { 1, 3, 5, 7, 9 };
            Voice.Speak(comms, said);
            Received voice = null;
            Assert.True(RunUntil(() =>
            {
                // Only private packets whose type byte (index 1) is 5, a voice frame, are taken;
                // the length check keeps index 1 in range.
                voice = drone.All("audiop", DroneClient.Private).FirstOrDefault(r => r.Data.GetByteArray("da").Bytes.Length > 1 && r.Data.GetByteArray("da").Bytes[1] == 5);
                return voice != null;
            }, 5f));
            byte[] packet = voice.Data.GetByteArray("da").Bytes;
            Assert.Equal(ToClient, voice.Data.GetInt("code"));
            // With said = 5 bytes, the frame fills the last 5 bytes and the 4 bytes before them
            // read 5, as VoiceFrame lays them out.
            Assert.Equal(said, packet.Skip(packet.Length - said.Length).ToArray());
            Assert.Equal(said.Length, BitConverter.ToInt32(packet, packet.Length - said.Length - 4));

            // not the main pilot: the client joins the drone's voice session, which answers it alone
            DroneSettings.isMainPilot = false;
            Received request = null;
            Assert.True(RunUntil(() => (request = drone.All("$Udp.au", DroneClient.Extension).LastOrDefault(r => r.Data.GetInt("code") == ToServer)) != null, 5f));
            Assert.Equal(1, request.Data.GetByteArray("da").Bytes[1]);
            // The drone answers privately with a type 2 packet as host, then with a voice frame
            // named "host", which makes that player speak.
            drone.Sfs.Send(new PrivateMessageRequest("audiop", client.myID, Wrap(drone, ToClient, Packet(2, w =>
            {
                w.Write(1);
                w.Write("host");
                w.Write((byte)1);
                w.Write(960u);
                w.Write(48000);
            }))));
            drone.Sfs.Send(new PrivateMessageRequest("audiop", client.myID, Wrap(drone, ToClient, VoiceFrame("host", 0, heard))));
            Assert.True(RunUntil(() => comms.FindPlayer("host")?.IsSpeaking == true, 5f));
            AssertNoErrors();
        }
    }
}
