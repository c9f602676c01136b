// Stand-in-only hooks (not in Unity) for the Input System stand-in: connect a gamepad, press its buttons, move its sticks, read its rumble, press an action.
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.StandIn
{
    public static class Gamepads
    {
        public static Gamepad Connect()
        {
            Gamepad pad = new Gamepad();
            Gamepad.s_All.Add(pad);
            Gamepad.current = pad;
            return pad;
        }

        public static void Disconnect(Gamepad pad)
        {
            Gamepad.s_All.Remove(pad);
            if (Gamepad.current == pad)
                Gamepad.current = Gamepad.s_All.Count > 0 ? Gamepad.s_All[Gamepad.s_All.Count - 1] : null;
        }

        public static void DisconnectAll()
        {
            Gamepad.s_All.Clear();
            Gamepad.current = null;
        }

        // Down from the next frame on.
        public static void Press(ButtonControl button) => button.Schedule(true);

        public static void Release(ButtonControl button) => button.Schedule(false);

        // Down for one frame, up the frame after.
        public static void Tap(ButtonControl button)
        {
            button.Schedule(true);
            button.Schedule(false);
        }

        public static void SetStick(StickControl stick, Vector2 value) => stick.m_Value = Vector2.ClampMagnitude(value, 1f);

        // The last SetMotorSpeeds values (0 when never set).
        public static (float low, float high) MotorSpeeds(Gamepad pad) => (pad.m_LowFrequency, pad.m_HighFrequency);

        // A press of the control behind an action: raises its started event.
        public static void Press(InputAction action) => action.Start();
    }
}
