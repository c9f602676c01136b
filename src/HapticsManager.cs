/*
 * Plays vibration pulses received over the network in a "haptics" message, on a gamepad when one
 * is connected and otherwise on the XR controllers. OnHapticsReceive appends each pulse to a left
 * or right queue, stamped with its arrival time. Update drains each queue one pulse at a time. It
 * waits for the previous pulse's duration to run out and for the next pulse to have aged by
 * DroneSettings.videoLag. Amplitudes arrive on a 0 to 255 scale and durations in milliseconds, and
 * both are converted before they reach the motors.
 */
using Network;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;


public class HapticsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently woken instance.
    /// </summary>
    public static HapticsManager Instance;
    /// <summary>
    /// One pulse holds amplitude a on a 0 to 255 scale, a duration in milliseconds, its receive
    /// time in Time.time seconds, and a sharpness that defaults to 128 when the message omits it.
    /// </summary>
    public struct HapticData
    {
        public int a;
        public int duration;
        public int sharpness;
        public float timeStamp;

        public HapticData(int amplitude, int duration , float time , int sharpness = 128)
        {
            a = amplitude;
            this.duration = duration;
            this.sharpness = sharpness;
            this.timeStamp = time;
        }
    }

    private bool isPlaying = true;

    public Queue<HapticData> leftData = new Queue<HapticData>();
    public Queue<HapticData> rightData = new Queue<HapticData>();

    /// <summary>
    /// Seconds left of the pulse now playing on each side; Update counts these down and plays the
    /// next pulse once they drop below zero.
    /// </summary>
    private float leftDuration;
    private float rightDuration;

    /// <summary>
    /// Last speed sent to each gamepad motor. SetMotorSpeeds takes both motors at once, so each
    /// side resends the other side's stored value.
    /// </summary>
    private float gamepadLeftSpeed;
    private float gamepadRightSpeed;

    private float hapticTime;

    private ISFSObject sfso;

    private ISFSArray left;
    private ISFSArray right;

    private int leftIndex;
    private int rightIndex;

    public float currentLeftAmplitude;
    public float currentRightAmplitude;

    private bool iosPlaying;
    private float iosPlayTimeStamp;
    private float iosPlayStartTimeStamp;
    private float ioslastEventDuration;

    #region  Monobehaviour
    private void Awake()
    {
        NetworkManager.Instance.AddMessageListener("haptics" , OnHapticsReceive);
        Instance = this;
    }

    private void OnDestroy()
    {
        NetworkManager.Instance.RemoveMessageListener("haptics" , OnHapticsReceive);
        isPlaying = false;
    }

    // Update is called once per frame
    void Update()
    {
        leftDuration -= Time.deltaTime;
        rightDuration -= Time.deltaTime;


        // The left side acts only when its pulse has run out and the queue is either empty or its
        // head has waited videoLag seconds. For example, with videoLag 0.3, a pulse received at
        // Time.time 10.0 plays on the first frame at or after 10.3. While the head is too fresh,
        // the motor keeps its current speed.
        if (leftDuration < 0 && (leftData.Count == 0 || Time.time - leftData.Peek().timeStamp >= DroneSettings.videoLag))
        {
            if (leftData.Count > 0)
            {
                var e = leftData.Dequeue();

                if (Gamepad.current != null)
                {
                    // Maps 0 to 255 onto the 0 to 1 motor range; for example, 128 becomes about
                    // 0.502.
                    gamepadLeftSpeed = e.a / 255f;
                    Gamepad.current.SetMotorSpeeds(gamepadLeftSpeed, gamepadRightSpeed);
                }
                else
                {
                    SetVibrationLeft(e.a, e.duration);
                }

                // Converts milliseconds to seconds; for example, dt 90 holds this pulse for 0.09 s
                // before the next one is considered.
                leftDuration = e.duration * 0.001f;
            }
            else 
            {
               // With nothing queued, the left gamepad motor is zeroed on each frame, while the XR
               // path sends nothing, because each pulse sent there was given its own duration.
               gamepadLeftSpeed = 0;
                if (Gamepad.current != null)
                {
                    Gamepad.current.SetMotorSpeeds(gamepadLeftSpeed, gamepadRightSpeed);
                }

            }
        }

        if (rightDuration < 0)
        {
            if (rightData.Count > 0)
            {
                var e = rightData.Peek();
                // Returning here ends Update. Nothing follows this block, so the left side has
                // already been handled this frame; the wait is the same videoLag delay used on the
                // left.
                if (Time.time - e.timeStamp < DroneSettings.videoLag)
                {
                    return;
                }

                e =  rightData.Dequeue();
                rightDuration = e.duration * 0.001f;

                if (Gamepad.current != null)
                {
                    gamepadRightSpeed = e.a / 255f;
                    Gamepad.current.SetMotorSpeeds(gamepadLeftSpeed, gamepadRightSpeed);
                }
                else
                {
                    iOSRestartHaptic();
                    SetVibrationRight(e.a, e.duration, e.sharpness);
                }
            }
            else
            {
                gamepadRightSpeed = 0;
                if (Gamepad.current != null)
                {
                    Gamepad.current.SetMotorSpeeds(gamepadLeftSpeed, gamepadRightSpeed);
                }
                else
                {
                    iOSStopHapptic();
                }
            }
        }
    }
    #endregion

    void iOSRestartHaptic()
    {
    }

    void iOSStopHapptic()
    {
    }

    /// <summary>
    /// Lets haptics keep playing while the microphone records. Only iOS silences haptics during
    /// recording, so on other platforms there is nothing to change.
    /// </summary>
    public static void AllowHapticswithMic()
    {
    }

    #region Haptics
    /// <summary>
    /// Drains the left queue on its own, waiting out each pulse's duration, or 0.05 s when the
    /// queue is empty, until OnDestroy clears isPlaying. This loop applies no videoLag wait.
    /// </summary>
    private IEnumerator UpdateLeftHaptics()
    {
        while (isPlaying)
        {
            if (leftData.Count > 0)
            {
                var e = leftData.Dequeue();
                SetVibrationLeft(e.a, e.duration);
                yield return new WaitForSeconds(e.duration * 0.001f);
            }
            else
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    /// <summary>
    /// Right-side counterpart of UpdateLeftHaptics, which also passes each pulse's sharpness.
    /// </summary>
    private IEnumerator UpdateRightHaptics()
    {
        while (isPlaying)
        {
            if (rightData.Count > 0)
            {
                var e = rightData.Dequeue();
                SetVibrationRight(e.a, e.duration, e.sharpness);
                yield return new WaitForSeconds(e.duration * 0.001f);
            }
            else
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    #endregion

    private void OnHapticsReceive(BaseEvent evt)
    {
        // Every pulse in one message gets the same Time.time stamp. Once videoLag has passed,
        // those pulses play back to back, each after the previous one's duration.
        ISFSObject data = (SFSObject)evt.Params["data"];

        ISFSArray left = data.GetSFSArray("left");
        // A missing or empty array is skipped, so a message may carry pulses for one side only.
        if (left!=null && left.Count > 0)
        {
            for (int i = 0; i < left.Count; i++)
            {
                ISFSObject item = left.GetSFSObject(i);
                int a = item.GetInt("a");
                int dt = item.GetInt("dt");
                leftData.Enqueue( new HapticData(a, dt, Time.time) );
            }
        }
        
        ISFSArray right = data.GetSFSArray("right");
        if (right != null && right.Count > 0)
        {

            for (int i = 0; i < right.Count; i++)
            {
                ISFSObject item = right.GetSFSObject(i);
                int a = item.GetInt("a");
                int dt = item.GetInt("dt");
                HapticData d;
                // Only right pulses read the optional "s" sharpness key; left pulses always take
                // the default 128.
                if (item.ContainsKey("s"))
                {
                    d = new HapticData(a,dt,Time.time, item.GetInt("s"));
                }
                else
                {
                    d = new HapticData(a, dt, Time.time);
                }
                rightData.Enqueue(d);
            }
        }
    }

    /// <summary>
    /// Builds a sample message in the layout OnHapticsReceive reads, with two pulses per side at
    /// amplitude 100 and durations of 50 and 90 ms, and logs it as JSON. OnHapticsReceive does not
    /// read the "sq" and "o" keys.
    /// </summary>
    private void HapticFormat()
    {
        ISFSObject data = new SFSObject();
        data.PutInt("sq", 1);
        data.PutBool("o", false);

        ISFSArray left = new SFSArray();
        left.AddSFSObject(CreateElemet(100, 50));
        left.AddSFSObject(CreateElemet(100, 90));

        ISFSArray right = new SFSArray();
        right.AddSFSObject(CreateElemet(100, 50));
        right.AddSFSObject(CreateElemet(100, 90));

        data.PutSFSArray("left", left);
        data.PutSFSArray("right", right);

        Debug.Log("haptic "+ data.ToJson());
    }

    private ISFSObject CreateElemet(int a , int dt)
    {
        SFSObject d = new SFSObject();
        d.PutInt("a", a);
        d.PutInt("dt", dt);

        return d;
    }

    /// <summary>
    /// Converts to the units passed to XRManager, amplitude from 0 to 1 and duration in seconds;
    /// for example, 255 and 200 become 1.0 and 0.2.
    /// </summary>
    public void SetVibrationLeft(int amplitude, int duration)
    {
        XRManager.Instance.SendLeftHaptics(amplitude / 255f,duration * 0.001f);

    }

    /// <summary>
    /// Applies the same amplitude and duration conversion as the left side, sent to the right
    /// controller.
    /// </summary>
    public void SetVibrationRight(int amplitude, int duration, int sharpness = 128)
    {
        Debug.Log("vibration");

        XRManager.Instance.SendRightHaptics(amplitude / 255f, duration * 0.001f);

    }
}
