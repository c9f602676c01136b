// Stand-in for the Dissonance voice engine's comms object (no audio device): starts the voice network on its object, tracks the players heard and who is speaking.
using System;
using System.Collections.Generic;
using Dissonance.Audio.Codecs;
using Dissonance.Networking;
using UnityEngine;

namespace Dissonance
{
    public enum ChannelType
    {
        Player,
        Room
    }

    public enum ChannelPriority
    {
        Default
    }

    // How a channel's voice is played; the stand-in plays nothing.
    public sealed class ChannelProperties
    {
    }

    // The rooms the local player listens to.
    public sealed class Rooms
    {
    }

    // The channels the local player speaks to other players on.
    public sealed class PlayerChannels
    {
    }

    // The room channels the local player speaks into; a room may be opened more than once.
    public sealed class RoomChannels
    {
        private readonly List<string> m_Open = new List<string>();

        public event Action<string, ChannelProperties> OpenedChannel;
        public event Action<string, ChannelProperties> ClosedChannel;

        public bool Contains(string roomName) => m_Open.Contains(roomName);

        public void Open(string roomName)
        {
            if (roomName == null) throw new ArgumentNullException(nameof(roomName));
            m_Open.Add(roomName);
            OpenedChannel?.Invoke(roomName, new ChannelProperties());
        }

        public void Close(string roomName)
        {
            if (m_Open.Remove(roomName))
                ClosedChannel?.Invoke(roomName, new ChannelProperties());
        }

        // Each open room once, in opening order.
        internal List<string> DistinctRooms()
        {
            List<string> rooms = new List<string>();
            foreach (string r in m_Open)
                if (!rooms.Contains(r)) rooms.Add(r);
            return rooms;
        }
    }

    public struct CodecSettings
    {
        public CodecSettings(Codec codec, uint frameSize, int sampleRate)
        {
            Codec = codec;
            FrameSize = frameSize;
            SampleRate = sampleRate;
        }

        public Codec Codec { get; }
        public uint FrameSize { get; }
        public int SampleRate { get; }
    }

    // What is known about one player's voice.
    public class VoicePlayerState
    {
        internal readonly List<byte[]> m_Frames = new List<byte[]>();
        internal float m_LastVoiceTime;

        internal VoicePlayerState(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }
        public bool IsSpeaking { get; internal set; }

        // Level of the last frame, 0 to 1.
        public float Amplitude { get; internal set; }

        internal void Heard(ArraySegment<byte> frame)
        {
            byte[] copy = new byte[frame.Count];
            if (frame.Count > 0) Buffer.BlockCopy(frame.Array, frame.Offset, copy, 0, frame.Count);
            m_Frames.Add(copy);
            if (m_Frames.Count > 64) m_Frames.RemoveAt(0);
            Amplitude = LevelOf(copy);
            IsSpeaking = true;
            m_LastVoiceTime = Time.time;
        }

        internal void Silent()
        {
            IsSpeaking = false;
            Amplitude = 0;
        }

        // No decoder: the frame's bytes are read as signed 8-bit samples and their RMS is the level.
        internal static float LevelOf(byte[] frame)
        {
            if (frame.Length == 0) return 0;
            double sum = 0;
            foreach (byte b in frame)
            {
                double s = (sbyte)b / 128.0;
                sum += s * s;
            }
            return (float)Math.Min(1.0, Math.Sqrt(sum / frame.Length));
        }
    }

    public class DissonanceComms : MonoBehaviour
    {
        // A player who sends nothing for this long has stopped speaking.
        internal const float SpeechTimeout = 0.5f;

        private readonly List<VoicePlayerState> m_Players = new List<VoicePlayerState>();
        private readonly Rooms m_Rooms = new Rooms();
        private readonly PlayerChannels m_PlayerChannels = new PlayerChannels();
        private readonly RoomChannels m_RoomChannels = new RoomChannels();
        private ICommsNetwork m_Network;
        private VoicePlayerState m_Local;
        private string m_LocalPlayerName;

        // The name this player is known by; a unique one is made at start when none was given.
        public string LocalPlayerName
        {
            get { return m_LocalPlayerName; }
            set
            {
                m_LocalPlayerName = value;
                if (m_Local != null) m_Local.Name = value;
            }
        }

        private void Start()
        {
            if (m_LocalPlayerName == null)
                m_LocalPlayerName = Guid.NewGuid().ToString("N").Substring(0, 8);
            m_Local = new VoicePlayerState(m_LocalPlayerName);
            m_Players.Add(m_Local);

            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                if (behaviour is ICommsNetwork network)
                {
                    m_Network = network;
                    break;
                }
            }
            if (m_Network == null)
            {
                Debug.LogError("DissonanceComms: no voice network component on " + gameObject.name);
                return;
            }

            m_Network.PlayerJoined += OnPlayerJoined;
            m_Network.PlayerLeft += OnPlayerLeft;
            m_Network.PlayerStartedSpeaking += OnPlayerStartedSpeaking;
            m_Network.PlayerStoppedSpeaking += OnPlayerStoppedSpeaking;
            m_Network.VoicePacketReceived += OnVoicePacketReceived;
            m_Network.Initialize(m_LocalPlayerName, m_Rooms, m_PlayerChannels, m_RoomChannels, new CodecSettings(Codec.Opus, 960, 48000));
        }

        private void Update()
        {
            float now = Time.time;
            foreach (VoicePlayerState player in m_Players)
                if (player.IsSpeaking && now - player.m_LastVoiceTime > SpeechTimeout)
                    player.Silent();
        }

        public VoicePlayerState FindPlayer(string playerId)
        {
            if (playerId == null) return null;
            return m_Players.Find(p => p.Name == playerId);
        }

        private VoicePlayerState GetOrAdd(string name)
        {
            VoicePlayerState player = FindPlayer(name);
            if (player == null)
            {
                player = new VoicePlayerState(name);
                m_Players.Add(player);
            }
            return player;
        }

        private void OnPlayerJoined(string name, CodecSettings codec, Vector3 position) => GetOrAdd(name);

        private void OnPlayerLeft(string name)
        {
            VoicePlayerState player = FindPlayer(name);
            if (player != null && player != m_Local) m_Players.Remove(player);
        }

        private void OnPlayerStartedSpeaking(string name)
        {
            VoicePlayerState player = GetOrAdd(name);
            player.IsSpeaking = true;
            player.m_LastVoiceTime = Time.time;
        }

        private void OnPlayerStoppedSpeaking(string name) => FindPlayer(name)?.Silent();

        private void OnVoicePacketReceived(VoicePacket packet) => GetOrAdd(packet.SenderPlayerId).Heard(packet.EncodedAudioFrame);

        // The microphone stand-in: one encoded frame from the local player into the open room channels.
        internal void Speak(byte[] frame, string roomName)
        {
            if (m_Network == null) return;
            if (!m_RoomChannels.Contains(roomName)) m_RoomChannels.Open(roomName);
            m_Local.Heard(new ArraySegment<byte>(frame));
            m_Network.SendVoice(new ArraySegment<byte>(frame));
        }

        internal void StopSpeaking(string roomName)
        {
            while (m_RoomChannels.Contains(roomName)) m_RoomChannels.Close(roomName);
            m_Local?.Silent();
        }
    }
}

namespace Dissonance.Audio.Codecs
{
    public enum Codec : byte
    {
        Identity = 0,
        Opus = 1
    }
}

namespace Dissonance.Audio.Playback
{
    public struct PlaybackOptions
    {
        public PlaybackOptions(bool isPositional, float amplitudeMultiplier, ChannelPriority priority)
        {
            IsPositional = isPositional;
            AmplitudeMultiplier = amplitudeMultiplier;
            Priority = priority;
        }

        public bool IsPositional { get; }
        public float AmplitudeMultiplier { get; }
        public ChannelPriority Priority { get; }
    }
}

namespace Dissonance.Config
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class ConfigNamespace { }
}

namespace Dissonance.Demo.Chat
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class ChatDemoNamespace { }
}
