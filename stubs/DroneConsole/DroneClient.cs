// Stand-in for the drone program in the room (and the admin side or a crew member): a SmartFox client that logs
// into zone "Drone", joins a room, sends what the drone sends and records what it receives. The drone console
// and the tests both use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace StandInDrone
{
    /// <summary>What a DroneClient got: a public message, an extension response, a room or user variable
    /// update, a user entering or leaving. Cmd is the message, command or variable name.</summary>
    public sealed class Received
    {
        public string Kind;
        public string Cmd;
        public ISFSObject Data;
        public int SenderId;
        /// <summary>For a variable update: the variable as it is now (null when deleted).</summary>
        public BaseVariable Variable;
        public override string ToString() => Kind + " " + Cmd + " from " + SenderId + " " + (Data?.ToJson() ?? ValueOf(Variable));

        // The variable's value as text (the variable has only typed getters).
        private static string ValueOf(BaseVariable v)
        {
            if (v == null) return "";
            if (v.IsNull()) return "null";
            foreach (Func<object> get in new Func<object>[] { () => v.GetBoolValue(), () => v.GetIntValue(), v.GetStringValue, v.GetSFSObjectValue })
            {
                try
                {
                    return get().ToString();
                }
                catch (InvalidCastException)
                {
                }
            }
            return "?";
        }
    }

    /// <summary>A SmartFox client (thread-safe mode: its events fire on Pump) playing the drone: logs into zone
    /// "Drone" (or the simulator's zone), joins a room, sends what the drone sends, and records what it receives.</summary>
    public class DroneClient : IDisposable
    {
        public const string Public = "pub";
        public const string Private = "priv";
        public const string Extension = "ext";
        public const string RoomVar = "rvar";
        public const string UserVar = "uvar";
        public const string Enter = "enter";
        public const string Exit = "exit";

        public readonly SmartFox Sfs = new SmartFox { ThreadSafeMode = true };
        private readonly List<Received> received = new List<Received>();

        /// <summary>Connects to the server at host ("127.0.0.1" or "127.0.0.1:9933"), logs in as name (with user
        /// variable "us" when given) and joins the room; throws when a step does not finish within 5 s.</summary>
        public DroneClient(string host, int roomId, string name = "drone", ISFSObject us = null, string zone = "Drone")
        {
            Sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => Record(Public, (string)e.Params["message"], e.Params["data"] as ISFSObject, ((User)e.Params["sender"]).Id));
            Sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, e => Record(Private, (string)e.Params["message"], e.Params["data"] as ISFSObject, ((User)e.Params["sender"]).Id));
            Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Record(Extension, (string)e.Params["cmd"], e.Params["params"] as ISFSObject, 0));
            Sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, e =>
            {
                Room room = (Room)e.Params["room"];
                foreach (string n in (ArrayList)e.Params["changedVars"]) Record(RoomVar, n, null, 0, room.GetVariable(n) as BaseVariable);
            });
            Sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, e =>
            {
                User user = (User)e.Params["user"];
                foreach (string n in (ArrayList)e.Params["changedVars"]) Record(UserVar, n, null, user.Id, user.GetVariable(n) as BaseVariable);
            });
            Sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, e => Record(Enter, ((User)e.Params["user"]).Name, null, ((User)e.Params["user"]).Id));
            Sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, e => Record(Exit, ((User)e.Params["user"]).Name, null, ((User)e.Params["user"]).Id));
            bool connected = false, loggedIn = false;
            Sfs.AddEventListener(SFSEvent.CONNECTION, e => connected = (bool)e.Params["success"]);
            Sfs.AddEventListener(SFSEvent.LOGIN, e => loggedIn = true);
            Sfs.AddEventListener(SFSEvent.ROOM_JOIN, e => Room = (Room)e.Params["room"]);

            Sfs.Connect(new ConfigData { Host = host, Zone = zone });
            Expect(() => connected, "no connection to " + host);
            Sfs.Send(new LoginRequest(name, "", zone, new SFSObject()));
            Expect(() => loggedIn, "no login");
            if (us != null)
            {
                Sfs.Send(new SetUserVariablesRequest(new List<UserVariable> { new SFSUserVariable("us", us) }));
            }
            Sfs.Send(new JoinRoomRequest(roomId));
            Expect(() => Room != null, "room " + roomId + " not joined");
        }

        public Room Room { get; private set; }

        public int Id => Sfs.MySelf.Id;

        /// <summary>A user in the drone's room as the drone sees it (with its user variables), or null.</summary>
        public User UserInRoom(int id) => Room?.GetUserById(id);

        /// <summary>Everything received so far (from others), oldest first.</summary>
        public List<Received> Received
        {
            get { lock (received) return received.ToList(); }
        }

        public void Clear()
        {
            lock (received) received.Clear();
        }

        /// <summary>Handles what arrived.</summary>
        public void Pump() => Sfs.ProcessEvents();

        /// <summary>The first thing received (of the given kind, by default any) named cmd, or null.</summary>
        public Received Get(string cmd, string kind = null) => Received.FirstOrDefault(r => r.Cmd == cmd && (kind == null || r.Kind == kind));

        public List<Received> All(string cmd, string kind = null) => Received.Where(r => r.Cmd == cmd && (kind == null || r.Kind == kind)).ToList();

        /// <summary>Waits until the program's message/command/variable named cmd arrives; returns it, or null.</summary>
        public Received WaitFor(string cmd, float seconds = 10f, string kind = null)
        {
            Received found = null;
            WaitUntil(() => (found = Get(cmd, kind)) != null, seconds);
            return found;
        }

        /// <summary>A public message to the room, as the drone sends (the program gets PUBLIC_MESSAGE cmd/data).</summary>
        public void SendPublic(string cmd, ISFSObject data = null) => Sfs.Send(new PublicMessageRequest(cmd, data ?? new SFSObject()));

        /// <summary>An extension request; the server passes it to the others in the room as an extension response.</summary>
        public void SendExtension(string cmd, ISFSObject data = null) => Sfs.Send(new ExtensionRequest(cmd, data ?? new SFSObject()));

        /// <summary>Sets room variables of the drone's room (everyone there gets ROOM_VARIABLES_UPDATE).</summary>
        public void SetRoomVariables(params RoomVariable[] vars)
        {
            Sfs.Send(new SetRoomVariablesRequest(vars));
            foreach (RoomVariable v in vars) WaitFor(v.Name, 5f, RoomVar);
        }

        public void SetRoomVariable(string name, object value) => SetRoomVariables(new SFSRoomVariable(name, value));

        public virtual void Dispose()
        {
            Sfs.RemoveAllEventListeners();
            Sfs.Disconnect();
        }

        /// <summary>Pumps until done or the time is up; true when done (the tests run engine frames meanwhile).</summary>
        protected virtual bool WaitUntil(Func<bool> done, float seconds) => PumpUntil(done, seconds);

        private void Record(string kind, string cmd, ISFSObject data, int sender, BaseVariable variable = null)
        {
            if (kind == Public && sender == Sfs.MySelf?.Id) return;
            lock (received) received.Add(new Received { Kind = kind, Cmd = cmd, Data = data, SenderId = sender, Variable = variable });
        }

        private void Expect(Func<bool> done, string failure)
        {
            if (!PumpUntil(done, 5f)) throw new InvalidOperationException("drone client: " + failure);
        }

        private bool PumpUntil(Func<bool> done, float seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                Pump();
                if (done()) return true;
                System.Threading.Thread.Sleep(2);
            }
            return false;
        }
    }
}
