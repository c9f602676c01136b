/*
 * Dissonance host-side server over the Smartfox transport: it listens on EventCodeToServer and
 * answers each client with packets tagged EventCodeToClient, sent to that client's Smartfox id.
 * Delivery is pushed in through SmartfoxCommsNetwork.OnReceiveEvent, so ReadMessages has nothing
 * to poll.
 */
using Dissonance.Datastructures;
using Dissonance.Networking;
using System;

namespace Dissonance.Integrations.Smartfox
{
    public class SmartfoxServer
        : BaseServer<SmartfoxServer, SmartfoxClient, int>,
            SmartfoxCommsNetwork.IPhotonPacketCallback
    {
        private readonly SmartfoxCommsNetwork _network;

        public SmartfoxServer(SmartfoxCommsNetwork network)
        {
            _network = network;
        }

        public override void Connect()
        {
            // Register this object to receive events
            _network.RegisterPacketListener(_network.EventCodeToServer, this);

            base.Connect();
        }

        /// <summary>
        /// The Smartfox sender id serves as the connection id, which SendReliable and
        /// SendUnreliable later pass back to address replies.
        /// </summary>
        public void PacketDelivered(ArraySegment<byte> data, int senderid)
        {
            UnityEngine.Debug.Log("Server  PacketDelivered " + senderid);
            NetworkReceivedPacket(senderid, data);
        }

        protected override void ReadMessages()
        {
            // Events are processed synchronously in `OnReceiveEvent`
        }

        /// <summary>
        /// Reliable and unreliable sends differ only in the flag handed to the network's per-user
        /// Send.
        /// </summary>
        protected override void SendReliable(int connection, ArraySegment<byte> packet)
        {
            UnityEngine.Debug.Log("Server  SendReliable " + connection);
            // Transmit packet to that client, in a reliable fashion
            _network.Send(connection, _network.EventCodeToClient, packet, true);
        }

        protected override void SendUnreliable(int connection, ArraySegment<byte> packet)
        {
            UnityEngine.Debug.Log("Server  SendUnreliable " + connection);

            // Transmit packet to that client, in an unreliable fashion
            _network.Send(connection, _network.EventCodeToClient, packet, false);
        }
    }
}
