// Stand-in for the Dissonance voice engine's network contract (no audio device): the network interface, modes and the packets it hands to the comms object.
using System;
using System.Collections.Generic;
using Dissonance.Audio.Playback;
using UnityEngine;

namespace Dissonance.Networking
{
    public enum NetworkMode
    {
        None,
        Host,
        Client
    }

    public enum ConnectionStatus
    {
        Disconnected,
        Degraded,
        Connected
    }

    // An empty parameter.
    public struct Unit
    {
        public static readonly Unit None = new Unit();
    }

    public interface ICommsNetwork
    {
        string PlayerName { get; }
        Rooms Rooms { get; }
        PlayerChannels PlayerChannels { get; }
        RoomChannels RoomChannels { get; }
        CodecSettings CodecSettings { get; }
        NetworkMode Mode { get; }
        ConnectionStatus Status { get; }
        bool IsInitialized { get; }

        event Action<NetworkMode> ModeChanged;
        event Action<string, CodecSettings, Vector3> PlayerJoined;
        event Action<string> PlayerLeft;
        event Action<VoicePacket> VoicePacketReceived;
        event Action<TextMessage> TextPacketReceived;
        event Action<string> PlayerStartedSpeaking;
        event Action<string> PlayerStoppedSpeaking;
        event Action<RoomEvent> PlayerEnteredRoom;
        event Action<RoomEvent> PlayerExitedRoom;

        void Initialize(string playerName, Rooms rooms, PlayerChannels playerChannels, RoomChannels roomChannels, CodecSettings codecSettings);
        void SendVoice(ArraySegment<byte> data);
        void SendText(string data, ChannelType recipientType, string recipientId);
    }

    // A channel a voice packet was sent on.
    public struct RemoteChannel
    {
        public RemoteChannel(string targetName, ChannelType type, PlaybackOptions options)
        {
            TargetName = targetName;
            Type = type;
            Options = options;
        }

        public string TargetName { get; }
        public ChannelType Type { get; }
        public PlaybackOptions Options { get; }
    }

    // One encoded voice frame from a remote player.
    public struct VoicePacket
    {
        public VoicePacket(string senderPlayerId, ChannelPriority priority, float ampMultiplier, bool positional, ArraySegment<byte> encodedAudioFrame, uint sequence, List<RemoteChannel> channels = null)
        {
            SenderPlayerId = senderPlayerId;
            Priority = priority;
            AmplitudeMultiplier = ampMultiplier;
            Positional = positional;
            EncodedAudioFrame = encodedAudioFrame;
            SequenceNumber = sequence;
            Channels = channels;
        }

        public string SenderPlayerId { get; }
        public ChannelPriority Priority { get; }
        public float AmplitudeMultiplier { get; }
        public bool Positional { get; }
        public ArraySegment<byte> EncodedAudioFrame { get; }
        public uint SequenceNumber { get; }
        public List<RemoteChannel> Channels { get; }
    }

    public struct TextMessage
    {
        public TextMessage(string sender, ChannelType recipientType, string recipient, string message)
        {
            Sender = sender;
            RecipientType = recipientType;
            Recipient = recipient;
            Message = message;
        }

        public string Sender { get; }
        public ChannelType RecipientType { get; }
        public string Recipient { get; }
        public string Message { get; }
    }

    public struct RoomEvent
    {
        public RoomEvent(string playerName, string room, bool joined)
        {
            PlayerName = playerName;
            Room = room;
            Joined = joined;
        }

        public string PlayerName { get; }
        public string Room { get; }
        public bool Joined { get; }
    }
}
