/*
 * Turns tilt requests from on-screen buttons, keyboard arrows, the gamepad stick and gamepad click
 * events into camera tilt commands sent through SmartfoxManager, and shows the angle the server
 * reports. Every input source only sets the shared isTiltUp, isTiltDown, isTiltLeft and
 * isTiltRight flags. Update reads those flags at most once per 0.1 seconds and sends plus or minus
 * 10, or a run of zero commands after release. Which button holds UI focus decides what a gamepad
 * click presses. Start wires the UI triggers and static event handlers, and OnDestroy removes the
 * static ones.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class CameraTiltControl : MonoBehaviour
{
    [SerializeField]
    GameObject tiltUp;
    [SerializeField]
    GameObject tiltDown;
    [SerializeField]
    GameObject tiltReset;

    [SerializeField]
    Sprite tiltUpSprite;
    [SerializeField]
    Sprite tiltUpGamepadSprite;
    [SerializeField]
    Sprite tiltDownSprite;
    [SerializeField]
    Sprite tiltDownGamepadSprite;


    [SerializeField]
    Sprite tiltResetSprite;
    [SerializeField]
    Sprite tiltResetGamepadSprite;

    [SerializeField] TMP_Text tiltText;

    /// <summary>
    /// These held-state flags are shared by every input path, and Update turns them into commands.
    /// </summary>
    bool isTiltUp;
    /// <summary>
    /// The Selected flags track which button has UI focus, so ClickPresed knows which tilt to
    /// start.
    /// </summary>
    bool isTiltUpSelected;
    bool isTiltDown;
    bool isTiltDownSelected;
    int moveUpDown;
    bool isTiltLeft;
    bool isTiltRight;
    bool gamepadActive;
    Vector2 dpadDirection = Vector2.zero;
    /// <summary>
    /// coolTimeVerticle and coolTimeHorizontal start at 1, so Update sends no zero command on an
    /// axis until a tilt on that axis has reset the value to 0.
    /// </summary>
    private float coolTimeVerticle = 1;
    private float coolTimeHorizontal = 1;

    /// <summary>
    /// Time of the last pass through the send section of Update, used for the 0.1 second throttle.
    /// </summary>
    float CommandSentTimeStamp;

    private void Start()
    {
        // Pointer down holds the tilt, and both pointer up and pointer exit release it, so
        // dragging off the button also stops the tilt.
        EventTrigger trigger_tiltUp = tiltUp.AddComponent<EventTrigger>();
        trigger_tiltUp.triggers.Add(CreateEntry(EventTriggerType.PointerDown, TiltUpEnable));
        trigger_tiltUp.triggers.Add(CreateEntry(EventTriggerType.PointerUp, TiltUpDisable));
        trigger_tiltUp.triggers.Add(CreateEntry(EventTriggerType.PointerExit, TiltUpDisable));

        // Select and Deselect come from UI navigation focus, which lets a gamepad click tilt
        // through the focused button.
        trigger_tiltUp.triggers.Add(CreateEntry(EventTriggerType.Select, TiltUpSelected));
        trigger_tiltUp.triggers.Add(CreateEntry(EventTriggerType.Deselect, TiltUpDeselected));

        EventTrigger trigger_tiltDown = tiltDown.AddComponent<EventTrigger>();
        trigger_tiltDown.triggers.Add(CreateEntry(EventTriggerType.PointerDown, TiltDownEnable));
        trigger_tiltDown.triggers.Add(CreateEntry(EventTriggerType.PointerUp, TiltDownDisable));
        trigger_tiltDown.triggers.Add(CreateEntry(EventTriggerType.PointerExit, TiltDownDisable));

        trigger_tiltDown.triggers.Add(CreateEntry(EventTriggerType.Select, TiltDownSelected));
        trigger_tiltDown.triggers.Add(CreateEntry(EventTriggerType.Deselect, TiltDownDeselected));

        tiltReset.GetComponent<Button>().onClick.AddListener(OnResetTilt);
        // These are static events, so OnDestroy must remove each handler or the events keep
        // calling into a destroyed component.
        RalveLixInputManager.WestButton += CheckGamepadStatus;
        RalveLixInputManager.ClickPresed += ClickPresed;
        RalveLixInputManager.ClickReleased += ClickReleased;
        RalveLixInputManager.leftStickCamera += joystickCamera;
        SmartfoxManager.screenAngle += UpdateScreenAngle;
    }

    public void UpdateScreenAngle(float angle, float pan, float roll, int roomId)
    {
        if (tiltText != null)
        {
            // The cast truncates toward zero, so 12.9 shows "12" and -3.7 shows "-3"; pan, roll
            // and roomId are ignored.
            tiltText.text = ((int)angle).ToString();
        }
    }

    /// <summary>
    /// Wraps a parameterless action so it can serve as an EventTrigger callback, and the event data
    /// is discarded.
    /// </summary>
    EventTrigger.Entry CreateEntry(EventTriggerType type, UnityEngine.Events.UnityAction call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener((data) => call());
        return entry;
    }

    private void OnDestroy()
    {
        RalveLixInputManager.ClickPresed -= ClickPresed;
        RalveLixInputManager.ClickReleased -= ClickReleased;
        RalveLixInputManager.leftStickCamera -= joystickCamera;
        RalveLixInputManager.WestButton -= CheckGamepadStatus;
        SmartfoxManager.screenAngle -= UpdateScreenAngle;
    }

    void CheckGamepadStatus()
    {
        // Gamepad mode is taken as the inverse of leftStickMovementEnable, read each time the west
        // button fires, and the three button images switch to the matching sprite set.
        gamepadActive = !RalveLixInputManager.leftStickMovementEnable;
        if (gamepadActive)
        {
            tiltUp.GetComponent<Image>().sprite = tiltUpGamepadSprite;
            tiltDown.GetComponent<Image>().sprite = tiltDownGamepadSprite;
            tiltReset.GetComponent<Image>().sprite = tiltResetGamepadSprite;
        }
        else
        {
            tiltUp.GetComponent<Image>().sprite = tiltUpSprite;
            tiltDown.GetComponent<Image>().sprite = tiltDownSprite;
            tiltReset.GetComponent<Image>().sprite = tiltResetSprite;
        }
    }

    void OnResetTilt()
    {
        SmartfoxManager.instance.SendTiltReset();
    }

    void joystickCamera(Vector2 dir)
    {
        // Only the vertical axis is used, with a 0.5 threshold: a dir.y of 0.7 sets isTiltUp, 0.3
        // clears both flags, and -0.7 sets isTiltDown.
        if (dir.y > 0.5f)
        {
            if (!isTiltUp)
            {
                isTiltUp = true;
            }
        }
        else if (isTiltUp)
        {
            isTiltUp = false;
        }

        if (dir.y < -0.5f)
        {
            if (!isTiltDown)
            {
                isTiltDown = true;
            }
        }
        else if (isTiltDown)
        {
            isTiltDown = false;
        }
    }

    /// <summary>
    /// Only the button that currently holds UI focus is pressed, so with neither selected a click
    /// changes nothing.
    /// </summary>
    void ClickPresed()
    {
        if (isTiltUpSelected)
        {
            isTiltUp = true;
        }

        if (isTiltDownSelected)
        {
            isTiltDown = true;
        }
    }

    void ClickReleased()
    {
        // Release clears both flags, whichever one was set.
        isTiltUp = false;
        isTiltDown = false;
    }

    public void TiltUpEnable()
    {
        isTiltUp = true;
    }

    public void TiltUpDisable()
    {
        // Sends a zero tilt at once instead of waiting for the throttled pass in Update.
        isTiltUp = false;
        SmartfoxManager.instance.SendTilt(0);
    }

    void TiltUpSelected()
    {
        isTiltUpSelected = true;
    }

    void TiltUpDeselected()
    {
        isTiltUpSelected = false;
    }

    public void TiltDownEnable()
    {
        isTiltDown = true;
    }

    public void TiltDownDisable()
    {
        isTiltDown = false;
        SmartfoxManager.instance.SendTilt(0);
    }

    void TiltDownSelected()
    {
        isTiltDownSelected = true;
    }

    void TiltDownDeselected()
    {
        isTiltDownSelected = false;
    }

    void Update()
    {
        // Runs for camera observers and for non-observers, so other observer types never send tilt
        // commands.
        if (DroneSettings.userType == UserType.CAMERA_OBSERVER || !DroneSettings.isObserver)
        {
            // Arrow keys are read only when canControl is set, but flags set by buttons, the stick
            // or click events still produce commands below without it.
            if (DroneSettings.canControl)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    isTiltUp = true;
                }
                else if (Input.GetKeyUp(KeyCode.UpArrow))
                {
                    isTiltUp = false;
                }

                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    isTiltDown = true;
                }
                else if (Input.GetKeyUp(KeyCode.DownArrow))
                {
                    isTiltDown = false;
                }

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    isTiltLeft = true;
                }
                else if (Input.GetKeyUp(KeyCode.LeftArrow))
                {
                    isTiltLeft = false;
                }

                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    isTiltRight = true;
                }
                else if (Input.GetKeyUp(KeyCode.RightArrow))
                {
                    isTiltRight = false;
                }
            }

            // Commands go out at most once per 0.1 seconds of Time.time, however many frames run
            // in between.
            if (Time.time - CommandSentTimeStamp < 0.1f)
            {
                return;
            }
            CommandSentTimeStamp = Time.time;
            // Up wins over down when both flags are set, and the same order applies to right over
            // left below.
            if (isTiltUp)
            {
                SmartfoxManager.instance.SendTilt(10);
                coolTimeVerticle = 0;
            }
            else if (isTiltDown)
            {
                SmartfoxManager.instance.SendTilt(-10);
                coolTimeVerticle = 0;
            }
            else if (coolTimeVerticle < 1)
            {
                // After release, a zero tilt is resent on each throttled pass while
                // coolTimeVerticle is under 1, and each pass adds only that frame's deltaTime. At
                // 60 fps that is about 0.0167 per pass, so roughly 60 passes, or about 6 seconds
                // of zero commands.
                coolTimeVerticle += Time.deltaTime;
                SmartfoxManager.instance.SendTilt(0);
            }

            // Horizontal tilt is tracked separately, and in this class only the left and right
            // arrow keys drive it.
            if (isTiltRight)
            {
                SmartfoxManager.instance.SendTiltH(10);
                coolTimeHorizontal = 0;
            }
            else if (isTiltLeft)
            {
                SmartfoxManager.instance.SendTiltH(-10);
                coolTimeHorizontal = 0;
            }
            else if (coolTimeHorizontal < 1)
            {
                coolTimeHorizontal += Time.deltaTime;
                SmartfoxManager.instance.SendTiltH(0);
            }
        }
    }
}
