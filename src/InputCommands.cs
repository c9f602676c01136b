/*
 * Turns local stick and on-screen joystick input into drone commands, and lets users who cannot
 * control see another pilot's joystick. Server status messages, admin updates and CommandsStatus
 * events all lead into SetControlsActive, which shows or hides the controls. Update sends at most
 * once per 0.1 seconds. It merges four channels from the on-screen joystick, the stronger XR stick
 * and the gamepad sticks. When the user can control and is in a room, it sends them through
 * SmartfoxManager and broadcasts the joystick pose as an "inputDisk" message, which OnReceiveDisk
 * takes in on the other side.
 */
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

public class InputCommands : MonoBehaviour
{
    public static InputCommands instance;

    [SerializeField] RectTransform joystick;
    [SerializeField] RectTransform thumbPos;
    [SerializeField] public GameObject controlObject;
    private VRDraggable joystickDrag;
    private bool isControlsEnable = false;
    float inputCheckTime = 0;

    bool touchActive = false;
    /// <summary>
    /// Gamepad stick values from the input manager, set to zero inside a 0.15 dead zone; Update
    /// lets them override any channel where they are larger.
    /// </summary>
    public Vector2 left, right;

    public float missionTime = 0;

    private bool isRaceStarted = false;

    private bool useThumStick = false;

    private Vector2 targetDiskPosition = Vector2.zero;
    UnityEngine.XR.InputDevice rightHandDevice;
    UnityEngine.XR.InputDevice leftHandDevice;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.instance.inputDiskUpdate += OnReceiveDisk;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        SmartfoxManager.instance.onControlStatus += OnControlStatus;
        EventManager.Instance.AddListener<CommandsStatus>(SetControlsActive);
        // Applies the server's current enabled state at once instead of waiting for the first
        // event.
        SetControlsActive(SmartfoxManager.instance.isControlsEnabled);

        RalveLixInputManager.leftStickMovement += LeftStick;
        RalveLixInputManager.rightStick += RightStick;

        SmartfoxManager.OnAdminUpate += AdminUpdate;


        if (ConfigLoader.standardMode)
        {
            thumbPos.parent.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.inputDiskUpdate -= OnReceiveDisk;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        SmartfoxManager.instance.onControlStatus -= OnControlStatus;
        RalveLixInputManager.leftStickMovement -= LeftStick;
        RalveLixInputManager.rightStick -= RightStick;
        EventManager.Instance.RemoveListener<CommandsStatus>(SetControlsActive);
        SmartfoxManager.OnAdminUpate -= AdminUpdate;
    }

    void AdminUpdate(bool active)
    {
        // Turning admin on restores the server's state rather than forcing the controls on.
        if (active)
        {
            SetControlsActive(SmartfoxManager.instance.isControlsEnabled);
        }
        else
        {
            SetControlsActive(false);
        }
    }

    public void OnTakeOff()
    {
        missionTime = 0;
    }

    public void OnControlStatus(Sfs2X.Entities.Data.ISFSObject sfso)
    {
        int status = sfso.GetInt("s");
        // Only a status of 1 enables the controls; any other value disables them.
        SetControlsActive(status == 1);
    }

    void SetControlsActive(IEvent statusEvent)
    {
        bool enableMovement = ((CommandsStatus) statusEvent).isEnabled;
        SetControlsActive(enableMovement);
    }

    public void SetControlsActive(bool enable)
    {
        Debug.Log("Controls " + enable);

        // Marks the race as started the first time controls change after takeoff, outside
        // discovery mode, for a non-crew user; it is never reset here.
        if (GameStateManager.gameMode != GameStateManager.DiscoveryMode && !isRaceStarted &&
            SmartfoxManager.instance.isTakeOff && !DroneSettings.isCrew)
        {
            isRaceStarted = true;
        }

        // The joystick drag is reset only when switching from disabled to enabled.
        if (!isControlsEnable & enable)
        {
            joystick.GetComponent<VRDraggable>().ResetDrag();
        }

        isControlsEnable = enable;
        controlObject.SetActive(isControlsEnable);
    }

    // Update is called once per frame
    void Update()
    {
        // Without control, the joystick eases 20% of the remaining distance per frame toward the
        // position last received through OnReceiveDisk.
        if (!DroneSettings.canControl)
        {
            joystick.transform.localPosition =
                Vector3.Lerp(joystick.transform.localPosition, targetDiskPosition, 0.2f);
        }

        if (!SmartfoxManager.instance.isTakeOff ||
            !SmartfoxManager.instance.isControlsEnabled ||
            !isControlsEnable)
        {
            return;
        }

        Vector2 axes = Vector2.zero;
        Vector2 axesThumb = Vector2.zero;
        // Uses whichever XR stick is pushed further; on a tie the right stick wins.
        axesThumb = axes = CalculateAbsMax(XRManager.Instance.GetRightAxis(), XRManager.Instance.GetLeftAxis());

        // Frame time builds up, so at most about ten commands go out per second.
        inputCheckTime += Time.deltaTime;
        if (inputCheckTime < 0.1f)
            return;
        inputCheckTime = 0;

        // The on-screen joystick is clamped to ±200 and halved below, giving x and w in the range
        // -100 to 100.
        Vector2 pos1 = joystick.localPosition;
        if (pos1.x > 200) pos1.x = 200;
        if (pos1.x < -200) pos1.x = -200;
        if (pos1.y > 200) pos1.y = 200;
        if (pos1.y < -200) pos1.y = -200;

        float h = axes.y;
        float v = axes.x;
        if (DroneSettings.canControl)
            thumbPos.localPosition = axesThumb * 31;
        // XR axes are scaled by 150, with a dead zone under 20 and a cap of 100: 0.1 gives 15 and
        // then 0, 0.5 gives 75, and 0.9 gives 135, capped to 100, so full output comes at two
        // thirds of stick travel.
        int stX = (int) (v * 150);
        int stY = (int) (h * 150);

        if (Mathf.Abs(stX) < 20)
            stX = 0;
        if (Mathf.Abs(stY) < 20)
            stY = 0;


        if (stX > 100)
            stX = 100;
        if (stX < -100)
            stX = -100;
        if (stY > 100)
            stY = 100;
        if (stY < -100)
            stY = -100;


        int x = (int) (pos1.x / 2);
        int y = -stY;
        int z = stX;
        int w = (int) (pos1.y / 2);

        var leftX = (int) (left.x * 100);
        var leftY = (int) (left.y * 100);

        var rightX = (int) (right.x * 100);
        var rightY = (int) (right.y * 100);
        // Each channel keeps whichever source has the larger magnitude, so gamepad input only
        // replaces joystick or XR values that are smaller.
        if (Mathf.Abs(leftX) > Mathf.Abs(x)) x = leftX;
        if (Mathf.Abs(leftY) > Mathf.Abs(w)) w = leftY;
        if (Mathf.Abs(rightX) > Mathf.Abs(z)) z = rightX;
        if (Mathf.Abs(rightY) > Mathf.Abs(y)) y = rightY;
        if (DroneSettings.canControl && SmartfoxManager.instance.myRoom != null)
        {
            // When every channel is zero, the first two passes still send (count 1 and 2) and
            // later passes return early, until input comes back and resets the count.
            if (w == 0 && x == 0 && z == 0 && y == 0)
            {
                coolDownCount++;
                if (coolDownCount > 2)
                    return;
            }
            else
            {
                coolDownCount = 0;
            }

            // Gimbal mode keeps only x and w.
            if (DroneSettings.isGimbal)
            {
                z = 0;
                y = 0;
            }

            SmartfoxManager.instance.SendCommandMulti(x, w, z, y);
            var inputObj = new Sfs2X.Entities.Data.SFSObject();
            // Sends the unclamped joystick position and the XR axes so watchers can reproduce both
            // indicators.
            inputObj.PutFloat("x", joystick.localPosition.x);
            inputObj.PutFloat("y", joystick.localPosition.y);
            inputObj.PutFloat("tx", axesThumb.x);
            inputObj.PutFloat("ty", axesThumb.y);
            SmartfoxManager.instance.sfs.Send(
                new PublicMessageRequest("inputDisk", inputObj)
            );
        }
    }

    private bool isDiskActive = false;
    private int coolDownCount;

    public void OnDiskEnable()
    {
        isDiskActive = true;
    }

    public void OnDiskDisable()
    {
        isDiskActive = false;

        if (DroneSettings.canControl)
        {
            var inputObj = new Sfs2X.Entities.Data.SFSObject();
            inputObj.PutFloat("x", 0);
            inputObj.PutFloat("y", 0);
            SmartfoxManager.instance.sfs.Send(
                new PublicMessageRequest("inputDisk", inputObj)
            );
        }
    }

    public void OnReceiveDisk(Sfs2X.Entities.Data.ISFSObject sfso)
    {
        targetDiskPosition = new Vector2(sfso.GetFloat("x"), sfso.GetFloat("y"));
        // The factor of 31 matches the thumb placement on the sending side, and unlike the
        // joystick the thumb moves without easing.
        thumbPos.localPosition = new Vector2(sfso.GetFloat("tx"), sfso.GetFloat("ty")) * 31;
    }

    void LeftStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
            left = dir;
        else
            left = Vector2.zero;
    }

    void RightStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
            right = dir;
        else
            right = Vector2.zero;
    }

    private static Vector2 CalculateAbsMax(Vector2 a, Vector2 b)
    {
        var sqrMagnitudeA = a.sqrMagnitude;
        var sqrMagnitudeB = b.sqrMagnitude;
        return sqrMagnitudeA >= sqrMagnitudeB ? a : b;
    }
}
