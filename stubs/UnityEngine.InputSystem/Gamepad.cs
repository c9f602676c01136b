// Stand-in for the Input System's UnityEngine.InputSystem.Gamepad (headless): no pad is connected unless a test connects one; its buttons and sticks move only when a test moves them; rumble is only recorded.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Gamepad
    {
        internal static readonly List<Gamepad> s_All = new List<Gamepad>();

        internal float m_LowFrequency;
        internal float m_HighFrequency;

        // The pad used last; null while none is connected.
        public static Gamepad current { get; internal set; }

        public static IReadOnlyList<Gamepad> all => s_All;

        public ButtonControl buttonNorth { get; } = new ButtonControl();
        public ButtonControl buttonSouth { get; } = new ButtonControl();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonWest { get; } = new ButtonControl();
        public ButtonControl leftShoulder { get; } = new ButtonControl();
        public ButtonControl leftTrigger { get; } = new ButtonControl();
        public ButtonControl rightTrigger { get; } = new ButtonControl();
        public StickControl leftStick { get; } = new StickControl();
        public StickControl rightStick { get; } = new StickControl();

        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            m_LowFrequency = Mathf.Clamp01(lowFrequency);
            m_HighFrequency = Mathf.Clamp01(highFrequency);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    // A button or trigger. A change made by a test shows from the next frame on, one change per frame.
    public class ButtonControl
    {
        private readonly List<(int frame, bool down)> m_Changes = new List<(int, bool)>();

        private bool StateAt(int frame)
        {
            bool down = false;
            foreach ((int f, bool d) in m_Changes)
                if (f <= frame) down = d;
            return down;
        }

        public bool isPressed => StateAt(Time.frameCount);
        public bool wasPressedThisFrame => StateAt(Time.frameCount) && !StateAt(Time.frameCount - 1);
        public bool wasReleasedThisFrame => !StateAt(Time.frameCount) && StateAt(Time.frameCount - 1);

        public float ReadValue() => isPressed ? 1f : 0f;

        internal void Schedule(bool down)
        {
            int frame = Time.frameCount + 1;
            if (m_Changes.Count > 0 && m_Changes[m_Changes.Count - 1].frame >= frame)
                frame = m_Changes[m_Changes.Count - 1].frame + 1;
            // Changes older than the previous frame are folded into one.
            bool settled = StateAt(Time.frameCount - 1);
            m_Changes.RemoveAll(c => c.frame < Time.frameCount - 1);
            m_Changes.Insert(0, (Time.frameCount - 2, settled));
            m_Changes.Add((frame, down));
        }
    }

    // A two-axis stick, each axis -1 to 1.
    public class StickControl
    {
        internal Vector2 m_Value;

        public Vector2 ReadValue() => m_Value;
    }
}
