// Stand-in for Unity's UnityEngine.Debug (headless): logs to the console; errors and exceptions are counted by the engine.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// This is fixed at true. Unity gives true only in the Editor and in development builds,
        /// and false in release players.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Engine.WriteLog(LogType.Log, ToText(message), null);
        /// <summary>
        /// The context is ignored in this stub, and all the other context overloads ignore it too.
        /// Unity keeps the context with the log entry so the Editor can highlight that object.
        /// </summary>
        public static void Log(object message, Object context) => Engine.WriteLog(LogType.Log, ToText(message), null);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogWarning(object message) => Engine.WriteLog(LogType.Warning, ToText(message), null);
        public static void LogWarning(object message, Object context) => Engine.WriteLog(LogType.Warning, ToText(message), null);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogError(object message) => Engine.WriteLog(LogType.Error, ToText(message), new StackTrace(1, true).ToString());
        public static void LogError(object message, Object context) => Engine.WriteLog(LogType.Error, ToText(message), new StackTrace(1, true).ToString());
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            Engine.WriteLog(LogType.Exception, exception.GetType().Name + ": " + exception.Message, ScriptFrames(exception.StackTrace));
        }

        public static void LogAssertion(object message) => Engine.WriteLog(LogType.Assert, ToText(message), new StackTrace(1, true).ToString());

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }

        /// <summary>
        /// Every DrawLine and DrawRay overload does nothing here. Unity draws these lines in the
        /// Scene view, and in the Game view when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        /// <summary>
        /// Break and ClearDeveloperConsole do nothing here. Unity's Break pauses the Editor, and
        /// ClearDeveloperConsole clears the console shown in development builds.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }

        // The frames of the scripts, without the stand-in engine's reflection frames.
        private static string ScriptFrames(string stack)
        {
            if (stack == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (string line in stack.Split('\n'))
            {
                string t = line.TrimStart();
                if (t.StartsWith("at System.Reflection.") || t.StartsWith("at System.RuntimeMethodHandle") || t.StartsWith("at UnityEngine.StandIn.Engine.")) continue;
                if (sb.Length > 0) sb.Append('\n');
                sb.Append(line.TrimEnd('\r'));
            }
            return sb.ToString();
        }

        private static string ToText(object message)
        {
            if (message == null) return "Null";
            if (message is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return message.ToString();
        }
    }
}
