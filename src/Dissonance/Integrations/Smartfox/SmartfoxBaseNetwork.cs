/*
 * Implements Dissonance's network interface as a client-only stub: the explicit Initialize
 * null-checks and stores the player name, rooms, channels and codec settings, calls a virtual
 * Initialize hook, then marks the object initialized. Mode always reports Client, and Status
 * always returns the default ConnectionStatus because _status is never assigned here. SendVoice
 * and SendText only write to the log. None of the declared events is raised by this class, and C#
 * lets only the declaring class raise them.
 */
using Dissonance.Networking;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace Dissonance.Integrations.Smartfox
{
    public class SmartfoxBaseNetwork
      : MonoBehaviour, ICommsNetwork
    {
        private ConnectionStatus _status;

        public string PlayerName { get; private set; }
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

        private void VoiceSende()
        {
        }

        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Hook for subclasses; it runs before IsInitialized becomes true, so an override sees
        /// IsInitialized as false.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        public ConnectionStatus Status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// The null checks come first, so a bad argument throws before any property is set;
        /// codecSettings is stored without a check.
        /// </summary>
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
            Debug.Log(" Initialized");
        }

        public void SendVoice(ArraySegment<byte> data)
        {
            Debug.Log("send voice");
        }

        /// <summary>
        /// Logs the text and its recipient; nothing is transmitted.
        /// </summary>
        public void SendText(string data, ChannelType recipientType, string recipientId)
        {
            Debug.Log("send text  " + data + "  " + recipientType + "   " + recipientId);
        }

        void Start()
        {

        }

        void Update()
        {
            Input.GetKeyUp(KeyCode.P);
        }
    }
}
