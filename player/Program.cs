// The start: does what the Unity player does for this program (builds the first scene, runs frames
// in real time until Application.Quit) and stands in for screen, mouse and keyboard via stdin lines.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandInPlayer
{
    public static class Program
    {
        // Application.targetFrameRate when the program sets one, else 60 frames a second.
        private static double FrameSeconds => Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : 1.0 / 60.0;

        public static int Main(string[] args)
        {
            string dataDir = DataFolder(args);
            Engine.Reset();
            Application.persistentDataPath = dataDir;
            SceneTable.Install();
            string first = StartScene(args) ?? SceneTable.FirstScene;
            if (first == null)
            {
                Console.Error.WriteLine("The scene table has no scene.");
                return 1;
            }
            if (!Scenes.Has(first))
            {
                Console.Error.WriteLine("No scene " + first + " in the scene table: " + string.Join(", ", Scenes.All.Select(s => s.Name)));
                return 1;
            }

            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() => ReadInput(lines)) { IsBackground = true, Name = "stdin" };
            reader.Start();

            double quitAfter = QuitAfter(args);
            Commands commands = new Commands();
            Stopwatch clock = Stopwatch.StartNew();
            Scenes.Load(first);
            while (!Engine.QuitRequested)
            {
                double frameStart = clock.Elapsed.TotalSeconds;
                while (!commands.Waiting && !Engine.QuitRequested && lines.TryDequeue(out string line))
                {
                    commands.Execute(line);
                }
                if (Engine.QuitRequested) break;
                Engine.Frame();
                if (quitAfter > 0 && clock.Elapsed.TotalSeconds >= quitAfter) Application.Quit();
                double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - frameStart);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            Console.Out.Flush();
            return Engine.ExitCode;
        }

        // --data <dir>, else $DRONEGAME_DATA, else the user's local application-data folder.
        private static string DataFolder(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data") return Path.GetFullPath(args[i + 1]);
            }
            string env = Environment.GetEnvironmentVariable("DRONEGAME_DATA");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "dronegame");
        }

        // --scene <name>: starts in that scene of the table (one that no code loads) instead of the first.
        private static string StartScene(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--scene") return args[i + 1];
            }
            return null;
        }

        // --quit-after <seconds>: quits by itself (for scripted runs).
        private static double QuitAfter(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--quit-after" && double.TryParse(args[i + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double s)) return s;
            }
            return 0;
        }

        private static void ReadInput(ConcurrentQueue<string> lines)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length > 0) lines.Enqueue(line.Trim());
            }
        }
    }
}
