// Stand-in for the Dissonance voice engine's networking base (no audio device): a server and client pair that routes handshakes, joins, leaves, voice and text over the integration's byte packets.
using System;
using System.Collections.Generic;
using System.IO;
using Dissonance.Audio.Playback;
using UnityEngine;

namespace Dissonance.Networking
{
    // What the client and server halves need from the network that made them.
    internal interface IBaseNetwork<TServer, TClient, TPeer>
        where TServer : BaseServer<TServer, TClient, TPeer>
        where TClient : BaseClient<TServer, TClient, TPeer>
        where TPeer : IEquatable<TPeer>
    {
        NetworkMode Mode { get; }
        TServer Server { get; }
        TClient Client { get; }
        string PlayerName { get; }
        CodecSettings CodecSettings { get; }
        RoomChannels RoomChannels { get; }

        void RaisePlayerJoined(string name, CodecSettings codec);
        void RaisePlayerLeft(string name);
        void RaiseStartedSpeaking(string name);
        void RaiseStoppedSpeaking(string name);
        void RaiseVoice(VoicePacket packet);
        void RaiseText(TextMessage message);
    }

    public abstract class BaseCommsNetwork<TServer, TClient, TPeer, TClientParam, TServerParam>
        : MonoBehaviour, ICommsNetwork, IBaseNetwork<TServer, TClient, TPeer>
        where TServer : BaseServer<TServer, TClient, TPeer>
        where TClient : BaseClient<TServer, TClient, TPeer>
        where TPeer : IEquatable<TPeer>
    {
        private NetworkMode m_Mode;
        private TServer m_Server;
        private TClient m_Client;

        public string PlayerName { get; private set; }
        public Rooms Rooms { get; private set; }
        public PlayerChannels PlayerChannels { get; private set; }
        public RoomChannels RoomChannels { get; private set; }
        public CodecSettings CodecSettings { get; private set; }
        public bool IsInitialized { get; private set; }

        public NetworkMode Mode => m_Mode;

        public ConnectionStatus Status
        {
            get
            {
                if (m_Client == null) return ConnectionStatus.Disconnected;
                return m_Client.IsConnected ? ConnectionStatus.Connected : ConnectionStatus.Degraded;
            }
        }

        TServer IBaseNetwork<TServer, TClient, TPeer>.Server => m_Server;
        TClient IBaseNetwork<TServer, TClient, TPeer>.Client => m_Client;

        public event Action<NetworkMode> ModeChanged;
        public event Action<string, CodecSettings, Vector3> PlayerJoined;
        public event Action<string> PlayerLeft;
        public event Action<VoicePacket> VoicePacketReceived;
        public event Action<TextMessage> TextPacketReceived;
        public event Action<string> PlayerStartedSpeaking;
        public event Action<string> PlayerStoppedSpeaking;
        /// <summary>
        /// Neither room event is ever raised in this stub, since no room membership is exchanged;
        /// Dissonance raises them as remote players enter and leave rooms.
        /// </summary>
        public event Action<RoomEvent> PlayerEnteredRoom;
        public event Action<RoomEvent> PlayerExitedRoom;

        void ICommsNetwork.Initialize(string playerName, Rooms rooms, PlayerChannels playerChannels, RoomChannels roomChannels, CodecSettings codecSettings)
        {
            if (playerName == null) throw new ArgumentNullException(nameof(playerName));
            PlayerName = playerName;
            Rooms = rooms;
            PlayerChannels = playerChannels;
            RoomChannels = roomChannels;
            CodecSettings = codecSettings;
            Initialize();
            IsInitialized = true;
        }

        protected virtual void Initialize()
        {
        }

        protected abstract TServer CreateServer(TServerParam details);
        protected abstract TClient CreateClient(TClientParam details);

        // This program serves the session and takes part in it.
        public void RunAsHost(TServerParam serverParam, TClientParam clientParam)
        {
            Stop();
            m_Server = CreateServer(serverParam);
            m_Server.m_Network = this;
            m_Client = CreateClient(clientParam);
            SetMode(NetworkMode.Host);
            m_Server.Connect();
            m_Client.Connect();
        }

        public void RunAsClient(TClientParam clientParam)
        {
            Stop();
            m_Client = CreateClient(clientParam);
            SetMode(NetworkMode.Client);
            m_Client.Connect();
        }

        public void Stop()
        {
            TClient client = m_Client;
            TServer server = m_Server;
            m_Client = null;
            m_Server = null;
            client?.Disconnect();
            server?.Disconnect();
            SetMode(NetworkMode.None);
        }

        protected virtual void Update()
        {
            if (!IsInitialized) return;
            m_Server?.Tick();
            m_Client?.Tick();
        }

        public void SendVoice(ArraySegment<byte> data) => m_Client?.SendVoiceData(data);

        public void SendText(string data, ChannelType recipientType, string recipientId) => m_Client?.SendTextData(data, recipientType, recipientId);

        private void SetMode(NetworkMode mode)
        {
            if (m_Mode == mode) return;
            m_Mode = mode;
            ModeChanged?.Invoke(mode);
        }

        void IBaseNetwork<TServer, TClient, TPeer>.RaisePlayerJoined(string name, CodecSettings codec) => PlayerJoined?.Invoke(name, codec, Vector3.zero);
        void IBaseNetwork<TServer, TClient, TPeer>.RaisePlayerLeft(string name) => PlayerLeft?.Invoke(name);
        void IBaseNetwork<TServer, TClient, TPeer>.RaiseStartedSpeaking(string name) => PlayerStartedSpeaking?.Invoke(name);
        void IBaseNetwork<TServer, TClient, TPeer>.RaiseStoppedSpeaking(string name) => PlayerStoppedSpeaking?.Invoke(name);
        void IBaseNetwork<TServer, TClient, TPeer>.RaiseVoice(VoicePacket packet) => VoicePacketReceived?.Invoke(packet);
        void IBaseNetwork<TServer, TClient, TPeer>.RaiseText(TextMessage message) => TextPacketReceived?.Invoke(message);
    }

    // The session's server half: knows the players and passes voice and text between them.
    public abstract class BaseServer<TServer, TClient, TPeer>
        where TServer : BaseServer<TServer, TClient, TPeer>
        where TClient : BaseClient<TServer, TClient, TPeer>
        where TPeer : IEquatable<TPeer>
    {
        private sealed class ClientRecord
        {
            public string Name;
            public CodecSettings Codec;
            public bool Local;
            public TPeer Peer;
        }

        private readonly List<ClientRecord> m_Clients = new List<ClientRecord>();
        private readonly Queue<(bool local, TPeer peer, byte[] data)> m_Incoming = new Queue<(bool, TPeer, byte[])>();
        internal IBaseNetwork<TServer, TClient, TPeer> m_Network;

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
            m_Clients.Clear();
            m_Incoming.Clear();
        }

        protected abstract void ReadMessages();
        protected abstract void SendReliable(TPeer connection, ArraySegment<byte> packet);
        protected abstract void SendUnreliable(TPeer connection, ArraySegment<byte> packet);

        protected void NetworkReceivedPacket(TPeer source, ArraySegment<byte> data)
            => m_Incoming.Enqueue((false, source, Packets.Copy(data)));

        // From the client half running in this same program.
        internal void ReceiveLocal(byte[] data) => m_Incoming.Enqueue((true, default, data));

        internal void Tick()
        {
            ReadMessages();
            while (m_Incoming.Count > 0)
            {
                (bool local, TPeer peer, byte[] data) = m_Incoming.Dequeue();
                Process(local, peer, data);
            }
        }

        private void Process(bool local, TPeer peer, byte[] data)
        {
            Packets.Reader reader = Packets.Open(data);
            if (reader == null) return;
            try
            {
                switch (reader.Type)
                {
                    case PacketType.HandshakeRequest:
                    {
                        string name = reader.ReadString();
                        CodecSettings codec = reader.ReadCodec();
                        m_Clients.RemoveAll(c => c.Name == name);
                        List<(string, CodecSettings)> others = new List<(string, CodecSettings)>();
                        foreach (ClientRecord c in m_Clients) others.Add((c.Name, c.Codec));
                        ClientRecord record = new ClientRecord { Name = name, Codec = codec, Local = local, Peer = peer };
                        m_Clients.Add(record);
                        SendTo(record, Packets.HandshakeResponse(others), true);
                        byte[] joined = Packets.ClientJoined(name, codec);
                        foreach (ClientRecord c in m_Clients.ToArray())
                            if (c != record) SendTo(c, joined, true);
                        break;
                    }
                    case PacketType.Leave:
                    {
                        string name = reader.ReadString();
                        if (m_Clients.RemoveAll(c => c.Name == name) == 0) break;
                        byte[] left = Packets.ClientLeft(name);
                        foreach (ClientRecord c in m_Clients.ToArray()) SendTo(c, left, true);
                        break;
                    }
                    case PacketType.Voice:
                    case PacketType.Text:
                    {
                        string sender = reader.ReadString();
                        ChannelType type = (ChannelType)reader.ReadByte();
                        string target = reader.ReadString();
                        bool reliable = reader.Type == PacketType.Text;
                        // A room message goes here to every other client, whatever rooms it
                        // listens to; Dissonance delivers room voice and text only to players in
                        // that room.
                        foreach (ClientRecord c in m_Clients.ToArray())
                        {
                            if (c.Name == sender) continue;
                            if (type == ChannelType.Player && c.Name != target) continue;
                            SendTo(c, data, reliable);
                        }
                        break;
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // A cut packet is dropped, as a network would.
            }
        }

        private void SendTo(ClientRecord record, byte[] packet, bool reliable)
        {
            if (record.Local)
            {
                m_Network?.Client?.ReceiveFromServer(packet);
            }
            else if (reliable)
            {
                SendReliable(record.Peer, new ArraySegment<byte>(packet));
            }
            else
            {
                SendUnreliable(record.Peer, new ArraySegment<byte>(packet));
            }
        }
    }

    // The session's client half: joins the server, hears the other players and sends the local voice.
    public abstract class BaseClient<TServer, TClient, TPeer>
        where TServer : BaseServer<TServer, TClient, TPeer>
        where TClient : BaseClient<TServer, TClient, TPeer>
        where TPeer : IEquatable<TPeer>
    {
        private sealed class RemotePlayer
        {
            public string Name;
            public bool Speaking;
            public float LastVoiceTime;
            public long LastSequence = -1;
        }

        private readonly IBaseNetwork<TServer, TClient, TPeer> m_Network;
        private readonly Queue<byte[]> m_Incoming = new Queue<byte[]>();
        private readonly List<RemotePlayer> m_Players = new List<RemotePlayer>();
        private bool m_HandshakeSent;
        private uint m_Sequence;

        protected BaseClient(ICommsNetwork network)
        {
            m_Network = network as IBaseNetwork<TServer, TClient, TPeer>;
            if (m_Network == null) throw new ArgumentException("The network must derive from BaseCommsNetwork", nameof(network));
        }

        // True once the server has answered the handshake.
        public bool IsConnected { get; private set; }

        public abstract void Connect();

        public virtual void Disconnect()
        {
            if (m_HandshakeSent) ToServer(Packets.Leave(m_Network.PlayerName), true);
            m_HandshakeSent = false;
            IsConnected = false;
            foreach (RemotePlayer p in m_Players.ToArray()) Forget(p);
            m_Incoming.Clear();
        }

        protected abstract void ReadMessages();
        protected abstract void SendReliable(ArraySegment<byte> packet);
        protected abstract void SendUnreliable(ArraySegment<byte> packet);

        // The link to the server is up: introduce this player.
        protected void Connected()
        {
            m_HandshakeSent = true;
            ToServer(Packets.HandshakeRequest(m_Network.PlayerName, m_Network.CodecSettings), true);
        }

        protected void NetworkReceivedPacket(ArraySegment<byte> data) => m_Incoming.Enqueue(Packets.Copy(data));

        internal void ReceiveFromServer(byte[] data) => m_Incoming.Enqueue(data);

        internal void Tick()
        {
            ReadMessages();
            while (m_Incoming.Count > 0) Process(m_Incoming.Dequeue());

            float now = Time.time;
            foreach (RemotePlayer p in m_Players.ToArray())
            {
                if (p.Speaking && now - p.LastVoiceTime > DissonanceComms.SpeechTimeout)
                {
                    p.Speaking = false;
                    m_Network.RaiseStoppedSpeaking(p.Name);
                }
            }
        }

        // One frame to every room channel the local player has open.
        internal void SendVoiceData(ArraySegment<byte> frame)
        {
            if (!IsConnected || m_Network.RoomChannels == null) return;
            // Only room channels are sent to here; PlayerChannels is never read, so voice on
            // player channels reaches no one in this stub, unlike Dissonance.
            List<string> rooms = m_Network.RoomChannels.DistinctRooms();
            if (rooms.Count == 0) return;
            uint sequence = m_Sequence++;
            foreach (string room in rooms)
                ToServer(Packets.Voice(m_Network.PlayerName, ChannelType.Room, room, sequence, frame), false);
        }

        internal void SendTextData(string text, ChannelType recipientType, string recipientId)
        {
            if (!IsConnected) return;
            ToServer(Packets.Text(m_Network.PlayerName, recipientType, recipientId, text), true);
        }

        private void ToServer(byte[] packet, bool reliable)
        {
            // The host's own client talks to the server in this program directly.
            if (m_Network.Mode == NetworkMode.Host)
                m_Network.Server?.ReceiveLocal(packet);
            else if (reliable)
                SendReliable(new ArraySegment<byte>(packet));
            else
                SendUnreliable(new ArraySegment<byte>(packet));
        }

        private RemotePlayer Find(string name) => m_Players.Find(p => p.Name == name);

        private void Meet(string name, CodecSettings codec)
        {
            if (name == m_Network.PlayerName || Find(name) != null) return;
            m_Players.Add(new RemotePlayer { Name = name });
            m_Network.RaisePlayerJoined(name, codec);
        }

        private void Forget(RemotePlayer p)
        {
            m_Players.Remove(p);
            if (p.Speaking) m_Network.RaiseStoppedSpeaking(p.Name);
            m_Network.RaisePlayerLeft(p.Name);
        }

        private void Process(byte[] data)
        {
            Packets.Reader reader = Packets.Open(data);
            if (reader == null) return;
            try
            {
                switch (reader.Type)
                {
                    case PacketType.HandshakeResponse:
                    {
                        IsConnected = true;
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            string name = reader.ReadString();
                            Meet(name, reader.ReadCodec());
                        }
                        break;
                    }
                    case PacketType.ClientJoined:
                    {
                        string name = reader.ReadString();
                        Meet(name, reader.ReadCodec());
                        break;
                    }
                    case PacketType.ClientLeft:
                    {
                        RemotePlayer p = Find(reader.ReadString());
                        if (p != null) Forget(p);
                        break;
                    }
                    case PacketType.Voice:
                    {
                        string sender = reader.ReadString();
                        ChannelType type = (ChannelType)reader.ReadByte();
                        string target = reader.ReadString();
                        uint sequence = reader.ReadUInt32();
                        byte[] frame = reader.ReadBytes();
                        RemotePlayer p = Find(sender);
                        // A frame arriving after a later one is dropped here, where Dissonance
                        // reorders voice frames by sequence before playback.
                        if (p == null || sequence <= p.LastSequence) return;
                        p.LastSequence = sequence;
                        p.LastVoiceTime = Time.time;
                        if (!p.Speaking)
                        {
                            p.Speaking = true;
                            m_Network.RaiseStartedSpeaking(sender);
                        }
                        // Every received frame is marked non-positional, with full volume and
                        // default priority, in this stub; Dissonance takes those settings from the
                        // sender's channel.
                        List<RemoteChannel> channels = new List<RemoteChannel>
                        {
                            new RemoteChannel(target, type, new PlaybackOptions(false, 1f, ChannelPriority.Default))
                        };
                        m_Network.RaiseVoice(new VoicePacket(sender, ChannelPriority.Default, 1f, false, new ArraySegment<byte>(frame), sequence, channels));
                        break;
                    }
                    case PacketType.Text:
                    {
                        string sender = reader.ReadString();
                        ChannelType type = (ChannelType)reader.ReadByte();
                        string target = reader.ReadString();
                        string text = reader.ReadString();
                        if (sender != m_Network.PlayerName)
                            m_Network.RaiseText(new TextMessage(sender, type, target, text));
                        break;
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // A cut packet is dropped, as a network would.
            }
        }
    }

    internal enum PacketType : byte
    {
        HandshakeRequest = 1,
        HandshakeResponse = 2,
        ClientJoined = 3,
        ClientLeft = 4,
        Voice = 5,
        Text = 6,
        Leave = 7
    }

    // The packet format: a marker byte, the type byte, then the fields (strings length-prefixed UTF-8, numbers little-endian).
    internal static class Packets
    {
        private const byte Marker = 0xD5;

        internal sealed class Reader
        {
            private readonly BinaryReader m_Reader;

            public Reader(PacketType type, BinaryReader reader)
            {
                Type = type;
                m_Reader = reader;
            }

            public PacketType Type { get; }
            public string ReadString() => m_Reader.ReadString();
            public byte ReadByte() => m_Reader.ReadByte();
            public int ReadInt32() => m_Reader.ReadInt32();
            public uint ReadUInt32() => m_Reader.ReadUInt32();

            public byte[] ReadBytes()
            {
                int count = m_Reader.ReadInt32();
                byte[] bytes = m_Reader.ReadBytes(count);
                if (bytes.Length != count) throw new EndOfStreamException();
                return bytes;
            }

            public CodecSettings ReadCodec()
            {
                Audio.Codecs.Codec codec = (Audio.Codecs.Codec)m_Reader.ReadByte();
                uint frameSize = m_Reader.ReadUInt32();
                int sampleRate = m_Reader.ReadInt32();
                return new CodecSettings(codec, frameSize, sampleRate);
            }
        }

        // Null for bytes that are not one of these packets.
        public static Reader Open(byte[] data)
        {
            if (data == null || data.Length < 2 || data[0] != Marker) return null;
            BinaryReader reader = new BinaryReader(new MemoryStream(data, 2, data.Length - 2, false));
            return new Reader((PacketType)data[1], reader);
        }

        public static byte[] Copy(ArraySegment<byte> data)
        {
            byte[] copy = new byte[data.Count];
            if (data.Count > 0) Buffer.BlockCopy(data.Array, data.Offset, copy, 0, data.Count);
            return copy;
        }

        private static byte[] Build(PacketType type, Action<BinaryWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Marker);
                writer.Write((byte)type);
                body(writer);
            }
            return stream.ToArray();
        }

        private static void Write(BinaryWriter w, CodecSettings codec)
        {
            w.Write((byte)codec.Codec);
            w.Write(codec.FrameSize);
            w.Write(codec.SampleRate);
        }

        public static byte[] HandshakeRequest(string name, CodecSettings codec)
            => Build(PacketType.HandshakeRequest, w => { w.Write(name); Write(w, codec); });

        public static byte[] HandshakeResponse(List<(string name, CodecSettings codec)> players)
            => Build(PacketType.HandshakeResponse, w =>
            {
                w.Write(players.Count);
                foreach ((string name, CodecSettings codec) in players)
                {
                    w.Write(name);
                    Write(w, codec);
                }
            });

        public static byte[] ClientJoined(string name, CodecSettings codec)
            => Build(PacketType.ClientJoined, w => { w.Write(name); Write(w, codec); });

        public static byte[] ClientLeft(string name) => Build(PacketType.ClientLeft, w => w.Write(name));

        public static byte[] Leave(string name) => Build(PacketType.Leave, w => w.Write(name));

        public static byte[] Voice(string sender, ChannelType type, string target, uint sequence, ArraySegment<byte> frame)
            => Build(PacketType.Voice, w =>
            {
                w.Write(sender);
                w.Write((byte)type);
                w.Write(target ?? "");
                w.Write(sequence);
                w.Write(frame.Count);
                if (frame.Count > 0) w.Write(frame.Array, frame.Offset, frame.Count);
            });

        public static byte[] Text(string sender, ChannelType type, string target, string text)
            => Build(PacketType.Text, w =>
            {
                w.Write(sender);
                w.Write((byte)type);
                w.Write(target ?? "");
                w.Write(text ?? "");
            });
    }
}
