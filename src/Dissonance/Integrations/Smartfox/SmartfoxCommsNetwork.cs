/*
 * Connects Dissonance's base client/server networking to the Smartfox transport. Each frame Update
 * picks a mode from game state: with a room present the main pilot runs as host and everyone else
 * as client, and with no room the session stops. Outgoing packets are copied to arrays and handed
 * to SmartfoxDissonanace.instance, tagged with EventCodeToServer or EventCodeToClient. Incoming
 * events enter through OnReceiveEvent, which passes each one to every listener registered for its
 * code; SmartfoxServer and SmartfoxClient register when they connect and unregister on disconnect.
 */
using Dissonance.Config;
using Dissonance.Datastructures;
using Dissonance.Networking;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Dissonance.Integrations.Smartfox
{
    public class SmartfoxCommsNetwork
        : BaseCommsNetwork<SmartfoxServer, SmartfoxClient, int, Unit, Unit>
    {
        /// <summary>
        /// Packets sent toward the host carry EventCodeToServer and packets sent toward clients
        /// carry EventCodeToClient; the server and client listen on opposite codes, so the two
        /// values must stay distinct.
        /// </summary>
        public byte EventCodeToServer = 173;
        public byte EventCodeToClient = 174;
        public byte SerializationCode = 231;


        [NotNull]
        protected override SmartfoxServer CreateServer(Unit details)
        {
            UnityEngine.Debug.Log("create  server");
            return new SmartfoxServer(this);
        }

        [NotNull]
        protected override SmartfoxClient CreateClient(Unit details)
        {
            UnityEngine.Debug.Log("create  client");
            return new SmartfoxClient(this);
        }


        protected override void Initialize()
        {
            UnityEngine.Debug.Log("initialize");
            base.Initialize();
        }

        /// <summary>
        /// Starts client mode directly; on a later frame Update switches to host or stops if the
        /// room or pilot state calls for it.
        /// </summary>
        public void startClient()
        {
            UnityEngine.Debug.Log("client start");
            RunAsClient(Unit.None);
        }
        protected override void Update()
        {
            base.Update();

            // The mode checks keep RunAsHost and RunAsClient from restarting a session already in
            // that mode; they fire only on a change, e.g. when isMainPilot becomes true while
            // running as client.
            if (IsInitialized)
            {
                //The mode would be implied by to the server.

                if (SmartfoxDissonanace.instance.myRoom != null)
                {
                    if (DroneSettings.isMainPilot)
                    {
                        if (Mode != NetworkMode.Host)

                        {
                            RunAsHost(Unit.None, Unit.None);
                        }
                    }
                    else
                    {
                        if (Mode != NetworkMode.Client)

                        {
                            RunAsClient(Unit.None);
                            UnityEngine.Debug.Log("client started");
                        }

                    }

                }
                else
                {
                    if (Mode != NetworkMode.None)
                        Stop();
                }
            }
        }

        #region receive

        /// <summary>
        /// Callback called when this application has received an event
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="data"></param>
        /// <param name="senderId"></param>
        public void OnReceiveEvent(int eventCode, byte[] data, int senderId)
        {
               // Check all listeners are interested around the code
            for (int i = 0; i < _packetListeners.Count; i++)
            {
                var kvp = _packetListeners[i];

                // Every listener whose key equals the code is called, in registration order; the
                // segment spans the whole received array.
                if (kvp.Key == eventCode)
                {
                    kvp.Value.PacketDelivered(new ArraySegment<byte>(data, 0, data.Length), senderId);
                }
            }


        }

        private readonly List<KeyValuePair<byte, IPhotonPacketCallback>> _packetListeners = new List<KeyValuePair<byte, IPhotonPacketCallback>>();
        private readonly HashSet<byte> _eventCodes = new HashSet<byte>();

        /// <summary>
        /// Skips a duplicate of the same listener and code pair, but one listener may hold several
        /// codes; _eventCodes only grows, since unregistering removes no codes.
        /// </summary>
        internal void RegisterPacketListener(byte eventCode, IPhotonPacketCallback listener)
        {
            _eventCodes.Add(eventCode);

            for (int i = 0; i < _packetListeners.Count; i++)
            {
                if (_packetListeners[i].Value == listener)
                {
                    if (_packetListeners[i].Key == eventCode)
                        return;
                }
            }
            _packetListeners.Add(new KeyValuePair<byte, IPhotonPacketCallback>(eventCode, listener));
        }

        internal void UnregisterPacketListener(IPhotonPacketCallback listener)
        {
            // Walks backwards so RemoveAt does not shift entries not yet checked; every entry for
            // the listener is removed, whatever its code.
            for (int i = _packetListeners.Count - 1; i >= 0; i--)
            {
                if (_packetListeners[i].Value == listener)
                    _packetListeners.RemoveAt(i);
            }
        }

        /// <summary>
        /// A pool of packet wrappers
        /// </summary>
        private readonly ConcurrentPool<PunPacketWrapperType> _packetWrappers = new ConcurrentPool<PunPacketWrapperType>(3, () => new PunPacketWrapperType());

        /// <summary>
        /// A pool of byte arrays that can be used to copy packets from the network to be processed in the unity thread
        /// </summary>
        private readonly ConcurrentPool<byte[]> _byteBuffers = new ConcurrentPool<byte[]>(3, () => new byte[1024]);

        private class PunPacketWrapperType
        {
            public ArraySegment<byte> Data;
        }

        #endregion

        #region send

        /// <summary>
        /// Send a packet either to the server or to all clients
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="data"></param>
        /// <param name="reliable"></param>
        internal void Send(int eventCode, ArraySegment<byte> data, bool reliable)
        {

            // ToArray copies just the segment's bytes, so the caller's buffer can be reused once
            // this returns.
            SmartfoxDissonanace.instance.SendAudioData(eventCode,data.ToArray(),reliable);
        }

        /// <summary>
        /// Send a packet to one client, the Smartfox user of that id
        /// </summary>
        internal void Send(int connection, int eventCode, ArraySegment<byte> data, bool reliable)
        {
            // Same as the broadcast Send but addressed to one Smartfox user, whose id is the
            // server's connection value.
            SmartfoxDissonanace.instance.SendAudioPrivate(connection, eventCode, data.ToArray(), reliable);
        }
        #endregion

        #region callback interfaces

        internal interface IPhotonPacketCallback
        {
            void PacketDelivered(ArraySegment<byte> data, int senderId);
        }

        #endregion
    }
}
