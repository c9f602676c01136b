// Stand-in-only hooks (not in Unity) for the XR stand-in: connect a headset or controller, set what it reports, read the haptic pulses sent to it.
using System.Collections.Generic;
using UnityEngine.XR;

namespace UnityEngine.StandIn
{
    public static class XRDevices
    {
        public static UnityEngine.XR.InputDevice Connect(string name, InputDeviceCharacteristics characteristics)
            => UnityEngine.XR.InputDevices.Add(name, characteristics);

        public static void Disconnect(UnityEngine.XR.InputDevice device)
        {
            XRDeviceState state = device.State;
            if (state != null) UnityEngine.XR.InputDevices.s_Devices.Remove(state);
        }

        public static void DisconnectAll() => UnityEngine.XR.InputDevices.s_Devices.Clear();

        public static void SetFeature<T>(UnityEngine.XR.InputDevice device, InputFeatureUsage<T> usage, T value)
        {
            XRDeviceState state = device.State;
            if (state != null) state.features[usage.name] = value;
        }

        public static IReadOnlyList<(uint channel, float amplitude, float duration)> HapticImpulses(UnityEngine.XR.InputDevice device)
            => (IReadOnlyList<(uint, float, float)>)device.State?.impulses ?? new List<(uint, float, float)>();
    }
}
