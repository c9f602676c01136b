// Stand-in for the Sfs2X SmartFox client: TCP to the stand-in game server (127.0.0.1 only); in thread-safe mode what arrives waits for ProcessEvents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Managers;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        private readonly Queue<Action> inbox = new Queue<Action>();
        private readonly object dispatchLock = new object();
        private volatile Link link;
        private volatile bool connecting;

        // One TCP connection to the server.
        private sealed class Link
        {
            public TcpClient Client;
            public Stream Stream;
            public readonly object WriteLock = new object();
            public volatile bool ClosedHere;
            public volatile bool Kicked;
        }

        public bool ThreadSafeMode { get; set; } = true;

        /// <summary>
        /// This stub always gives this fixed text, while the Sfs2X client reports the version of
        /// its own API.
        /// </summary>
        public string Version => "1.0.0";

        /// <summary>
        /// This stub always reports a socket connection, while Sfs2X can also report HTTP
        /// tunnelling when it falls back to it.
        /// </summary>
        public string ConnectionMode => "socket";

        public bool IsConnected => link != null;

        internal ConfigData Config { get; private set; }

        public User MySelf { get; private set; }

        public UserManager UserManager { get; } = new UserManager();

        public RoomManager RoomManager { get; } = new RoomManager();

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                listeners.TryGetValue(eventType, out EventListenerDelegate current);
                listeners[eventType] = current + listener;
            }
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                if (listeners.TryGetValue(eventType, out EventListenerDelegate current))
                {
                    listeners[eventType] = current - listener;
                }
            }
        }

        public void RemoveAllEventListeners()
        {
            lock (listeners)
            {
                listeners.Clear();
            }
        }

        public void Connect(ConfigData cfg)
        {
            if (link != null || connecting)
            {
                return;
            }
            Config = cfg;
            connecting = true;
            string host = cfg.Host ?? "";
            int port = cfg.Port;
            int colon = host.IndexOf(':');
            if (colon >= 0 && colon == host.LastIndexOf(':') && int.TryParse(host.Substring(colon + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, colon);
            }
            IPAddress address = host == "localhost" ? IPAddress.Loopback : IPAddress.TryParse(host, out IPAddress a) ? a : null;
            // This stub only connects to a loopback address, and any other host fails at once with
            // a CONNECTION event; the Sfs2X client connects to any reachable host.
            if (address == null || !IPAddress.IsLoopback(address))
            {
                connecting = false;
                Post(() => ConnectionResult(false, "Cannot reach " + host + ": only 127.0.0.1 is served"));
                return;
            }
            Task.Run(() =>
            {
                var client = new TcpClient(address.AddressFamily) { NoDelay = true };
                try
                {
                    if (!client.ConnectAsync(address, port).Wait(5000))
                    {
                        throw new IOException("Connection timed out");
                    }
                }
                catch (Exception e)
                {
                    client.Dispose();
                    connecting = false;
                    Post(() => ConnectionResult(false, (e.InnerException ?? e).Message));
                    return;
                }
                var l = new Link { Client = client, Stream = client.GetStream() };
                link = l;
                connecting = false;
                new Thread(() => ReadLoop(l)) { IsBackground = true, Name = "SmartFox reader" }.Start();
                Post(() => ConnectionResult(true, null));
            });
        }

        public void Send(IRequest request)
        {
            Link l = link;
            if (l == null)
            {
                return;
            }
            // This stub does no request validation, while the Sfs2X client checks each request
            // before sending it and throws SFSValidationError on bad input.
            byte[] payload = ((BaseRequest)request).ToMessage(this).ToBinary().Bytes;
            try
            {
                lock (l.WriteLock)
                {
                    l.Stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                    l.Stream.Write(payload, 0, payload.Length);
                }
            }
            catch (Exception)
            {
                // The reader notices the broken connection and raises CONNECTION_LOST.
            }
        }

        // UDP is carried over the same TCP connection; the server answers with UDP_INIT.
        public void InitUDP(string udpHost = null, int udpPort = -1)
        {
            if (link == null)
            {
                Post(() => Dispatch(SFSEvent.UDP_INIT, new Dictionary<string, object> { { "success", false } }));
                return;
            }
            Send(new Command("udp"));
        }

        public void Disconnect()
        {
            Link l = link;
            if (l == null)
            {
                return;
            }
            l.ClosedHere = true;
            link = null;
            l.Client.Close();
            Post(() => ConnectionLost(ClientDisconnectionReason.MANUAL));
        }

        public void ProcessEvents()
        {
            while (true)
            {
                Action next;
                lock (inbox)
                {
                    if (inbox.Count == 0)
                    {
                        return;
                    }
                    next = inbox.Dequeue();
                }
                next();
            }
        }

        private void Post(Action action)
        {
            if (ThreadSafeMode)
            {
                lock (inbox)
                {
                    inbox.Enqueue(action);
                }
            }
            else
            {
                lock (dispatchLock)
                {
                    action();
                }
            }
        }

        private void ReadLoop(Link l)
        {
            try
            {
                var reader = new BinaryReader(l.Stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    SFSObject msg = SFSObject.NewFromBinaryData(new ByteArray(reader.ReadBytes(length)));
                    if (msg.GetUtfString("c") == "kick")
                    {
                        l.Kicked = true;
                        continue;
                    }
                    Post(() => Handle(msg));
                }
            }
            catch (Exception)
            {
                // End of stream or closed socket.
            }
            l.Client.Close();
            if (!l.ClosedHere)
            {
                if (link == l)
                {
                    link = null;
                }
                Post(() => ConnectionLost(l.Kicked ? ClientDisconnectionReason.KICK : ClientDisconnectionReason.UNKNOWN));
            }
        }

        private void ConnectionResult(bool success, string error)
        {
            var args = new Dictionary<string, object> { { "success", success } };
            if (!success)
            {
                args["errorMessage"] = error;
            }
            Dispatch(SFSEvent.CONNECTION, args);
        }

        private void ConnectionLost(string reason)
        {
            RoomManager.Clear();
            UserManager.Clear();
            Dispatch(SFSEvent.CONNECTION_LOST, new Dictionary<string, object> { { "reason", reason } });
        }

        private void Dispatch(string type, Dictionary<string, object> args)
        {
            EventListenerDelegate listener;
            lock (listeners)
            {
                listeners.TryGetValue(type, out listener);
            }
            listener?.Invoke(new SFSEvent(type, args));
        }

        // Applies one server message to the users and rooms known here, then raises its event.
        private void Handle(SFSObject msg)
        {
            var args = new Dictionary<string, object>();
            switch (msg.GetUtfString("c"))
            {
                case "login":
                    if (!msg.GetBool("ok"))
                    {
                        // This stub fills only errorMessage, while the Sfs2X LOGIN_ERROR event
                        // also carries an errorCode.
                        args["errorMessage"] = msg.GetUtfString("err");
                        Dispatch(SFSEvent.LOGIN_ERROR, args);
                        return;
                    }
                    MySelf = new User(msg.GetInt("id"), msg.GetUtfString("n"), true);
                    UserManager.Add(MySelf);
                    ISFSArray rooms = msg.GetSFSArray("rooms");
                    for (int i = 0; i < rooms.Size(); i++)
                    {
                        RoomManager.Add(RoomFromWire(rooms.GetSFSObject(i)));
                    }
                    args["user"] = MySelf;
                    // This is always empty in this stub, while in Sfs2X it carries any custom data
                    // returned by the server's login handling.
                    args["data"] = new SFSObject();
                    Dispatch(SFSEvent.LOGIN, args);
                    return;
                case "roomadd":
                    Room added = RoomFromWire(msg.GetSFSObject("room"));
                    RoomManager.Add(added);
                    args["room"] = added;
                    Dispatch(SFSEvent.ROOM_ADD, args);
                    return;
                case "join":
                    Room joined = RoomFromWire(msg.GetSFSObject("room"));
                    RoomManager.Add(joined);
                    args["room"] = joined;
                    Dispatch(SFSEvent.ROOM_JOIN, args);
                    return;
                case "joinerr":
                    // As with LOGIN_ERROR, this stub sets no errorCode, while Sfs2X's
                    // ROOM_JOIN_ERROR event does.
                    args["errorMessage"] = msg.GetUtfString("err");
                    Dispatch(SFSEvent.ROOM_JOIN_ERROR, args);
                    return;
                case "uenter":
                {
                    Room room = RoomOf(msg);
                    User user = UserFromWire(msg.GetSFSObject("u"));
                    room.AddUser(user);
                    args["user"] = user;
                    args["room"] = room;
                    Dispatch(SFSEvent.USER_ENTER_ROOM, args);
                    return;
                }
                case "uexit":
                {
                    Room room = RoomOf(msg);
                    User user = UserFromWire(msg.GetSFSObject("u"));
                    room.RemoveUser(user);
                    if (!user.IsItMe && !RoomManager.GetRoomList().Exists(r => r.ContainsUser(user)))
                    {
                        UserManager.Remove(user);
                    }
                    args["user"] = user;
                    args["room"] = room;
                    Dispatch(SFSEvent.USER_EXIT_ROOM, args);
                    return;
                }
                case "rvars":
                {
                    Room room = RoomOf(msg);
                    var changed = new ArrayList();
                    ISFSArray vars = msg.GetSFSArray("vars");
                    for (int i = 0; i < vars.Size(); i++)
                    {
                        var v = new SFSRoomVariable(vars.GetSFSObject(i));
                        room.SetVariable(v);
                        changed.Add(v.Name);
                    }
                    args["room"] = room;
                    args["changedVars"] = changed;
                    Dispatch(SFSEvent.ROOM_VARIABLES_UPDATE, args);
                    return;
                }
                case "uvars":
                {
                    User user = UserFromWire(msg.GetSFSObject("u"));
                    var changed = new ArrayList();
                    ISFSArray vars = msg.GetSFSArray("vars");
                    for (int i = 0; i < vars.Size(); i++)
                    {
                        var v = new SFSUserVariable(vars.GetSFSObject(i));
                        user.SetVariable(v);
                        changed.Add(v.Name);
                    }
                    args["user"] = user;
                    args["changedVars"] = changed;
                    Dispatch(SFSEvent.USER_VARIABLES_UPDATE, args);
                    return;
                }
                case "pub":
                    args["room"] = RoomOf(msg);
                    args["sender"] = UserFromWire(msg.GetSFSObject("s"));
                    args["message"] = msg.GetUtfString("m");
                    args["data"] = msg.GetSFSObject("p");
                    Dispatch(SFSEvent.PUBLIC_MESSAGE, args);
                    return;
                case "priv":
                    args["sender"] = UserFromWire(msg.GetSFSObject("s"));
                    args["message"] = msg.GetUtfString("m");
                    args["data"] = msg.GetSFSObject("p");
                    Dispatch(SFSEvent.PRIVATE_MESSAGE, args);
                    return;
                case "ext":
                    args["cmd"] = msg.GetUtfString("cmd");
                    args["params"] = msg.GetSFSObject("p");
                    args["sourceRoom"] = msg.GetInt("r");
                    Dispatch(SFSEvent.EXTENSION_RESPONSE, args);
                    return;
                case "udp":
                    args["success"] = msg.GetBool("ok");
                    Dispatch(SFSEvent.UDP_INIT, args);
                    return;
            }
        }

        private Room RoomOf(SFSObject msg)
        {
            int id = msg.GetInt("r");
            Room room = RoomManager.GetRoomById(id);
            if (room == null)
            {
                room = new Room(id, "Room " + id);
                RoomManager.Add(room);
            }
            return room;
        }

        // Wire form of a room: {id, n, g (is game), vars?, users?}.
        private Room RoomFromWire(ISFSObject o)
        {
            var room = new Room(o.GetInt("id"), o.GetUtfString("n")) { IsGame = o.GetBool("g") };
            ISFSArray vars = o.GetSFSArray("vars");
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                room.SetVariable(new SFSRoomVariable(vars.GetSFSObject(i)));
            }
            ISFSArray users = o.GetSFSArray("users");
            for (int i = 0; users != null && i < users.Size(); i++)
            {
                room.AddUser(UserFromWire(users.GetSFSObject(i)));
            }
            return room;
        }

        // Wire form of a user: {id, n, vars?}. One User object per id, so reference comparisons hold.
        private User UserFromWire(ISFSObject o)
        {
            int id = o.GetInt("id");
            User user = UserManager.GetUserById(id);
            if (user == null)
            {
                user = new User(id, o.GetUtfString("n"), MySelf != null && MySelf.Id == id);
                UserManager.Add(user);
            }
            ISFSArray vars = o.GetSFSArray("vars");
            if (vars != null)
            {
                foreach (UserVariable old in user.GetVariables())
                {
                    user.SetVariable(new SFSUserVariable(old.Name, null));
                }
                for (int i = 0; i < vars.Size(); i++)
                {
                    user.SetVariable(new SFSUserVariable(vars.GetSFSObject(i)));
                }
            }
            return user;
        }

        // A request with no parameters of its own.
        private sealed class Command : BaseRequest
        {
            public Command(string command) : base(command)
            {
            }

            internal override void Fill(SFSObject msg, SmartFox sfs)
            {
            }
        }
    }
}
