// Stand-in for Unity's UnityEngine.Time (headless): frame clock advanced by the stand-in frame loop in real time.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        public static float time { get; internal set; }
        /// <summary>
        /// This and unscaledTimeAsDouble are widened from the float values here, so they carry no
        /// more precision than time and unscaledTime; in Unity they are kept as doubles.
        /// </summary>
        public static double timeAsDouble => time;
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static double unscaledTimeAsDouble => unscaledTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeSinceLevelLoad => time - LevelLoadTime;
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get; internal set; }
        public static float realtimeSinceStartup => (float)UnityEngine.StandIn.Engine.RealSeconds;
        public static double realtimeSinceStartupAsDouble => UnityEngine.StandIn.Engine.RealSeconds;
        public static int captureFramerate { get; set; }

        internal static float LevelLoadTime;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            smoothDeltaTime = 0f;
            fixedTime = 0f;
            fixedUnscaledTime = 0f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            frameCount = 0;
            s_TimeScale = 1f;
            LevelLoadTime = 0f;
            inFixedTimeStep = false;
        }
    }
}
