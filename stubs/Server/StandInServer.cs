// Stand-in game server: starts the SmartFox side and the admin web API on 127.0.0.1 (port 0 picks a free port); the web port takes SmartFox clients too.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public sealed class StandInServer : IDisposable
    {
        private readonly SfsServer sfs;
        private readonly AdminWeb web;
        private IrcServer irc;

        private StandInServer(SfsServer sfs, AdminWeb web)
        {
            this.sfs = sfs;
            this.web = web;
        }

        /// <summary>Starts both sides; dataDir defaults to the ServerData folder next to the program.</summary>
        /// <summary>The chat (IRC) side listens on ircPort, by default 6667, or a free port when sfsPort is 0.</summary>
        public static StandInServer Start(int sfsPort = 9933, int httpPort = 80, string dataDir = null, int? ircPort = null)
        {
            dataDir ??= Path.Combine(AppContext.BaseDirectory, "ServerData");
            var sfs = new SfsServer(sfsPort);
            try
            {
                var server = new StandInServer(sfs, new AdminWeb(httpPort, dataDir, sfs.Adopt));
                server.irc = new IrcServer(ircPort ?? (sfsPort == 0 ? 0 : 6667));
                return server;
            }
            catch
            {
                sfs.Dispose();
                throw;
            }
        }

        public int SfsPort => sfs.Port;

        public int HttpPort => web.Port;

        public int IrcPort => irc.Port;

        /// <summary>Every line the chat clients sent, as "nick: line", oldest first.</summary>
        public List<string> IrcReceived => irc.Received;

        /// <summary>The chat server pings its clients ("PING :tmi.twitch.tv").</summary>
        public void IrcPing() => irc.Ping();

        /// <summary>For DroneSettings.baseUrl: "http://127.0.0.1:PORT/".</summary>
        public string BaseUrl => web.BaseUrl;

        /// <summary>For DroneSettings.host: "127.0.0.1:PORT" (the SmartFox client takes a port given in the host).</summary>
        public string Host => "127.0.0.1:" + SfsPort;

        /// <summary>Every HTTP request target (path and query) received, oldest first.</summary>
        public List<string> WebRequests => web.Requested;

        /// <summary>The users logged in now.</summary>
        public List<ServerUser> Users => sfs.Users;

        /// <summary>Kicks a user: its client gets CONNECTION_LOST with reason "kick".</summary>
        public void Kick(int userId) => sfs.Kick(userId);

        /// <summary>Replaces the data file of an action (same forms as the files) until the server stops.</summary>
        public void SetReply(string action, string json) => web.SetReply(action, json);

        public void Dispose()
        {
            sfs.Dispose();
            web.Dispose();
            irc?.Dispose();
        }
    }
}
