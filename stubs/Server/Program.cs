// Stand-in game server program: 127.0.0.1:9933 (SmartFox side), 127.0.0.1:80 (web API) and 127.0.0.1:6667 (chat) until stopped; options --sfs-port, --http-port, --data, --irc-port.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int sfsPort = 9933;
            int httpPort = 80;
            string dataDir = null;
            int ircPort = 6667;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--sfs-port": sfsPort = int.Parse(args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(args[i + 1]); break;
                    case "--data": dataDir = args[i + 1]; break;
                    case "--irc-port": ircPort = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: Server [--sfs-port N] [--http-port N] [--data DIR] [--irc-port N]");
                        return 2;
                }
            }
            using (StandInServer server = StandInServer.Start(sfsPort, httpPort, dataDir, ircPort))
            {
                Console.WriteLine("SmartFox side on 127.0.0.1:" + server.SfsPort + ", web API on " + server.BaseUrl + ", chat on 127.0.0.1:" + server.IrcPort);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }
    }
}
