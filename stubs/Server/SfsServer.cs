// Stand-in for the SmartFox game server: zones, login, rooms made on first join, variables, messages; extension requests go on to the rest of the room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace GameServer
{
    internal sealed class SfsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly object gate = new object();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<string, Dictionary<int, ServerRoom>> zones = new Dictionary<string, Dictionary<int, ServerRoom>>();
        private int nextUserId = 1;
        private volatile bool stopped;

        private sealed class Session
        {
            public TcpClient Client;
            public Stream Stream;
            public readonly object WriteLock = new object();
            public int Id;
            public string Name;
            public string Zone;
            public ISFSObject LoginParams;
            public ServerRoom Room;
            public readonly List<ISFSObject> Vars = new List<ISFSObject>();
            public bool LoggedIn => Zone != null;
        }

        private sealed class ServerRoom
        {
            public int Id;
            public string Name;
            public readonly List<Session> Users = new List<Session>();
            public readonly List<(ISFSObject Var, int Owner)> Vars = new List<(ISFSObject, int)>();
        }

        public SfsServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "SFS accept" }.Start();
        }

        public int Port { get; }

        public List<ServerUser> Users
        {
            get
            {
                lock (gate)
                {
                    return sessions.FindAll(s => s.LoggedIn).ConvertAll(s => new ServerUser(s.Id, s.Name, s.Zone, s.Room?.Id ?? 0, s.LoginParams));
                }
            }
        }

        /// <summary>
        /// Sends the kick notice and then at once shuts the sending side, whereas SmartFoxServer 2X
        /// can wait a given delay before it disconnects a kicked user.
        /// </summary>
        public void Kick(int userId)
        {
            Session s;
            lock (gate)
            {
                s = sessions.Find(x => x.Id == userId && x.LoggedIn);
            }
            if (s != null)
            {
                Send(s, Msg("kick"));
                try
                {
                    s.Client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                    // Already gone.
                }
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            lock (gate)
            {
                foreach (Session s in sessions)
                {
                    s.Client.Close();
                }
            }
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Adopt(client);
            }
        }

        /// <summary>Serves a client connection accepted elsewhere (the web port passes on what is not HTTP).</summary>
        public void Adopt(TcpClient client)
        {
            client.NoDelay = true;
            var s = new Session { Client = client, Stream = client.GetStream() };
            lock (gate)
            {
                sessions.Add(s);
            }
            new Thread(() => ReadLoop(s)) { IsBackground = true, Name = "SFS session" }.Start();
        }

        private void ReadLoop(Session s)
        {
            try
            {
                var reader = new BinaryReader(s.Stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    SFSObject msg = SFSObject.NewFromBinaryData(new ByteArray(reader.ReadBytes(length)));
                    lock (gate)
                    {
                        Handle(s, msg);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException)
            {
                // The client went away.
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SFS session " + s.Id + ": " + e);
            }
            s.Client.Close();
            lock (gate)
            {
                if (s.Room != null)
                {
                    Leave(s);
                }
                sessions.Remove(s);
            }
        }

        private void Handle(Session s, SFSObject msg)
        {
            string command = msg.GetUtfString("c");
            if (command != "login" && !s.LoggedIn)
            {
                return;
            }
            switch (command)
            {
                case "login": Login(s, msg); break;
                case "join": Join(s, msg.GetInt("r")); break;
                case "rvars": SetRoomVariables(s, msg); break;
                case "uvars": SetUserVariables(s, msg); break;
                case "pub": PublicMessage(s, msg); break;
                case "priv": PrivateMessage(s, msg); break;
                case "ext": Extension(s, msg); break;
                // Answers ok over this TCP connection with no UDP exchange at all, whereas
                // SmartFoxServer 2X sets up UDP through packets sent over UDP.
                case "udp":
                    ISFSObject reply = Msg("udp");
                    reply.PutBool("ok", true);
                    Send(s, reply);
                    break;
            }
        }

        private void Login(Session s, SFSObject msg)
        {
            ISFSObject reply = Msg("login");
            string zone = msg.GetUtfString("zn");
            string name = msg.GetUtfString("un");
            int id = nextUserId;
            if (string.IsNullOrEmpty(name))
            {
                name = "Guest#" + id;
            }
            string error = s.LoggedIn ? "Already logged in"
                : string.IsNullOrEmpty(zone) ? "No zone given"
                : sessions.Exists(x => x.Zone == zone && x.Name == name) ? "User name " + name + " is already logged in"
                : null;
            if (error != null)
            {
                reply.PutBool("ok", false);
                reply.PutUtfString("err", error);
                Send(s, reply);
                return;
            }
            nextUserId++;
            s.Id = id;
            s.Name = name;
            s.Zone = zone;
            s.LoginParams = msg.GetSFSObject("p");
            var rooms = new SFSArray();
            foreach (ServerRoom r in Rooms(zone).Values)
            {
                rooms.AddSFSObject(RoomSummary(r));
            }
            reply.PutBool("ok", true);
            reply.PutInt("id", id);
            reply.PutUtfString("n", name);
            reply.PutSFSArray("rooms", rooms);
            Send(s, reply);
        }

        private Dictionary<int, ServerRoom> Rooms(string zone)
        {
            // Makes a zone's room table on first use, so any zone name is accepted; SmartFoxServer
            // 2X refuses a login to a zone it has not been set up with.
            if (!zones.TryGetValue(zone, out Dictionary<int, ServerRoom> rooms))
            {
                zones[zone] = rooms = new Dictionary<int, ServerRoom>();
            }
            return rooms;
        }

        private void Join(Session s, int roomId)
        {
            if (s.Room != null && s.Room.Id == roomId)
            {
                ISFSObject error = Msg("joinerr");
                error.PutUtfString("err", "User " + s.Name + " is already in room " + roomId);
                Send(s, error);
                return;
            }
            if (s.Room != null)
            {
                Leave(s);
            }
            Dictionary<int, ServerRoom> rooms = Rooms(s.Zone);
            // Makes the room on the first join to it, where SmartFoxServer 2X answers a join to a
            // room that does not exist with a join error.
            if (!rooms.TryGetValue(roomId, out ServerRoom room))
            {
                rooms[roomId] = room = new ServerRoom { Id = roomId, Name = "Room " + roomId };
                ISFSObject added = Msg("roomadd");
                added.PutSFSObject("room", RoomSummary(room));
                foreach (Session other in sessions.FindAll(x => x.Zone == s.Zone && x != s))
                {
                    Send(other, added);
                }
            }
            ISFSObject enter = Msg("uenter");
            enter.PutInt("r", room.Id);
            enter.PutSFSObject("u", UserWire(s, true));
            foreach (Session other in room.Users)
            {
                Send(other, enter);
            }
            room.Users.Add(s);
            s.Room = room;

            ISFSObject full = RoomSummary(room);
            var vars = new SFSArray();
            room.Vars.ForEach(v => vars.AddSFSObject(v.Var));
            var users = new SFSArray();
            room.Users.ForEach(u => users.AddSFSObject(UserWire(u, true)));
            full.PutSFSArray("vars", vars);
            full.PutSFSArray("users", users);
            ISFSObject joined = Msg("join");
            joined.PutSFSObject("room", full);
            Send(s, joined);
        }

        // Tells everyone in the room (the leaver too) and drops the leaver's non-persistent room variables.
        private void Leave(Session s)
        {
            ServerRoom room = s.Room;
            ISFSObject exit = Msg("uexit");
            exit.PutInt("r", room.Id);
            exit.PutSFSObject("u", UserWire(s, false));
            foreach (Session u in room.Users)
            {
                Send(u, exit);
            }
            room.Users.Remove(s);
            s.Room = null;

            var dropped = new SFSArray();
            foreach (var v in room.Vars.FindAll(v => v.Owner == s.Id && !v.Var.GetBool("p")))
            {
                room.Vars.Remove(v);
                ISFSObject gone = new SFSObject();
                gone.PutUtfString("n", v.Var.GetUtfString("n"));
                gone.PutSFSObject("v", null);
                gone.PutBool("p", false);
                dropped.AddSFSObject(gone);
            }
            if (dropped.Size() > 0)
            {
                ISFSObject update = Msg("rvars");
                update.PutInt("r", room.Id);
                update.PutSFSArray("vars", dropped);
                room.Users.ForEach(u => Send(u, update));
            }
        }

        private ServerRoom TargetRoom(Session s, SFSObject msg)
        {
            if (msg.ContainsKey("r"))
            {
                Rooms(s.Zone).TryGetValue(msg.GetInt("r"), out ServerRoom room);
                return room;
            }
            return s.Room;
        }

        private void SetRoomVariables(Session s, SFSObject msg)
        {
            ServerRoom room = TargetRoom(s, msg);
            if (room == null)
            {
                return;
            }
            ISFSArray vars = msg.GetSFSArray("vars");
            for (int i = 0; i < vars.Size(); i++)
            {
                ISFSObject v = vars.GetSFSObject(i);
                string name = v.GetUtfString("n");
                // Any sender may replace or delete any variable here, private ones too, whereas
                // SmartFoxServer 2X lets only the owner change a private room variable.
                room.Vars.RemoveAll(x => x.Var.GetUtfString("n") == name);
                if (!v.IsNull("v"))
                {
                    room.Vars.Add((v, s.Id));
                }
            }
            ISFSObject update = Msg("rvars");
            update.PutInt("r", room.Id);
            update.PutSFSArray("vars", vars);
            room.Users.ForEach(u => Send(u, update));
        }

        private void SetUserVariables(Session s, SFSObject msg)
        {
            ISFSArray vars = msg.GetSFSArray("vars");
            for (int i = 0; i < vars.Size(); i++)
            {
                ISFSObject v = vars.GetSFSObject(i);
                string name = v.GetUtfString("n");
                s.Vars.RemoveAll(x => x.GetUtfString("n") == name);
                if (!v.IsNull("v"))
                {
                    s.Vars.Add(v);
                }
            }
            ISFSObject update = Msg("uvars");
            update.PutSFSObject("u", UserWire(s, false));
            update.PutSFSArray("vars", vars);
            var told = new List<Session> { s };
            if (s.Room != null)
            {
                told.AddRange(s.Room.Users.FindAll(u => u != s));
            }
            told.ForEach(u => Send(u, update));
        }

        private void PublicMessage(Session s, SFSObject msg)
        {
            ServerRoom room = TargetRoom(s, msg);
            if (room == null || !room.Users.Contains(s))
            {
                return;
            }
            ISFSObject outgoing = Msg("pub");
            outgoing.PutInt("r", room.Id);
            outgoing.PutSFSObject("s", UserWire(s, false));
            outgoing.PutUtfString("m", msg.GetUtfString("m"));
            if (msg.ContainsKey("p"))
            {
                outgoing.PutSFSObject("p", msg.GetSFSObject("p"));
            }
            room.Users.ForEach(u => Send(u, outgoing));
        }

        private void PrivateMessage(Session s, SFSObject msg)
        {
            Session to = sessions.Find(x => x.Id == msg.GetInt("to") && x.Zone == s.Zone);
            if (to == null)
            {
                return;
            }
            ISFSObject outgoing = Msg("priv");
            outgoing.PutSFSObject("s", UserWire(s, false));
            outgoing.PutUtfString("m", msg.GetUtfString("m"));
            if (msg.ContainsKey("p"))
            {
                outgoing.PutSFSObject("p", msg.GetSFSObject("p"));
            }
            Send(to, outgoing);
            if (to != s)
            {
                Send(s, outgoing);
            }
        }

        private void Extension(Session s, SFSObject msg)
        {
            ServerRoom room = TargetRoom(s, msg);
            if (room == null)
            {
                return;
            }
            ISFSObject outgoing = Msg("ext");
            outgoing.PutUtfString("cmd", msg.GetUtfString("cmd"));
            outgoing.PutSFSObject("p", msg.GetSFSObject("p"));
            outgoing.PutInt("r", room.Id);
            // Relays the request to the other users in the room, whereas SmartFoxServer 2X hands
            // extension requests to server-side extension code and clients get only what that code
            // sends.
            room.Users.FindAll(u => u != s).ForEach(u => Send(u, outgoing));
        }

        private static ISFSObject RoomSummary(ServerRoom room)
        {
            ISFSObject o = new SFSObject();
            o.PutInt("id", room.Id);
            o.PutUtfString("n", room.Name);
            // The summary carries only id, name and a false game flag, with none of the group,
            // capacity or user count that SmartFoxServer 2X room data has.
            o.PutBool("g", false);
            return o;
        }

        private static ISFSObject UserWire(Session s, bool withVars)
        {
            ISFSObject o = new SFSObject();
            o.PutInt("id", s.Id);
            o.PutUtfString("n", s.Name);
            if (withVars)
            {
                var vars = new SFSArray();
                s.Vars.ForEach(v => vars.AddSFSObject(v));
                o.PutSFSArray("vars", vars);
            }
            return o;
        }

        private static ISFSObject Msg(string command)
        {
            ISFSObject o = new SFSObject();
            o.PutUtfString("c", command);
            return o;
        }

        private static void Send(Session s, ISFSObject msg)
        {
            byte[] payload = msg.ToBinary().Bytes;
            try
            {
                lock (s.WriteLock)
                {
                    // Frames each message as a 4-byte length in this machine's byte order followed
                    // by the object's bytes, whereas SmartFoxServer 2X packets start with a flags
                    // byte and a big-endian length.
                    s.Stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                    s.Stream.Write(payload, 0, payload.Length);
                }
            }
            catch (Exception)
            {
                // Its reader sees the broken connection and cleans up.
            }
        }
    }
}
