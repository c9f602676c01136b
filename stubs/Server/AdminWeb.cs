// Stand-in for the admin web API: each action answers from data/<action>.json; what a client saves is kept in memory and read back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    internal sealed class AdminWeb : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string dataDir;
        private readonly ConcurrentDictionary<string, string> replies = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, JsonNode> savedPresets = new ConcurrentDictionary<string, JsonNode>();
        private readonly ConcurrentQueue<string> requested = new ConcurrentQueue<string>();
        private readonly Action<TcpClient> otherProtocol;
        private volatile bool stopped;

        /// <summary>otherProtocol gets the connections that do not start with an HTTP request (SmartFox clients
        /// given the server's one address).</summary>
        public AdminWeb(int port, string dataDir, Action<TcpClient> otherProtocol = null)
        {
            this.dataDir = dataDir;
            this.otherProtocol = otherProtocol;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "HTTP accept" }.Start();
        }

        public int Port { get; }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        public List<string> Requested => new List<string>(requested);

        public void SetReply(string action, string json)
        {
            replies[action] = json;
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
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
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    if (otherProtocol != null && !StartsLikeHttp(client))
                    {
                        otherProtocol(client);
                        return;
                    }
                    Serve(client);
                });
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string head = ReadHead(stream);
                    string[] lines = head.Split("\r\n");
                    string[] first = lines[0].Split(' ');
                    string method = first[0];
                    string target = first.Length > 1 ? first[1] : "/";
                    int length = 0;
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(line.Substring(15).Trim(), out length);
                        }
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n == 0) break;
                        read += n;
                    }
                    (int status, string type, byte[] content) = (500, "text/plain", new byte[0]);
                    try
                    {
                        (status, type, content) = Route(method, target, Encoding.UTF8.GetString(body));
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("HTTP " + target + ": " + e);
                    }
                    string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Internal Server Error";
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type
                        + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(content, 0, content.Length);
                }
                catch (Exception e) when (e is IOException || e is SocketException)
                {
                    // The client went away.
                }
            }
        }

        // An HTTP request starts with a method name; a SmartFox frame with its length (four bytes, the last 0).
        private static bool StartsLikeHttp(TcpClient client)
        {
            byte[] first = new byte[4];
            try
            {
                client.Client.ReceiveTimeout = 5000;
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                int n = 0;
                while (n < 4 && DateTime.UtcNow < end)
                {
                    int got = client.Client.Receive(first, 0, 4, SocketFlags.Peek);
                    if (got == 0) break;
                    n = got;
                    if (n < 4) Thread.Sleep(1);
                }
                client.Client.ReceiveTimeout = 0;
                return n < 4 || first[3] != 0;
            }
            catch (SocketException)
            {
                return true;
            }
        }

        private static string ReadHead(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0) break;
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n') break;
            }
            return Encoding.ASCII.GetString(head.ToArray());
        }

        private (int, string, byte[]) Route(string method, string target, string body)
        {
            requested.Enqueue(target);
            int q = target.IndexOf('?');
            string path = q < 0 ? target : target.Substring(0, q);
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            switch (path)
            {
                case "/":
                    return Text(200, "text/plain", "ok");
                case "/admin/apisessions.php":
                case "/admin/api.php":
                    query.TryGetValue("action", out string action);
                    return Action(action ?? "", method, query, body);
                case "/ipcheck.php":
                    return Action("ipcheck", method, query, body);
                case "/data/image_10mb.png":
                    return (200, "image/png", Png.Large);
            }
            string name = path.StartsWith("/data/") ? Path.GetFileName(path) : "";
            if (name.EndsWith(".png"))
            {
                return (200, "image/png", Png.Small);
            }
            if (name.EndsWith(".json") && File.Exists(Path.Combine(dataDir, name)))
            {
                return Text(200, "application/json", Fill(File.ReadAllText(Path.Combine(dataDir, name))));
            }
            return Text(404, "text/plain", "not found");
        }

        // A data file is either the reply itself, or {"keyParam": name, "replies": {value: reply}, "notFound": reply}
        // to pick the reply by the value of one query parameter.
        private (int, string, byte[]) Action(string action, string method, Dictionary<string, string> query, string body)
        {
            if (action == "clientupdateallpilotpresets" && method == "POST")
            {
                foreach (JsonNode preset in JsonNode.Parse(body).AsArray())
                {
                    savedPresets[preset["id"].ToJsonString()] = preset.DeepClone();
                }
            }
            string file = Path.Combine(dataDir, action + ".json");
            if (!replies.TryGetValue(action, out string text))
            {
                if (action.Length == 0 || action.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(file))
                {
                    return Text(404, "application/json", "{\"success\":0,\"error\":\"unknown action\"}");
                }
                text = File.ReadAllText(file);
            }
            JsonNode reply = JsonNode.Parse(Fill(text));
            if (reply is JsonObject keyed && keyed["keyParam"] != null)
            {
                query.TryGetValue(keyed["keyParam"].GetValue<string>(), out string key);
                reply = keyed["replies"]?[key ?? ""] ?? keyed["notFound"];
            }
            if (action == "getpilotpresets" && reply?["info"] is JsonArray info)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    if (savedPresets.TryGetValue(info[i]["id"].ToJsonString(), out JsonNode saved))
                    {
                        foreach (var field in saved.AsObject())
                        {
                            info[i][field.Key] = field.Value.DeepClone();
                        }
                    }
                }
            }
            return Text(200, "application/json", reply?.ToJsonString() ?? "{}");
        }

        private string Fill(string text)
        {
            return text.Replace("{base}", "http://127.0.0.1:" + Port + "/").Replace("{hostport}", "127.0.0.1:" + Port);
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (string part in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = Uri.UnescapeDataString((eq < 0 ? part : part.Substring(0, eq)).Replace('+', ' '));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
                result.TryAdd(key, value);
            }
            return result;
        }

        private static (int, string, byte[]) Text(int status, string type, string text)
        {
            return (status, type, Encoding.UTF8.GetBytes(text));
        }
    }
}
