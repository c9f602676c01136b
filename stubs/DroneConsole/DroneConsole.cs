// Stand-in for the drone program in the room, played by hand: joins a room of the stand-in server as the drone,
// sends what each typed line says and prints what the room sends it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace StandInDrone
{
    public static class DroneConsole
    {
        private const string Usage = "usage: DroneConsole <roomId> [--name drone] [--host 127.0.0.1[:9933]]";

        public static int Main(string[] args)
        {
            string name = "drone", host = "127.0.0.1";
            if (args.Length % 2 == 0 || !int.TryParse(args[0], out int roomId))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--name": name = args[i + 1]; break;
                    case "--host": host = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            using (DroneClient drone = new DroneClient(host, roomId, name))
            {
                Console.WriteLine("in room " + roomId + " as " + name + " (user " + drone.Id + ")");
                BlockingCollection<string> lines = new BlockingCollection<string>();
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                    lines.CompleteAdding();
                }) { IsBackground = true }.Start();
                int shown = 0;
                while (!lines.IsCompleted)
                {
                    if (lines.TryTake(out string line, 10))
                    {
                        if (line.Trim() == "quit") break;
                        try
                        {
                            Execute(drone, line);
                        }
                        catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidCastException || e is InvalidOperationException)
                        {
                            Console.Error.WriteLine("'" + line + "': " + e.Message);
                        }
                    }
                    drone.Pump();
                    List<Received> all = drone.Received;
                    for (; shown < all.Count; shown++)
                    {
                        // The avatar and voice streams ($Udp.*) come many times a second: not printed.
                        if (!all[shown].Cmd.StartsWith("$Udp.")) Console.WriteLine(all[shown]);
                    }
                }
            }
            return 0;
        }

        /// <summary>Sends what one typed line says: "ext &lt;cmd&gt; [json object]" (an extension request),
        /// "pub &lt;message&gt; [json object]" (a public message) or "rvar &lt;name&gt; &lt;json value&gt;" (a
        /// persistent room variable). Whole numbers are sent as int, other numbers as double.</summary>
        public static void Execute(DroneClient drone, string line)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            if (parts.Length < 2 || (parts[0] == DroneClient.RoomVar && parts.Length < 3)) throw new FormatException("ext <cmd> [json], pub <message> [json], rvar <name> <json>, quit");
            JsonElement json = JsonDocument.Parse(parts.Length > 2 ? parts[2] : "{}").RootElement;
            switch (parts[0])
            {
                case DroneClient.Extension: drone.SendExtension(parts[1], (ISFSObject)Value(json)); break;
                case DroneClient.Public: drone.SendPublic(parts[1], (ISFSObject)Value(json)); break;
                case DroneClient.RoomVar: drone.SetRoomVariables(new SFSRoomVariable(parts[1], Value(json)) { IsPersistent = true }); break;
                default: throw new FormatException("unknown command " + parts[0]);
            }
        }

        // A JSON value as the SmartFox value it stands for: int, double, string, bool, null, SFSObject or SFSArray.
        private static object Value(JsonElement json)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Number:
                    if (json.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && json.TryGetInt32(out int i)) return i;
                    return json.GetDouble();
                case JsonValueKind.String: return json.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null: return null;
                case JsonValueKind.Object:
                    SFSObject o = new SFSObject();
                    foreach (JsonProperty p in json.EnumerateObject())
                    {
                        switch (Value(p.Value))
                        {
                            case int v: o.PutInt(p.Name, v); break;
                            case double v: o.PutDouble(p.Name, v); break;
                            case string v: o.PutUtfString(p.Name, v); break;
                            case bool v: o.PutBool(p.Name, v); break;
                            case ISFSObject v: o.PutSFSObject(p.Name, v); break;
                            case ISFSArray v: o.PutSFSArray(p.Name, v); break;
                            default: throw new FormatException("no null in an object");
                        }
                    }
                    return o;
                default:
                    SFSArray a = new SFSArray();
                    foreach (JsonElement e in json.EnumerateArray())
                    {
                        switch (Value(e))
                        {
                            case int v: a.AddInt(v); break;
                            case double v: a.AddDouble(v); break;
                            case string v: a.AddUtfString(v); break;
                            case ISFSObject v: a.AddSFSObject(v); break;
                            case null: a.AddNull(); break;
                            default: throw new FormatException("an array holds numbers, strings, objects and nulls");
                        }
                    }
                    return a;
            }
        }
    }
}
