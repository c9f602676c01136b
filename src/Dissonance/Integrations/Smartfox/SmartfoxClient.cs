using Dissonance.Networking;
using System;
using System.Collections.Generic;

namespace Dissonance.Integrations.Smartfox
{
    /// <summary>
    /// Dissonance client side. It receives packets tagged EventCodeToClient and sends its own
    /// packets tagged EventCodeToServer.
    /// </summary>
    public class SmartfoxClient
        : BaseClient<SmartfoxServer, SmartfoxClient, int>,
            SmartfoxCommsNetwork.IPhotonPacketCallback
    {
        private readonly SmartfoxCommsNetwork _network;

        private readonly List<int> _tmpDestinations = new List<int>();

        public SmartfoxClient(SmartfoxCommsNetwork network) : base(network)
        {
            _network = network;
        }

        public override void Connect()
        {
            // Register this object to receive events
            _network.RegisterPacketListener(_network.EventCodeToClient, this);

            // No handshake is needed because the Smartfox room already links the peers, so the
            // client reports itself connected straight away.
            Connected();
        }

        public override void Disconnect()
        {
            // Unregister ourselves from receiving events
            _network.UnregisterPacketListener(this);

            base.Disconnect();
        }

        protected override void ReadMessages()
        {
            // Events are processed synchronously in `OnReceiveEvent`
        }

        /// <summary>
        /// Called synchronously from SmartfoxCommsNetwork.OnReceiveEvent, which is why ReadMessages
        /// has nothing to poll.
        /// </summary>
        public void PacketDelivered(ArraySegment<byte> data, int senderId)
        {
            UnityEngine.Debug.Log("Client  PacketDelivered " + senderId);
            // Add to local queue
            NetworkReceivedPacket(data);
        }

        protected override void SendReliable(ArraySegment<byte> packet)
        {

            UnityEngine.Debug.Log("Client  SendReliable ");
            // Transmit packet to the server, in a reliable fashion
            _network.Send(_network.EventCodeToServer, packet, true);
        }

        protected override void SendUnreliable(ArraySegment<byte> packet)
        {
            UnityEngine.Debug.Log("Client  SendUnreliable ");
            // Transmit packet to the server, in an unreliable fashion
            _network.Send(_network.EventCodeToServer, packet, false);
        }
    }
}
