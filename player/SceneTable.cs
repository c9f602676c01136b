// The scene table: stands in for the program's Unity scenes. Each scene names its root components
// (each on its own object named after the type) and, one per line, what the scene file wired together.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

public static class SceneTable
{
    private sealed class Row
    {
        public string Scene;
        public string[] Components;
        public string[] Lines;
    }

    // Build order = build index. Type names are looked up in the program's assembly when the table is
    // installed; a name that is not compiled (yet) is left out of its scene.
    private static readonly Row[] Rows =
    {
        new Row
        {
            Scene = "Loading",
            Components = new[] { "Loading", "ServerSettingsPopup", "PrivayPolicyTC", "XRManager" },
            Lines = new[]
            {
                "PrivayPolicyTC + TMPro.TextMeshProUGUI",
                "ServerSettingsPopup.popupObject.activeSelf = false",
                "Loading.settingsPopup = ServerSettingsPopup.popupObject",
                "Loading.TC_PrivacypolicyWindow = PrivayPolicyTC",
            },
        },
        new Row
        {
            Scene = "LoadingScene",
            Components = new[] { "LoadingScreen" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "MenuPC",
            Components = new[] { "LoadingFade", "SoundManager", "CameraController", "SmartfoxManager", "GameStateManager", "ResourceCheck", "MainMenu" },
            Lines = new[]
            {
                "ResourceCheck > ResourceCanvas",
            },
        },
    };

    /// <summary>The scene the player starts with: the one holding Loading (or, while Loading is not compiled, the first scene that has a compiled component).</summary>
    public static string FirstScene
    {
        get
        {
            SceneSpec holder = Scenes.All.FirstOrDefault(s => s.Components.Any(t => t.Name == "Loading"))
                ?? Scenes.All.FirstOrDefault(s => s.Components.Count > 0)
                ?? Scenes.All.FirstOrDefault();
            return holder?.Name;
        }
    }

    /// <summary>Installs the table into the engine's scene registry (replacing what was there).</summary>
    public static void Install()
    {
        Scenes.Clear();
        foreach (Row row in Rows)
        {
            List<Type> types = new List<Type>();
            foreach (string name in row.Components)
            {
                Type t = Resolve(name);
                if (t != null) types.Add(t);
            }
            Scenes.Register(row.Scene, types, row.Lines);
        }
    }

    /// <summary>A type of the program (the Game assembly) by full or simple name; null when it is not compiled.</summary>
    public static Type Resolve(string typeName)
    {
        Assembly game = GameAssembly;
        Type t = game.GetType(typeName, false);
        if (t != null) return t;
        return game.GetTypes().FirstOrDefault(x => x.Name == typeName);
    }

    private static Assembly s_Game;

    private static Assembly GameAssembly => s_Game ?? (s_Game = Assembly.Load("Game"));
}
