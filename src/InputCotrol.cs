/*
 * Turns stick and button input into drone commands sent through SmartfoxManager, animates the
 * seat's joystick models, and plays feedback clips. UpdateJoystickOne and UpdateJoystickTwo send
 * single axis codes past a 0.5 threshold and a centred code once on release. The Mixed builders
 * instead return combined 'code:speed;' strings for the caller to send. The per-axis active flags
 * let release be detected, and take-off, landing and coroutines switch isInputActive and
 * enableJoySticks. Awake stores this component in the static instance, so the last one awakened is
 * the one reached through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dissonance;
using Dissonance.Demo.Chat;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.Networking;
using UnityEngine.InputSystem;

public class InputCotrol : MonoBehaviour
{
    /// <summary>
    /// Checked before every send in this class; clearing it keeps flags, sounds and state updating
    /// without sending anything.
    /// </summary>
    public bool isSendCommands = true;

    public GameObject takeoffObject;
    public ButtonToggle takeOffToggle;
    public Text toggleText;

    public float moveSpeed = 5f;
    public float rotateSpeed = 10f;

    //UI
    public Text statusText;
    public GameObject mobileInputObject;
    public GameObject mobileJoystick;
    public Image mobileJoystickImage;
    public GameObject jumpButtonObject;
    [HideInInspector]
    public bool joystickOneEnabled = true;

    public Camera virtualCamera;
    public RenderTexture virtualTexture;
    public MeshRenderer targetRenderer;
    public Transform joystick1Trans;
    public Transform joystick2Trans;
    public GameObject joystick1Glow;
    public GameObject joystick2Glow;
    /// <summary>
    /// Set by JumpPressed and cleared only by OnEnable, OnLand and OnTakeOffFailed; JumpPressed and
    /// OnToggleLand read it to decide whether a press lands.
    /// </summary>
    public bool takeOff;
    float prevH;
    float prevV;
    /// <summary>
    /// Starts true in Awake and OnEnable, so the first OnLiveButtonClicked switches to the virtual
    /// camera.
    /// </summary>
    bool isLive = false;
    //Sounds Clips
    public AudioClip landClip;
    public AudioClip takeoffClip;

    public AudioClip rotate_centeredClip;
    public AudioClip rotate_leftClip;
    public AudioClip rotate_rightClip;

    public AudioClip move_centeredClip;
    public AudioClip move_upClip;
    public AudioClip move_downClip;

    public AudioClip sideways_centeredClip;
    public AudioClip move_leftClip;
    public AudioClip move_righClip;

    public AudioClip motion_centeredClip;
    public AudioClip motion_forwardClip;
    public AudioClip motion_backwardClip;

    //Commands
    public const string home = "nh_start";
    public const string land = "t0";
    public const string takeoff = "t1";

    /// <summary>
    /// Each axis has a centred code ending in 0 and two direction codes ending in 1 and 2; the
    /// Mixed builders write the same codes followed by ':speed'.
    /// </summary>
    public const string rotate_centered = "er0";
    public const string rotate_left = "er1";
    public const string rotate_right = "er2";
    //
    public const string move_centered = "ea0";
    public const string move_up = "ea1";
    public const string move_down = "ea2";
    //
    public const string sideways_centered = "es0";
    public const string move_left = "es1";
    public const string move_right = "es2";
    //
    public const string motion_centered = "em0";
    public const string motion_forward = "em1";
    public const string motion_backward = "em2";



    public static InputCotrol instance;

    //Cache

    [HideInInspector]
    public bool rotationActive;
    /// <summary>
    /// Like rotationActive above, these flags record that a direction command was last sent, so the
    /// centred code goes out once on release instead of every call.
    /// </summary>
    [HideInInspector]
    public bool motionActive;
    [HideInInspector]
    public bool moveyActive;
    [HideInInspector]
    public bool moveSideActive;
    [HideInInspector]
    public bool centerActive;

    //InputCheckTimeOut
    float inputCheckTime;

    private Vector2 touchStartPos = Vector2.zero; // store first finger position after touch
    private Vector2 touchCurrPos = Vector2.zero;

    /// <summary>
    /// Cleared by take-off, landing and DisableInput; set again by OnEnable, OnCommandsEnable and
    /// the coroutines.
    /// </summary>
    [HideInInspector]
    public bool isInputActive;
    float idleTime;


    //JoySticks
    [HideInInspector]
    public bool enableJoySticks;
    bool touchActive;

    /// <summary>
    /// Full joystick model tilt in degrees, and the angle that maps to 1.0 in
    /// CalculateYawPitchRoll.
    /// </summary>
    const float MaxAngle = 45.0f; // degrees
    const float DeadZone = 0.000f;
    const float PitchAngleOffset = 0.000f;

    /// <summary>
    /// Fly mode starts with joysticks disabled and a quarter-volume engine sound floor; other modes
    /// start with joysticks enabled.
    /// </summary>
    private void Awake()
    {
        isLive = true;
        instance = this;
        isSendCommands = true;
        if(DroneSettings.IsFly())
        {
            enableJoySticks = false;
            DroneEngineSound.minVolume = 0.25f;
        }
        else
        {
            enableJoySticks = true;
        }

    }
    public void OnLand()
    {
        takeOff = false;
        enableJoySticks = false;
    }
    IEnumerator StopEngineSound()
    {
        yield return new WaitForSeconds(5);
        DroneSoundManager.instace.minVolume = 0f;
    }


    /// <summary>
    /// One way input returns after a take-off press, which leaves isInputActive false.
    /// </summary>
    public void OnCommandsEnable()
    {
        isInputActive = true;
        enableJoySticks = true;
    }

    IEnumerator DisableInput()
    {
        isInputActive = false;
        yield return new WaitForSeconds(5);
        isInputActive = true;
        enableJoySticks = true;
        DroneSettings.IsDrive();
    }
    IEnumerator DisableInputOnLanding()
    {
        isInputActive = false;
        yield return new WaitForSeconds(2);
        isInputActive = true;
    }

    /// <summary>
    /// Every enable starts grounded with input active; the jump button is shown only when the
    /// mobile joystick image is assigned, since both are set in the same check.
    /// </summary>
    void OnEnable()
    {
        isLive = true;
        takeOff = false;
        if(mobileJoystickImage!=null)
        {
            mobileJoystickImage.enabled = false;
            jumpButtonObject.SetActive(true);
        }
       
        isInputActive = true;
        idleTime = 0;

    }

    /// <summary>
    /// Builds the left-stick string in the order es, ea, em, er, with sideways and forward motion
    /// fixed at centred and no trailing semicolon. Speed is the integer tenths of the axis
    /// magnitude minus DroneSettings.joystickThresold, capped at 9. With both threshold settings at
    /// 0, v = -0.85 gives (int)-8.5 = -8, absolute 8, and negative v maps to ea1, so the vertical
    /// part reads 'ea1:8;'.
    /// </summary>
    public string UpdateJoystickOneMixed(float h, float v)//send string
    {
        int rotSpeed = Mathf.Abs((int)(h * 10))-DroneSettings.joystickThresold;
        int ySpeed   = Mathf.Abs((int)(v * 10))-DroneSettings.joystickThresold;
        if (rotSpeed >= 9)
        {
            rotSpeed = 9;
        }
        if (ySpeed >= 9)
        {
            ySpeed = 9;
        }
        //codes
        string val = "es0:0;";
        //move up down //threshold

        if (v < -DroneSettings.joystickThresoldFacter)
        {
            moveyActive = true;
            val += "ea1:" + ySpeed+";";
        }
        else if (v > DroneSettings.joystickThresoldFacter)
        {
            moveyActive = true;
            val += "ea2:" + ySpeed+";";
        }
        else
        {
            moveyActive = false;
            val += "ea0:" + 0+";";
        }
        //motion unused
        val += "em0:0;";
        if (h < -DroneSettings.joystickThresoldFacter)
        {
            val = val + "er1:" + rotSpeed;
            rotationActive = true;
        }
        else if (h > DroneSettings.joystickThresoldFacter)
        {
            val = val + "er2:" + rotSpeed;
            rotationActive = true;
        }
        else
        {
            rotationActive = false;
            val = val + "er0:" + 0;
        }
        idleTime = 0;
        return val;
    }
    /// <summary>
    /// Right-stick counterpart with the same order and speed rule, vertical and rotation fixed at
    /// centred; here positive v means forward. With both thresholds at 0, h = 0.4 and v = 0.95 give
    /// 'es2:4;ea0:0;em1:9;er0:0', since (int)9.5 = 9.
    /// </summary>
    public string UpdateJoystickTwoMixed(float h, float v)
    {
        int rotSpeed = Mathf.Abs((int)(h * 10))-DroneSettings.joystickThresold;
        int ySpeed   = Mathf.Abs((int)(v * 10))-DroneSettings.joystickThresold;
        if (rotSpeed >= 9)
        {
            rotSpeed = 9;
        }
        if (ySpeed >= 9)
        {
            ySpeed = 9;
        }
        //move left right//threshold
        string val = "";
        if (h < -DroneSettings.joystickThresoldFacter)
        {
            moveSideActive = true;
            val = val + "es1:" + rotSpeed+";";
        }
        else if (h > DroneSettings.joystickThresoldFacter)
        {
            moveSideActive = true;
            val = val + "es2:" + rotSpeed+";";

        }
        else
        {
            moveSideActive = false;
            val = val + "es0:" + 0+";";
        }
        //move forward backward
        val = val + "ea0:0;";
        if (v > DroneSettings.joystickThresoldFacter)
        {
            val =   val + "em1:" +ySpeed +";";
            motionActive = true;
        }
        else if (v < -DroneSettings.joystickThresoldFacter)
        {
            val = val + "em2:" + ySpeed +";";
            motionActive = true;
        }
        else
        {
            val = val + "em0:" + 0 + ";";
            motionActive = false;
        }
        val = val + "er0:0";
        idleTime = 0;
        return val;


    }

    /// <summary>
    /// Sends a direction command on every call while an axis is past ±0.5, and the centred code
    /// once when it returns, tracked by rotationActive and moveyActive. Negative v sends move_up
    /// and positive v move_down.
    /// </summary>
    void UpdateJoystickOne(float h, float v)
    {
        {
            if (h < -0.5)
            {
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.rotate_left);
                rotationActive = true;
            }
            else if (h > 0.5)
            {
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.rotate_right);

                rotationActive = true;
            }
            else if (rotationActive)
            {
                rotationActive = false;
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.rotate_centered);

                h = 0;
            }
            //

            if (v < -0.5)
            {
                moveyActive = true;
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.move_up);
            }
            else if (v > 0.5)
            {
                moveyActive = true;
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.move_down);
            }
            else if (moveyActive)
            {
                moveyActive = false;
                if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.move_centered);

            }
            idleTime = 0;
        }
    }
    /// <summary>
    /// Clamps both axes to [-1, 1] and tilts the seat's first joystick by up to MaxAngle: h = 0.5,
    /// v = -2 becomes v = -1 and Euler angles (45, 0, 22.5). Glow is 3.0 only when both axes are
    /// exactly zero, otherwise 1.0.
    /// </summary>
    public void AnimateJoysticOne(float h,float v)
    {
        if (h > 1f)
        {
            h = 1f;
        }
        else if (h < -1f)
        {
            h = -1f;
        }
        if (v > 1f)
        {
            v = 1f;
        }
        else if (v < -1f)
        {
            v = -1f;
        }
        DroneModelManager.instance.currentSeat.joystick1Trans.localEulerAngles = new Vector3(MaxAngle * -v, 0, MaxAngle * h);
        if (v == 0 && h == 0)
        {
            DroneModelManager.instance.currentSeat.GlowJoystic1(3.0f);
        }
        else
        {
            DroneModelManager.instance.currentSeat.GlowJoystic1(1.0f);
        }
    }
    /// <summary>
    /// Same hold-and-release pattern using moveSideActive and motionActive; positive v sends
    /// motion_forward and negative v motion_backward.
    /// </summary>
    public void UpdateJoystickTwo(float h, float v)
    {
        if (h < -0.5)
        {
            moveSideActive = true;
            if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.move_left);
        }
        else if (h > 0.5)
        {
            moveSideActive = true;
            if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.move_right);
        }
        else if (moveSideActive)
        {
            moveSideActive = false;
            if (isSendCommands) SmartfoxManager.instance.SendCommand(InputCotrol.sideways_centered);
        }

        if (v > 0.5)
        {
            if (isSendCommands) SmartfoxManager.instance.SendCommand(motion_forward);
            motionActive = true;
        }
        else if (v < -0.5)
        {
            if (isSendCommands) SmartfoxManager.instance.SendCommand(motion_backward);
            motionActive = true;
        }
        else if (motionActive)
        {
            if (isSendCommands) SmartfoxManager.instance.SendCommand(motion_centered);
            motionActive = false;
        }
        idleTime = 0;

    }

    /// <summary>
    /// Mirror of AnimateJoysticOne for the second joystick model and its glow.
    /// </summary>
    public void AnimateJoysticTwo(float h,float v)
    {
        if (h > 1f)
        {
            h = 1f;
        }
        else if (h < -1f)
        {
            h = -1f;
        }
        if (v > 1f)
        {
            v = 1f;
        }
        else if (v < -1f)
        {
            v = -1f;
        }
        DroneModelManager.instance.currentSeat.joystick2Trans.localEulerAngles = new Vector3(MaxAngle * -v, 0, MaxAngle * h);
        if (v == 0 && h == 0)
        {
            DroneModelManager.instance.currentSeat.GlowJoystic2(3.0f);
        }
        else
        {
            DroneModelManager.instance.currentSeat.GlowJoystic2(1.0f);
        }
    }
    /// <summary>
    /// Outside drive mode, flips the active joystick and shows the glow only on the newly active
    /// one; in drive mode nothing changes.
    /// </summary>
    public void SwitchJoystick()
    {
        if(!DroneSettings.IsDrive())
        {
            joystickOneEnabled = !joystickOneEnabled;
            if (joystickOneEnabled)
            {
                DroneModelManager.instance.currentSeat.joystick1Glow.SetActive(true);
                DroneModelManager.instance.currentSeat.joystick2Glow.SetActive(false);
            }
            else
            {
                DroneModelManager.instance.currentSeat.joystick1Glow.SetActive(false);
                DroneModelManager.instance.currentSeat.joystick2Glow.SetActive(true);
            }
        }
       
    }
    public void OnTakeOffFailed()
    {
        takeOff = false;
    }
    /// <summary>
    /// Acts only when the toggle turns on while airborne: sends land, blocks input for two seconds
    /// and plays the landing clip; takeOff is not cleared here.
    /// </summary>
    public void OnToggleLand(bool value)
    {
        if (value)
        {
            if (takeOff)
            {
                if (isSendCommands) SmartfoxManager.instance.SendLandCommand();
                isInputActive = false;
                StartCoroutine(DisableInputOnLanding());
                SoundManager.instance.PlaySingle(landClip,true);
            }
        }
        Debug.Log(" on toggle land" + value.ToString());
    }
    /// <summary>
    /// In drive mode every press sends the take-off code with no state change. Otherwise the first
    /// press takes off and leaves input off until OnCommandsEnable or OnEnable. Later presses land
    /// with the two-second block, and they keep landing until OnLand, OnEnable or OnTakeOffFailed
    /// clears takeOff.
    /// </summary>
    public void JumpPressed()
    {
        if (DroneSettings.IsDrive())
        {
            if (isSendCommands) SmartfoxManager.instance.SendCommand(takeoff);
        }
        else
        {
            if (!takeOff)
            {
                takeOff = true;
                if (isSendCommands) SmartfoxManager.instance.SendCommand(takeoff);
                SoundManager.instance.PlaySingle(takeoffClip,true);
                isInputActive = false;
            }
            else
            {
                if (isSendCommands) SmartfoxManager.instance.SendLandCommand();
                isInputActive = false;
                StartCoroutine(DisableInputOnLanding());
                SoundManager.instance.PlaySingle(landClip,true);
            }
        }
        idleTime = 0;
    }

    //Video Live Button
    public void OnLiveButtonClicked()
    {
        // When live, activates the virtual camera and puts its render texture on the target
        // material; otherwise it only deactivates the camera.
        if (isLive)
        {
            isLive = false;
            virtualCamera.gameObject.SetActive(true);
            targetRenderer.material.mainTexture = virtualTexture;
        }
        else
        {
            isLive = true;
            virtualCamera.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Peels angles off in order: pitch from forward in the YZ plane, then, after undoing pitch,
    /// the heading about Y (returned as roll). After undoing both, the tilt of up in the XY plane
    /// is returned as yaw. Each is divided by MaxAngle and clamped to [-1, 1], so a 22.5° upward
    /// pitch gives pitch -0.5.
    /// </summary>
    public static void CalculateYawPitchRoll(Quaternion rotation, out float yaw, out float pitch, out float roll)
    {
        Vector3 forward = rotation * Vector3.forward;
        Vector3 planeForward = Vector3.ProjectOnPlane(forward, Vector3.right);
        // Forward almost along X projects to near zero and would give an unstable angle, so a
        // rotated side axis is projected instead.
        if (planeForward.sqrMagnitude < 0.001f)
        {
            forward = rotation * ((forward.x > 0) ? Vector3.left : Vector3.right);
            planeForward = Vector3.ProjectOnPlane(forward, Vector3.right);
        }
        float currentPitchAngle = Mathf.Atan2(planeForward.y, planeForward.z);
        rotation = Quaternion.Euler(currentPitchAngle * Mathf.Rad2Deg, 0, 0) * rotation;
        forward = rotation * Vector3.forward;
        Vector3 planeForward1 = Vector3.ProjectOnPlane(forward, Vector3.up);
        float currentRollAngleXZ = Mathf.Atan2(planeForward1.x, planeForward1.z);
        rotation = Quaternion.Euler(0, -currentRollAngleXZ * Mathf.Rad2Deg, 0) * rotation;

        Vector3 up = rotation * Vector3.up;
        float currentYawAngle = Mathf.Atan2(up.x, up.y);

        // Past 150° of remaining tilt, pitch shifts by π and the other two angles are mirrored
        // about ±π; a yaw angle of 170° becomes 10°.
        if (Mathf.Abs(currentYawAngle) > 150 * Mathf.Deg2Rad)
        {
            currentPitchAngle += (currentPitchAngle < 0) ? Mathf.PI : -Mathf.PI;
            currentRollAngleXZ = (Mathf.Sign(currentRollAngleXZ) * Mathf.PI) - currentRollAngleXZ;
            currentYawAngle = (Mathf.Sign(currentYawAngle) * Mathf.PI) - currentYawAngle;
        }

        pitch = Mathf.Clamp((-currentPitchAngle * Mathf.Rad2Deg) / MaxAngle, -1.0f, 1.0f);
        if (Mathf.Abs(pitch) < DeadZone)
        {
            pitch = 0;
        }
        roll = Mathf.Clamp((currentRollAngleXZ * Mathf.Rad2Deg) / MaxAngle, -1.0f, 1.0f);
        if (Mathf.Abs(roll) < DeadZone)
        {
            roll = 0;
        }
        yaw = Mathf.Clamp((-currentYawAngle * Mathf.Rad2Deg) / MaxAngle, -1.0f, 1.0f); ;
        if (Mathf.Abs(yaw) < DeadZone)
        {
            yaw = 0;
        }
    }


}
