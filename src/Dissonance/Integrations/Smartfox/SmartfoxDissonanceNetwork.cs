/*
 * Carries Dissonance voice over Smartfox without Dissonance's client/server layer, always
 * reporting Client mode. SendVoice wraps each encoded frame in a 17-byte header (speaking flag,
 * channel session, sequence, send timestamp) and broadcasts it through SmartfoxManager.
 * OnReceiveEvent unpacks the same layout, tracks each sender's session, raises speaking events and
 * hands the voice to Dissonance on a single Global room channel. Local room channels opening and
 * closing drive the flag and session the header carries, and Update copies the local player's
 * amplitude to the avatar.
 */
using Dissonance.Audio.Playback;
using Dissonance.Config;
using Dissonance.Networking;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dissonance.Integrations.Smartfox

{
    public class SmartfoxReceiver
    {
        /// <summary>
        /// Latest channel session accepted from one sender; it is 0 when the sender's first packet
        /// arrives.
        /// </summary>
        public uint ChannelSession;
    }
    public class SmartfoxDissonanceNetwork
      : MonoBehaviour, ICommsNetwork
    {
        private uint currentChannelSession;
        /// <summary>
        /// Local session counter, raised by one each time speaking starts; receivers use it to tell
        /// one speech burst from the next.
        /// </summary>
        private uint channelSession;
        private string remotePlayerName;
        /// <summary>
        /// startedSpeak and speakingPlayerName are single fields shared by all senders, not kept
        /// per sender.
        /// </summary>
        private bool startedSpeak;
        private string speakingPlayerName;

        private List<RemoteChannel> channelsList;

        protected Dictionary<int, SmartfoxReceiver> remoteChannelSession = new Dictionary<int, SmartfoxReceiver>();

        public string PlayerName { get; private set; }
        private List<MyPacket> packetList = new List<MyPacket>();



        public Rooms Rooms { get; private set; }
        public PlayerChannels PlayerChannels { get; private set; }
        public RoomChannels RoomChannels { get; private set; }
        public CodecSettings CodecSettings { get; private set; }

        public NetworkMode Mode { get { return NetworkMode.Client; } }

        public event Action<NetworkMode> ModeChanged;
        public event Action<string, CodecSettings, Vector3> PlayerJoined;
        public event Action<string> PlayerLeft;
        public event Action<VoicePacket> VoicePacketReceived;
        public event Action<TextMessage> TextPacketReceived;
        public event Action<string> PlayerStartedSpeaking;
        public event Action<string> PlayerStoppedSpeaking;
        public event Action<RoomEvent> PlayerEnteredRoom;
        public event Action<RoomEvent> PlayerExitedRoom;
        public bool IsInitialized { get; private set; }
        protected virtual void Initialize()
        {
        }
        private ConnectionStatus _status;
        DissonanceComms comms;

        public ConnectionStatus Status
        {
            get
            {
                return _status;
            }
        }

        void ICommsNetwork.Initialize([NotNull] string playerName, [NotNull] Rooms rooms, [NotNull] PlayerChannels playerChannels, [NotNull] RoomChannels roomChannels, CodecSettings codecSettings)
        {
            if (playerName == null) throw new ArgumentNullException("playerName");
            if (rooms == null) throw new ArgumentNullException("rooms");
            if (playerChannels == null) throw new ArgumentNullException("playerChannels");
            if (roomChannels == null) throw new ArgumentNullException("roomChannels");

            PlayerName = playerName;
            Rooms = rooms;
            PlayerChannels = playerChannels;
            RoomChannels = roomChannels;
            CodecSettings = codecSettings;

            Initialize();
            IsInitialized = true;

            // These handlers set the speaking flag and session counter that SendVoice writes into
            // each header.
            roomChannels.OpenedChannel += OpenRoomChannel;
            roomChannels.ClosedChannel += CloseRoomChannel;

            // Every received packet is tagged with this one list, so all remote voice names the
            // same Global room channel.
            PlaybackOptions options = new PlaybackOptions(false, 1f, ChannelPriority.Default);
            RemoteChannel channel = new RemoteChannel("Global", ChannelType.Room, options);
            channelsList = new List<RemoteChannel>();
            channelsList.Add(channel);

            comms = GetComponent<DissonanceComms>();
            PerformenceTest.dissonace = this.gameObject;
        }
        public Text voiceLatencyText;

        public void ConnectPlayer(string name, CodecSettings codecSettings, Vector3 position)
        {
            PlayerJoined?.Invoke(name, codecSettings, position);
            remotePlayerName = name;
        }

        public void DissconectPlayer(string name)
        {
            PlayerLeft?.Invoke(name);
        }

        private void OpenRoomChannel([NotNull] string room, [NotNull] ChannelProperties config)
        {
            if (room == null) throw new ArgumentNullException("room");
            if (config == null) throw new ArgumentNullException("config");
            // Each opened channel restarts the sequence at 0; the session only advances on a
            // change from not speaking to speaking, so opening a second room while already
            // speaking keeps the current session.
            squence = 0;

            if (!speaking)
            {
                //new channel
                channelSession++;

            }
            speaking = true;
        }

        private void CloseRoomChannel([NotNull] string room, [NotNull] ChannelProperties config)
        {
            if (room == null) throw new ArgumentNullException("room");
            if (config == null) throw new ArgumentNullException("config");
            // Clearing the flag lets the next opened channel start a new session; the session
            // number itself is not changed here.
            speaking = false;
        }

        /// <summary>
        /// The Pack helpers write BitConverter bytes in the machine's byte order at offset and
        /// advance it by the value's size; the reader also uses BitConverter, so both ends must
        /// share that order.
        /// </summary>
        private void PackFloat(float f, byte[] buf, ref int offset)
        {
            var floatBytes = System.BitConverter.GetBytes(f);
            Buffer.BlockCopy(floatBytes, 0, buf, offset, 4);
            offset += 4;
        }

        private void PackLong(long u, byte[] buf, ref int offset)
        {
            var bytes = System.BitConverter.GetBytes(u);
            Buffer.BlockCopy(bytes, 0, buf, offset, 8);
            offset += 8;
        }

        private void PackUInt32(uint u, byte[] buf, ref int offset)
        {
            var bytes = System.BitConverter.GetBytes(u);
            Buffer.BlockCopy(bytes, 0, buf, offset, 4);
            offset += 4;
        }

        private uint localSequence;
        private bool speaking;
        uint squence;

        //info that this is global chatroom

        public void SendVoice(ArraySegment<byte> data)
        {
            // Frames are dropped while the mic is disabled, and for an observer unless canSpeak is
            // set.
            if (!DroneSettings.micEnabled)
            {
                return;
            }
            if (DroneSettings.isObserver)
            {
                if (!DroneSettings.canSpeak)
                {
                    return;
                }
            }

            var ts = DateTime.UtcNow.ToBinary();
            // 17 header bytes come before the voice: for a 40-byte frame buf is 57 bytes and the
            // voice starts at offset 17.
            var buf = new byte[data.Count + 1 + 4 + 4 + 8];
            buf[0] = (byte)((speaking ? 1 : 0));
            int offset = 1;
            PackUInt32(channelSession, buf, ref offset);
            PackUInt32(squence, buf, ref offset);
            PackLong(ts, buf, ref offset);
            Buffer.BlockCopy(data.Array, data.Offset, buf, offset, data.Count);

            SmartfoxManager.instance.SendAudioData((int)squence, buf, false);

            // Advances only after a send, so the first frame of each opened channel goes out with
            // sequence 0.
            squence++;
        }

        public void SendText(string data, ChannelType recipientType, string recipientId)
        {
            Debug.Log("send text  " + data + "  " + recipientType + "   " + recipientId);
        }

        /// <summary>
        /// a packet is constructed with 1 byte speaking, 4byte channelCount, 4 byte squenceNumber , 8 byte timeStamp, rest are actual voice data
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="data"></param>
        /// <param name="senderId"></param>
        public void OnReceiveEvent(int eventCode, byte[] data, int senderId)
        {
            // Anything shorter than the 17-byte header is ignored; a packet of exactly 17 bytes
            // yields an empty voice segment.
            if (data == null || data.Length < 1 + 4 + 4 + 8)
            {
                return;
            }

            SmartfoxReceiver receiver = new SmartfoxReceiver();

            // A sender's first packet creates its record with session 0, so any session number is
            // accepted from it.
            if (!remoteChannelSession.TryGetValue(senderId, out receiver))
            {
                receiver = new SmartfoxReceiver();
                remoteChannelSession.Add(senderId, receiver);
            }
            string _playerName = senderId.ToString() ?? "";



            var buf = data;
            var voice = new byte[buf.Length - 1 - 4 - 4 - 8];
            int offset = 1;
            var channelSession = System.BitConverter.ToUInt32(buf, offset);
            offset += 4;
            var seq = System.BitConverter.ToUInt32(buf, offset);
            offset += 4;
            var ts = System.BitConverter.ToInt64(buf, offset);
            offset += 8;
            var delay = DateTime.UtcNow - DateTime.FromBinary(ts);



            // Packets from an older session than the one last accepted for this sender are stale
            // and dropped.
            if (channelSession < receiver.ChannelSession)
            {
                return;
            }

            // A session change ends the current speech: stop is raised for the recorded speaker
            // before the new session is taken up below.
            if (startedSpeak && channelSession != receiver.ChannelSession)
            {
                PlayerStoppedSpeaking(speakingPlayerName);
                startedSpeak = false;
            }

            // E.g. sender 7, accepted at session 3, sends session 4: stop fires for the recorded
            // speaker, then start fires for "7" and session 4 is stored.
            if (!startedSpeak)
            {
                startedSpeak = true;
                //new channel
                receiver.ChannelSession = channelSession;
                speakingPlayerName = _playerName;
                PlayerStartedSpeaking(_playerName);
            }
            // The voice bytes are copied into their own array, so the packet does not keep the
            // receive buffer.
            Buffer.BlockCopy(data, offset, voice, 0, voice.Length);

            var voicePacket = new VoicePacket(_playerName, ChannelPriority.Default, 1, false, new ArraySegment<byte>(voice), seq, channelsList);
            VoicePacketReceived(voicePacket);
        }
        void Start()
        {

        }
        struct MyPacket
        {
            public VoicePacket voicePacket;
            public uint channelSession;
        }
        void Update()
        {
            // Amplitude is written only while the local player is found; when the mic is disabled
            // the last value is left as it is.
            if (DroneSettings.micEnabled && comms != null && comms.LocalPlayerName != null)
            {
                var player = comms.FindPlayer(comms.LocalPlayerName);
                if (player != null)
                {
                    if (player.IsSpeaking)
                    {
                        AvatarDataSender.voiceAplitude = player.Amplitude;
                    }
                    else
                    {
                        AvatarDataSender.voiceAplitude = 0;
                    }
                }
            }
        }




    }
}
