// Stand-in for Unity's UnityEngine.Application (headless): paths, platform facts and Quit, which ends the player loop.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32,
        Lumin = 33,
        Stadia = 34,
        CloudRendering = 35
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Spanish = 34,
        Unknown = 42
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_PersistentDataPath;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;

        /// <summary>Folder for PlayerPrefs and saved files; settable by the player and tests (created on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    // Unity builds this path from the company and product names; here it comes
                    // from this environment variable or a fixed folder under the system temp path.
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "unity-standin-data");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "unity-standin-cache");
        public static string consoleLogPath => "";
        public static string absoluteURL => "";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isBatchMode => true;
        public static bool isFocused => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static RuntimePlatform platform { get; internal set; } = DefaultPlatform();
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; internal set; } = "1.0";
        public static string unityVersion => "2020.3.0f1";
        public static string identifier { get; internal set; } = "com.company.product";
        public static string productName { get; internal set; } = "Product";
        public static string companyName { get; internal set; } = "Company";
        public static string cloudProjectId => "";
        public static string buildGUID => "";
        /// <summary>
        /// Fixed at English, while Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static bool isShowingSplashScreen => false;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (Engine.QuitRequested) return;
            if (wantsToQuit != null)
            {
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                {
                    bool ok = true;
                    Engine.SafeInvoke(() => ok = f());
                    if (!ok) return;
                }
            }
            ExitCode = exitCode;
            Engine.QuitRequested = true;
            Engine.SafeInvoke(() => quitting?.Invoke());
            Engine.SendApplicationQuit();
        }

        internal static int ExitCode;

        /// <summary>
        /// Unity hands the URL to the system to open; here it is only written to the log.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => Scenes.Has(levelName);
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0 && levelIndex < Scenes.Count;

        /// <summary>
        /// Always true here, while Unity returns true only once the user has granted that access.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) => true;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            // The operation is already complete when returned and no prompt is shown, unlike
            // Unity, where it finishes only after the user answers.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetState()
        {
            ExitCode = 0;
            runInBackground = true;
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = DefaultPlatform();
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            wantsToQuit = null;
            quitting = null;
            focusChanged = null;
            lowMemory = null;
        }

        private static RuntimePlatform DefaultPlatform()
        {
            if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
            if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
            return RuntimePlatform.LinuxPlayer;
        }
    }

    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }
}
