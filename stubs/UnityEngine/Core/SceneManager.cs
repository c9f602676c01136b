// Stand-in for Unity's UnityEngine.SceneManagement (headless): scenes are built from the player's scene table (UnityEngine.StandIn.Scenes).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode { get; set; }
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle => m_Handle;
        public string name => SceneManager.Info(m_Handle)?.Name;
        /// <summary>
        /// The path is always built from the scene name under Assets/Scenes, while Unity returns
        /// the scene asset's real path.
        /// </summary>
        public string path => SceneManager.Info(m_Handle) is SceneManager.SceneInfo i ? "Assets/Scenes/" + i.Name + ".unity" : null;
        public int buildIndex => SceneManager.Info(m_Handle)?.BuildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(m_Handle)?.Loaded ?? false;
        /// <summary>
        /// Always false here, while Unity reports whether the scene has unsaved changes.
        /// </summary>
        public bool isDirty => false;
        public int rootCount => GetRootGameObjects().Length;

        public bool IsValid() => SceneManager.Info(m_Handle) != null;

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.RootObjects.Where(g => g.m_SceneHandle == h).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        private sealed class PendingLoad
        {
            public SceneSpec Spec;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public int ReadyFrame;
        }

        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static int s_NextHandle = 1;
        private static int s_Active;
        private static int? s_Building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            ResetState();
        }

        public static int sceneCount => s_Scenes.Count(p => p.Value.Loaded && p.Key > 0);
        public static int sceneCountInBuildSettings => Scenes.Count;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            if (old != scene) Engine.SafeInvoke(() => activeSceneChanged?.Invoke(old, scene));
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_Scenes.Where(p => p.Value.Loaded && p.Key > 0).Select(p => p.Key).ElementAtOrDefault(index));

        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(p => p.Value.Loaded && p.Value.Name == name).Key);

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Scenes.FirstOrDefault(p => p.Value.Loaded && p.Value.BuildIndex == buildIndex).Key);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), mode, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(Find(sceneBuildIndex), mode, null);
        public static void LoadScene(string sceneName, LoadSceneParameters parameters) => LoadScene(sceneName, parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            SceneSpec spec = Find(sceneName);
            if (spec == null) return null;
            AsyncOperation op = new AsyncOperation();
            Queue(spec, mode, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneSpec spec = Find(sceneBuildIndex);
            if (spec == null) return null;
            AsyncOperation op = new AsyncOperation();
            Queue(spec, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, this stub queues the
            // unload for any loaded scene.
            if (!scene.isLoaded) return null;
            AsyncOperation op = new AsyncOperation();
            int frame = Time.frameCount + 1;
            Engine.AddFrameTask(() =>
            {
                if (Time.frameCount < frame) return false;
                Unload(scene.handle);
                op.Complete();
                return true;
            });
            return op;
        }

        public static Scene CreateScene(string sceneName)
        {
            int h = s_NextHandle++;
            s_Scenes[h] = new SceneInfo { Name = sceneName, BuildIndex = -1, Loaded = true };
            return new Scene(h);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A null object, an unloaded scene or a child object makes this return silently, while
            // Unity reports an error in those cases.
            if (go == null || !scene.isLoaded || go.transform.parent != null) return;
            go.SetSceneRecursive(scene.handle);
        }

        // ---- stand-in internals ----

        internal static SceneInfo Info(int handle) => s_Scenes.TryGetValue(handle, out SceneInfo i) ? i : null;

        internal static int CreationHandle => s_Building ?? s_Active;

        internal static void ResetState()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Scenes[Engine.DontDestroyOnLoadSceneHandle] = new SceneInfo { Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
            s_Active = s_NextHandle++;
            s_Scenes[s_Active] = new SceneInfo { Name = "", BuildIndex = -1, Loaded = true };
            s_Building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        /// <summary>Builds the named scene now (used by the player and tests to start a scene).</summary>
        internal static Scene LoadNow(SceneSpec spec, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.RootObjects.ToArray())
                {
                    if (go.m_SceneHandle != Engine.DontDestroyOnLoadSceneHandle && !go.m_Destroyed) Engine.DestroyNow(go);
                }
                foreach (int h in s_Scenes.Keys.ToArray())
                {
                    if (h > 0 && s_Scenes[h].Loaded)
                    {
                        s_Scenes[h].Loaded = false;
                        Scene gone = new Scene(h);
                        Engine.SafeInvoke(() => sceneUnloaded?.Invoke(gone));
                        s_Scenes.Remove(h);
                    }
                }
            }
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneInfo { Name = spec.Name, BuildIndex = Scenes.IndexOf(spec.Name), Loaded = true };
            Scene scene = new Scene(handle);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = new Scene(s_Active);
                s_Active = handle;
                Time.LevelLoadTime = Time.time;
                Engine.SafeInvoke(() => activeSceneChanged?.Invoke(old, scene));
            }
            int? outer = s_Building;
            s_Building = handle;
            try
            {
                Scenes.Build(spec, scene);
            }
            finally
            {
                s_Building = outer;
            }
            Engine.SafeInvoke(() => sceneLoaded?.Invoke(scene, mode));
            return scene;
        }

        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            foreach (PendingLoad p in s_Pending.ToArray())
            {
                if (Time.frameCount < p.ReadyFrame) continue;
                if (p.Operation != null && !p.Operation.allowSceneActivation)
                {
                    p.Operation.progress = 0.9f;
                    continue;
                }
                s_Pending.Remove(p);
                LoadNow(p.Spec, p.Mode);
                p.Operation?.Complete();
            }
        }

        private static void Unload(int handle)
        {
            foreach (GameObject go in Engine.RootObjects.ToArray())
            {
                if (go.m_SceneHandle == handle && !go.m_Destroyed) Engine.DestroyNow(go);
            }
            if (s_Scenes.TryGetValue(handle, out SceneInfo info) && info.Loaded)
            {
                info.Loaded = false;
                Scene gone = new Scene(handle);
                Engine.SafeInvoke(() => sceneUnloaded?.Invoke(gone));
                s_Scenes.Remove(handle);
            }
        }

        private static void Queue(SceneSpec spec, LoadSceneMode mode, AsyncOperation op)
        {
            if (spec == null) return;
            // A plain load happens at the start of the next frame; an async one a frame later.
            s_Pending.Add(new PendingLoad { Spec = spec, Mode = mode, Operation = op, ReadyFrame = Time.frameCount + (op != null ? 2 : 1) });
        }

        private static SceneSpec Find(string name)
        {
            SceneSpec spec = Scenes.Get(name);
            if (spec == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
            return spec;
        }

        private static SceneSpec Find(int index)
        {
            SceneSpec spec = Scenes.Get(index);
            if (spec == null)
            {
                Debug.LogError("Cannot load scene: Invalid scene with build index: " + index);
            }
            return spec;
        }
    }
}
