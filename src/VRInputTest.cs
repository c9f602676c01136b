/*
 * Tests XR input on the left hand. At start it logs the camera's stereo separation and sends a
 * half-amplitude, one-second pulse on channel 0 to every left-hand device that reports haptic
 * capabilities, whatever supportsImpulse says. UpdateNo checks the menu button and the index
 * triggers through the XR manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class VRInputTest : MonoBehaviour
{
    InputDevice leftHandDevice;
    bool menuButtonRelease = false;
    bool isMenuPressed = false;
    void Start()
    {
        Debug.Log("stereo separation" + Camera.main.stereoSeparation);
        List<UnityEngine.XR.InputDevice> inputDevices = new List<UnityEngine.XR.InputDevice>();
        UnityEngine.XR.InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.LeftHand, inputDevices);
        foreach (var item in inputDevices)
        {
            HapticCapabilities capabilities;

            if (item.TryGetHapticCapabilities(out capabilities))
            {
                Debug.Log("haptics " + capabilities.supportsImpulse);
                uint channel = 0;
                float duration = 1f;
                float amplitude = 0.5f;
                item.SendHapticImpulse(channel, amplitude, duration);
            }
        }
    }

    void UpdateNo()
    {
        List<UnityEngine.XR.InputDevice> inputDevices = new List<UnityEngine.XR.InputDevice>();
        UnityEngine.XR.InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.LeftHand, inputDevices);
        if (inputDevices.Count > 0)
        {
            // With no left-hand device found, the previously stored device is kept.
            leftHandDevice = inputDevices[0];
        }
        bool menuButtonValue;
        leftHandDevice.TryGetFeatureValue(UnityEngine.XR.CommonUsages.menuButton, out menuButtonValue);

        // A click counts on release: pressed at the previous call and not pressed now, then a
        // full-amplitude one-second pulse.
        if (isMenuPressed && !menuButtonValue)
        {
            Debug.Log("Menu clicked");
            leftHandDevice.SendHapticImpulse(0, 1f, 1);
        }
        isMenuPressed = menuButtonValue;


       
        if (XRManager.Instance.GetLeftDown(XRManager.Button.PrimaryIndexTrigger))
        {
            Debug.Log("left down");
            return;
        }
        else if (XRManager.Instance.GetRightDown(XRManager.Button.PrimaryIndexTrigger))
        {
            Debug.Log("right down");
            return;
        }
    }
}
