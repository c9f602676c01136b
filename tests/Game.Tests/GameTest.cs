using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Each test starts a fresh engine with the player's scene table, its own data folder and,
    /// where it asks, the stand-in server on free ports, chosen through the program's own server setting.</summary>
    public abstract class GameTest : IDisposable
    {
        protected StandInServer Server;
        private readonly string dataDir;

        protected GameTest()
        {
            Engine.Reset();
            ProgramStatics.Restore();
            Gamepads.DisconnectAll();
            XRDevices.DisconnectAll();
            Gloves.DisconnectAll();
            dataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            SceneTable.Install();
        }

        /// <summary>Starts the stand-in server and stores it as the private server, as the settings popup does.</summary>
        protected void UsePrivateServer()
        {
            Server = StandInServer.Start(0, 0);
            PlayerPrefs.SetInt("prs_selected", 1);
            PlayerPrefs.SetString("serverip", "127.0.0.1:" + Server.HttpPort);
            DroneSettings.baseUrl = Server.BaseUrl;
            DroneSettings.host = Server.Host;
        }

        /// <summary>Ends the program and starts it again on the same data folder (PlayerPrefs as saved); the first scene is not loaded yet.</summary>
        protected void Restart()
        {
            Engine.Reset();
            ProgramStatics.Restore();
            Application.persistentDataPath = dataDir;
            SceneTable.Install();
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        protected static bool RunUntil(Func<bool> condition, float seconds = 10f) => Engine.RunUntil(condition, seconds);

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        protected static void AssertNoErrors() => Assert.True(Engine.ErrorCount == 0, string.Join("\n", Engine.LastErrors));

        public virtual void Dispose()
        {
            Engine.Reset();
            Server?.Dispose();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }

    /// <summary>The program's static fields as they were before the first test ran: each test starts from them,
    /// as each run of the program does (settings, flags, the instances and events of objects that are gone). The
    /// program's read-only singletons (plain classes) get their fields back, its read-only lists their items.</summary>
    internal static class ProgramStatics
    {
        private static List<(FieldInfo Field, object Holder, object Value)> s_First;

        public static void Restore()
        {
            if (s_First == null)
            {
                s_First = new List<(FieldInfo, object, object)>();
                foreach (Type t in typeof(MainMenu).Assembly.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral) continue;
                        try
                        {
                            Remember(f, null, f.GetValue(null));
                        }
                        catch (Exception)
                        {
                            // a type whose static constructor fails is left as it is
                        }
                    }
                }
                return;
            }
            foreach ((FieldInfo field, object holder, object value) in s_First)
            {
                if (field == null) Refill((IList)holder, (IList)value);
                else field.SetValue(holder, Fresh(value));
            }
        }

        private static void Remember(FieldInfo f, object holder, object value)
        {
            if (!f.IsInitOnly || holder != null)
            {
                s_First.Add((f, holder, Fresh(value)));
            }
            else if (value is IList list && !(value is Array))
            {
                s_First.Add((null, list, new ArrayList(list)));
            }
            else if (value != null && value.GetType().Assembly == typeof(MainMenu).Assembly && !(value is UnityEngine.Object))
            {
                foreach (FieldInfo inner in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Remember(inner, value, inner.GetValue(value));
                }
            }
        }

        private static void Refill(IList list, IList items)
        {
            list.Clear();
            foreach (object item in items) list.Add(item);
        }

        // Lists, dictionaries and sets are copied, so that what a test adds stays out of the next one.
        private static object Fresh(object value)
        {
            Type t = value?.GetType();
            if (t == null || !t.IsGenericType) return value;
            Type g = t.GetGenericTypeDefinition();
            if (g == typeof(List<>) || g == typeof(Dictionary<,>) || g == typeof(HashSet<>) || g == typeof(Queue<>))
            {
                return Activator.CreateInstance(t, value);
            }
            return value;
        }
    }
}
