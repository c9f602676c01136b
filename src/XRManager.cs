using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Reads the XR headset and hand controllers once per frame and answers button, stick and hand
/// queries for the rest of the game. It also drives the gamepad hub. One instance lives for the
/// whole run, from the first scene on.
/// </summary>
public class XRManager : MonoBehaviour
{
    public static XRManager Instance;

    /// <summary>
    /// Controller buttons, the same on either hand.
    /// </summary>
    public enum Button
    {
        PrimaryIndexTrigger,
        PrimaryHandTrigger,
        Menu
    }

    /// <summary>
    /// An analog trigger counts as pressed past this value.
    /// </summary>
    private const float PressThreshold = 0.5f;
    private const int ButtonCount = 3;

    public Transform headTransform;
    public Transform leftHand;
    public Transform rightHand;

    [SerializeField]
    private GameObject laserPointer;

    public ControllerType controllerType = ControllerType.None;

    /// <summary>
    /// True while the right hand points; pulling the other hand's index trigger switches hands.
    /// </summary>
    public bool isRightActive = true;

    /// <summary>
    /// Grip force from 0 to 1: index 0 is the right hand, index 1 the left.
    /// </summary>
    public float[] clutchForces = new float[2];

    private readonly bool[] leftNow = new bool[ButtonCount];
    private readonly bool[] leftBefore = new bool[ButtonCount];
    private readonly bool[] rightNow = new bool[ButtonCount];
    private readonly bool[] rightBefore = new bool[ButtonCount];
    private Vector2 leftAxis;
    private Vector2 rightAxis;

    private readonly List<InputDevice> devices = new List<InputDevice>();
    private int lastFrame = -1;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        Refresh();
        RalveLixInputManager.Poll();
    }

    public bool GetLeft(Button button)
    {
        Refresh();
        return leftNow[(int)button];
    }

    public bool GetLeftDown(Button button)
    {
        Refresh();
        return leftNow[(int)button] && !leftBefore[(int)button];
    }

    public bool GetLeftUp(Button button)
    {
        Refresh();
        return !leftNow[(int)button] && leftBefore[(int)button];
    }

    public bool GetRight(Button button)
    {
        Refresh();
        return rightNow[(int)button];
    }

    public bool GetRightDown(Button button)
    {
        Refresh();
        return rightNow[(int)button] && !rightBefore[(int)button];
    }

    public Vector2 GetLeftAxis()
    {
        Refresh();
        return leftAxis;
    }

    public Vector2 GetRightAxis()
    {
        Refresh();
        return rightAxis;
    }

    /// <summary>
    /// Vibrates the left controller; amplitude from 0 to 1, duration in seconds.
    /// </summary>
    public void SendLeftHaptics(float amplitude, float duration)
    {
        SendHaptics(InputDeviceCharacteristics.Left, amplitude, duration);
    }

    /// <summary>
    /// Vibrates the right controller; amplitude from 0 to 1, duration in seconds.
    /// </summary>
    public void SendRightHaptics(float amplitude, float duration)
    {
        SendHaptics(InputDeviceCharacteristics.Right, amplitude, duration);
    }

    /// <summary>
    /// A short light pulse on the pointing hand when it moves over a UI element.
    /// </summary>
    public void UIHoverHaptic()
    {
        if (isRightActive)
        {
            SendRightHaptics(0.1f, 0.05f);
        }
        else
        {
            SendLeftHaptics(0.1f, 0.05f);
        }
    }

    public void SetLaserPointer(bool active)
    {
        laserPointer.SetActive(active);
    }

    /// <summary>
    /// Reads both hands once per frame, keeping last frame's buttons for the Down and Up queries.
    /// </summary>
    private void Refresh()
    {
        if (lastFrame == Time.frameCount)
        {
            return;
        }
        lastFrame = Time.frameCount;

        ReadHand(InputDeviceCharacteristics.Left, leftNow, leftBefore, out leftAxis, out clutchForces[1]);
        ReadHand(InputDeviceCharacteristics.Right, rightNow, rightBefore, out rightAxis, out clutchForces[0]);

        int trigger = (int)Button.PrimaryIndexTrigger;
        if (rightNow[trigger] && !rightBefore[trigger])
        {
            isRightActive = true;
        }
        else if (leftNow[trigger] && !leftBefore[trigger])
        {
            isRightActive = false;
        }
    }

    private void ReadHand(InputDeviceCharacteristics side, bool[] now, bool[] before, out Vector2 axis, out float grip)
    {
        for (int i = 0; i < ButtonCount; i++)
        {
            before[i] = now[i];
            now[i] = false;
        }
        axis = Vector2.zero;
        grip = 0f;

        devices.Clear();
        InputDevices.GetDevicesWithCharacteristics(side, devices);
        foreach (InputDevice device in devices)
        {
            float trigger;
            if (device.TryGetFeatureValue(CommonUsages.trigger, out trigger) && trigger > PressThreshold)
            {
                now[(int)Button.PrimaryIndexTrigger] = true;
            }
            float gripValue;
            if (device.TryGetFeatureValue(CommonUsages.grip, out gripValue))
            {
                grip = Mathf.Max(grip, gripValue);
                if (gripValue > PressThreshold)
                {
                    now[(int)Button.PrimaryHandTrigger] = true;
                }
            }
            bool menu;
            if (device.TryGetFeatureValue(CommonUsages.menuButton, out menu) && menu)
            {
                now[(int)Button.Menu] = true;
            }
            Vector2 stick;
            if (device.TryGetFeatureValue(CommonUsages.primary2DAxis, out stick) && stick.sqrMagnitude > axis.sqrMagnitude)
            {
                axis = stick;
            }
        }
    }

    private void SendHaptics(InputDeviceCharacteristics side, float amplitude, float duration)
    {
        devices.Clear();
        InputDevices.GetDevicesWithCharacteristics(side, devices);
        foreach (InputDevice device in devices)
        {
            device.SendHapticImpulse(0, Mathf.Clamp01(amplitude), duration);
        }
    }
}
