// Stand-in for Unity's UnityEngine.XR input devices (headless): no headset or controller is connected unless a test connects one.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputDeviceCharacteristics : uint
    {
        None = 0,
        Left = 1 << 8,
        Right = 1 << 9,
        LeftHand = Left
    }

    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string usageName) { name = usageName; }

        public string name { get; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<Vector3> devicePosition = new InputFeatureUsage<Vector3>("DevicePosition");
        public static readonly InputFeatureUsage<Quaternion> deviceRotation = new InputFeatureUsage<Quaternion>("DeviceRotation");
        public static readonly InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static readonly InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static readonly InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static readonly InputFeatureUsage<float> grip = new InputFeatureUsage<float>("Grip");
        public static readonly InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
    }

    public struct HapticCapabilities
    {
        public bool supportsImpulse { get; internal set; }
    }

    // A handle on a connected device; the default handle is not valid and reads nothing.
    public struct InputDevice : IEquatable<InputDevice>
    {
        internal readonly ulong m_Id;

        internal InputDevice(ulong id) { m_Id = id; }

        internal XRDeviceState State => InputDevices.Find(m_Id);

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<float> usage, out float value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Vector2> usage, out Vector2 value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Vector3> usage, out Vector3 value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Quaternion> usage, out Quaternion value) => TryGet(usage.name, out value);

        private bool TryGet<T>(string usage, out T value)
        {
            XRDeviceState state = State;
            if (state != null && state.features.TryGetValue(usage, out object v) && v is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        public bool TryGetHapticCapabilities(out HapticCapabilities capabilities)
        {
            // Any connected device reports impulse support here, while Unity asks the device
            // itself, so a device without haptics still answers true.
            XRDeviceState state = State;
            capabilities = new HapticCapabilities { supportsImpulse = state != null };
            return state != null;
        }

        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            // Pulses are only recorded for tests to read, with the amplitude clamped to 0 to 1,
            // and nothing vibrates; false comes only from an invalid or disconnected handle.
            XRDeviceState state = State;
            if (state == null) return false;
            state.impulses.Add((channel, Mathf.Clamp01(amplitude), duration));
            return true;
        }

        public bool Equals(InputDevice other) => m_Id == other.m_Id;
        public override bool Equals(object obj) => obj is InputDevice d && Equals(d);
        public override int GetHashCode() => m_Id.GetHashCode();
        public static bool operator ==(InputDevice a, InputDevice b) => a.m_Id == b.m_Id;
        public static bool operator !=(InputDevice a, InputDevice b) => a.m_Id != b.m_Id;
    }

    internal sealed class XRDeviceState
    {
        public ulong id;
        public string name;
        public InputDeviceCharacteristics characteristics;
        public readonly Dictionary<string, object> features = new Dictionary<string, object>();
        public readonly List<(uint channel, float amplitude, float duration)> impulses = new List<(uint, float, float)>();
    }

    public static class InputDevices
    {
        internal static readonly List<XRDeviceState> s_Devices = new List<XRDeviceState>();
        private static ulong s_NextId;

        internal static XRDeviceState Find(ulong id)
        {
            if (id == 0) return null;
            foreach (XRDeviceState d in s_Devices)
                if (d.id == id) return d;
            return null;
        }

        internal static InputDevice Add(string name, InputDeviceCharacteristics characteristics)
        {
            XRDeviceState state = new XRDeviceState { id = ++s_NextId, name = name, characteristics = characteristics };
            s_Devices.Add(state);
            return new InputDevice(state.id);
        }

        // A device matches when it has every asked characteristic.
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            foreach (XRDeviceState d in s_Devices)
                if ((d.characteristics & desiredCharacteristics) == desiredCharacteristics)
                    inputDevices.Add(new InputDevice(d.id));
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class InteractionToolkitNamespace { }
}
