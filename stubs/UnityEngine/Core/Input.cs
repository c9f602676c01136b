// Stand-in for Unity's legacy UnityEngine.Input (headless): keys, buttons, axes, mouse and touches fed by the player or tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude => Quaternion.identity;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 gravity => new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration => Vector3.zero;
        public float updateInterval { get; set; } = 0.0167f;
    }

    public static class Input
    {
        private static readonly ConcurrentQueue<KeyValuePair<KeyCode, int>> s_Queued = new ConcurrentQueue<KeyValuePair<KeyCode, int>>();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_ReleaseNext = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static string s_InputString = "";
        private static Gyroscope s_Gyro = new Gyroscope();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        /// <summary>
        /// These are fixed values: a mouse is always reported and touch never is, yet SetTouches
        /// can still make touchCount nonzero.
        /// </summary>
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static string inputString => s_InputString;
        public static Vector3 acceleration => Vector3.zero;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
        public static Gyroscope gyro => s_Gyro;
        public static bool compensateSensors { get; set; } = true;
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString => "";
        public static Vector2 compositionCursorPos { get; set; }

        internal static void SetTouches(Touch[] list)
        {
            s_Touches.Clear();
            if (list != null) s_Touches.AddRange(list);
        }
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool backButtonLeavesApp { get; set; }

        public static Touch GetTouch(int index) => s_Touches[index];

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        /// <summary>
        /// A key name Unity does not know gives false here, where Unity throws an
        /// ArgumentException; this stub also accepts any KeyCode enum name, ignoring case, through
        /// Enum.TryParse.
        /// </summary>
        public static bool GetKey(string name) => TryKey(name, out KeyCode k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out KeyCode k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out KeyCode k) && GetKeyUp(k);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// A button name outside the listed defaults falls back to a key name here, while Unity
        /// throws an ArgumentException for a button that is not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => ButtonKeys(buttonName, GetKey);
        public static bool GetButtonDown(string buttonName) => ButtonKeys(buttonName, GetKeyDown);
        public static bool GetButtonUp(string buttonName) => ButtonKeys(buttonName, GetKeyUp);

        /// <summary>
        /// Unlike Unity, the value is not smoothed: arrow or WASD keys give -1, 0 or 1 at once, and
        /// an axis Unity would reject as not set up gives 0 instead of throwing.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel":
                    return mouseScrollDelta.y;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Only the sign survives here, so a scroll delta of 0.3 reads as 1; Unity's raw value for
        /// analog axes keeps its size.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            float v = GetAxis(axisName);
            return v > 0f ? 1f : v < 0f ? -1f : 0f;
        }

        public static string[] GetJoystickNames() => new string[0];

        /// <summary>
        /// Clears held keys and axis overrides but not this frame's down and up sets, so GetKeyDown
        /// can still be true afterwards, unlike Unity, where all buttons read 0 for a frame.
        /// </summary>
        public static void ResetInputAxes()
        {
            s_Held.Clear();
            s_Axes.Clear();
        }

        // ---- fed by the player / tests ----

        internal static void QueuePress(KeyCode key) => s_Queued.Enqueue(new KeyValuePair<KeyCode, int>(key, 0));
        internal static void QueueHold(KeyCode key, bool held) => s_Queued.Enqueue(new KeyValuePair<KeyCode, int>(key, held ? 1 : 2));
        internal static void SetAxisValue(string axis, float value) => s_Axes[axis] = value;

        internal static void BeginFrame()
        {
            foreach (KeyCode k in s_ReleaseNext)
            {
                if (s_Held.Remove(k)) s_Up.Add(k);
            }
            s_ReleaseNext.Clear();
            while (s_Queued.TryDequeue(out KeyValuePair<KeyCode, int> item))
            {
                KeyCode k = item.Key;
                if (item.Value == 2)
                {
                    if (s_Held.Remove(k)) s_Up.Add(k);
                    continue;
                }
                if (s_Held.Add(k)) s_Down.Add(k);
                if (item.Value == 0) s_ReleaseNext.Add(k);
            }
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_InputString = "";
            mouseScrollDelta = Vector2.zero;
        }

        internal static void ResetState()
        {
            while (s_Queued.TryDequeue(out _)) { }
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_ReleaseNext.Clear();
            s_Axes.Clear();
            s_Touches.Clear();
            s_InputString = "";
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            s_Gyro = new Gyroscope();
        }

        private static bool TryKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name)) return false;
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "space": key = KeyCode.Space; return true;
                case "return": case "enter": key = KeyCode.Return; return true;
                case "escape": key = KeyCode.Escape; return true;
                case "up": key = KeyCode.UpArrow; return true;
                case "down": key = KeyCode.DownArrow; return true;
                case "left": key = KeyCode.LeftArrow; return true;
                case "right": key = KeyCode.RightArrow; return true;
                case "left shift": key = KeyCode.LeftShift; return true;
                case "right shift": key = KeyCode.RightShift; return true;
                case "left ctrl": key = KeyCode.LeftControl; return true;
                case "right ctrl": key = KeyCode.RightControl; return true;
                case "tab": key = KeyCode.Tab; return true;
                case "backspace": key = KeyCode.Backspace; return true;
            }
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') { key = KeyCode.A + (n[0] - 'a'); return true; }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') { key = KeyCode.Alpha0 + (n[0] - '0'); return true; }
            return Enum.TryParse(name, true, out key);
        }

        // Unity's default input manager buttons.
        private static bool ButtonKeys(string button, Func<KeyCode, bool> test)
        {
            switch (button)
            {
                case "Fire1": return test(KeyCode.LeftControl) || test(KeyCode.Mouse0);
                case "Fire2": return test(KeyCode.LeftAlt) || test(KeyCode.Mouse1);
                case "Fire3": return test(KeyCode.LeftShift) || test(KeyCode.Mouse2);
                case "Jump": return test(KeyCode.Space);
                case "Submit": return test(KeyCode.Return) || test(KeyCode.KeypadEnter) || test(KeyCode.Space);
                case "Cancel": return test(KeyCode.Escape);
                default: return TryKey(button, out KeyCode k) && test(k);
            }
        }
    }
}
