using System;
using System.IO;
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
}
