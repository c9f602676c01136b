// Stand-in for the chat server's IRC side: the few lines the chat client uses (NICK, CAP, JOIN, PART, PING/PONG, PRIVMSG to a channel's members).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    internal sealed class IrcServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly object gate = new object();
        private readonly List<Member> members = new List<Member>();
        private readonly List<string> received = new List<string>();
        private int nextId = 1;
        private volatile bool stopped;

        private sealed class Member
        {
            public TcpClient Client;
            public StreamWriter Writer;
            public string Nick = "";
            public bool Tags;
            public readonly HashSet<string> Channels = new HashSet<string>();
        }

        public IrcServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "IRC accept" }.Start();
        }

        public int Port { get; }

        /// <summary>Every line the clients sent, as "nick: line", oldest first.</summary>
        public List<string> Received
        {
            get { lock (gate) return new List<string>(received); }
        }

        /// <summary>Sends "PING :tmi.twitch.tv" to every client, as the chat server does now and then.</summary>
        public void Ping()
        {
            lock (gate)
            {
                members.ForEach(m => Send(m, "PING :tmi.twitch.tv"));
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            lock (gate)
            {
                members.ForEach(m => m.Client.Close());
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
                var m = new Member { Client = client, Writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n" } };
                lock (gate)
                {
                    members.Add(m);
                }
                new Thread(() => Serve(m)) { IsBackground = true, Name = "IRC client" }.Start();
            }
        }

        private void Serve(Member m)
        {
            try
            {
                var reader = new StreamReader(m.Client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Handle(m, line);
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            lock (gate)
            {
                members.Remove(m);
            }
            m.Client.Close();
        }

        private void Handle(Member m, string line)
        {
            lock (gate)
            {
                received.Add(m.Nick + ": " + line);
                string[] parts = line.Split(' ', 2);
                string arg = parts.Length > 1 ? parts[1] : "";
                switch (parts[0])
                {
                    // Sends no welcome replies, unlike the Twitch chat server, which answers a
                    // login with numbered welcome lines.
                    case "NICK":
                        m.Nick = arg;
                        break;
                    // Only notes whether tags were asked for and sends no reply, where the Twitch
                    // chat server answers a capability request with CAP ACK.
                    case "CAP":
                        m.Tags |= arg.Contains("twitch.tv/tags");
                        break;
                    // Joins without any reply, where the Twitch chat server echoes the JOIN back
                    // and sends the channel's name list.
                    case "JOIN":
                        m.Channels.Add(arg.ToLowerInvariant());
                        break;
                    case "PART":
                        m.Channels.Remove(arg.ToLowerInvariant());
                        break;
                    case "PING":
                        Send(m, "PONG " + arg);
                        break;
                    case "PRIVMSG":
                        string channel = arg.Split(' ')[0].ToLowerInvariant();
                        int id = nextId++;
                        string plain = ":" + m.Nick + "!" + m.Nick + "@" + m.Nick + ".tmi.twitch.tv PRIVMSG " + arg;
                        foreach (Member other in members)
                        {
                            if (other == m || !other.Channels.Contains(channel)) continue;
                            Send(other, other.Tags ? "@badge-info=;badges=;color=;display-name=" + m.Nick + ";emotes=;id=" + id + ";mod=0;user-type= " + plain : plain);
                        }
                        break;
                }
            }
        }

        private static void Send(Member m, string line)
        {
            try
            {
                m.Writer.WriteLine(line);
                m.Writer.Flush();
            }
            catch (Exception)
            {
                // Gone; its reader ends it.
            }
        }
    }
}
