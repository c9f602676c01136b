/*
 * Combines stick values from RalveLixInputManager events with the on-screen joysticks and sends
 * them as one flight command per frame through SmartfoxManager. For each side, the input with the
 * larger magnitude wins, and its axes are scaled by 100 and truncated to ints. Nothing is sent
 * before takeoff, while the shield is damaged, while controls are disabled or when canControl is
 * false. After three all-zero frames, sending pauses until input returns. Control changes recolour
 * the joysticks and set whether they take touches.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileJoysticInput : MonoBehaviour
{

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    [SerializeField] Image leftJoystickImage;
    [SerializeField] Image rightJoystickImage;

    [SerializeField] Sprite mainPilotLeftSprite;
    [SerializeField] Sprite mainPilotRightSprite;
    [SerializeField] Sprite coPilotLeftSprite;
    [SerializeField] Sprite coPilotRightSprite;

    int coolDownCount;
    Vector2 left;
    Vector2 right;

    void Start()
    {
        RalveLixInputManager.leftStickMovement += LeftStick;
        RalveLixInputManager.rightStick += RightStick;
        SmartfoxManager.onControlChanged += OnControlChanged;

        // Applies the current control state at once instead of waiting for the first change event.
        OnControlChanged(DroneSettings.userControl);
    }

    void OnEnable()
    {
        Debug.Log("userType " + DroneSettings.userType.ToString());
        // The right joystick is hidden when the config turns it off or when the user is a camera
        // observer.
        if (ConfigLoader.rightStick== false || DroneSettings.userType == UserType.CAMERA_OBSERVER)
        {
            rightJoystick.gameObject.SetActive(false);
        }
        else
        {
            rightJoystick.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        RalveLixInputManager.leftStickMovement -= LeftStick;
        RalveLixInputManager.rightStick -= RightStick;
        SmartfoxManager.onControlChanged -= OnControlChanged;
    }

    void OnControlChanged(int userControl)
    {
        if (leftJoystickImage != null)
        {
            // A value of 0 selects the main pilot sprites and any other value the co-pilot
            // sprites, and -1 also tints both images red.
            if (userControl == 0)
            {
                leftJoystickImage.sprite = mainPilotLeftSprite;
                rightJoystickImage.sprite = mainPilotRightSprite;
            }
            else
            {
                leftJoystickImage.sprite = coPilotLeftSprite;
                rightJoystickImage.sprite = coPilotRightSprite;
            }

            if (userControl == -1)
            {
                leftJoystickImage.color = Color.red;
                rightJoystickImage.color = Color.red;
            }
            else
            {
                leftJoystickImage.color = Color.white;
                rightJoystickImage.color = Color.white;
            }
            if (DroneSettings.canControl)
            {
                // Turning raycastTarget off stops the joystick images from receiving touches.
                leftJoystickImage.raycastTarget = true;
                rightJoystickImage.raycastTarget = true;

            }
            else
            {
                leftJoystickImage.raycastTarget = false;
                rightJoystickImage.raycastTarget = false;
            }
        }
    }

    void LeftStick(Vector2 dir)
    {
        // Dead zone: a magnitude of 0.15 or less is stored as zero.
        if (dir.magnitude > 0.15f)
        {
            left = dir;
        }
        else
        {
            left = Vector2.zero;
        }
    }

    void RightStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            right = dir;
        }
        else
        {
            right = Vector2.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (!SmartfoxManager.instance.isTakeOff || RacingController.isSheildDamaged || SmartfoxManager.instance.isControlsEnabled == false)
        {
            return;
        }

        Vector2 left = CalculateAbsMax(this.left, leftJoystick.DirectionRaw);
        Vector2 right = CalculateAbsMax(this.right, rightJoystick.DirectionRaw);

        if (DroneSettings.canControl)
        {
            // For example, left (0.5, 0.8) and right (0.2, 0.3) give X 50, Z 80, A 20 and Y -30,
            // because the right stick's vertical value is negated.
            int X = (int)(left.x * 100);
            int Z = (int)(left.y * 100);
            int Y = -(int)(right.y * 100);
            int A = (int)(right.x * 100);

            if (Z == 0 && X == 0 && A == 0 && Y == 0)
            {
                // The first two all-zero frames still send, so zero commands go out. From the
                // third such frame onward the method returns, until a non-zero value resets the
                // count.
                coolDownCount++;
                if (coolDownCount > 2)
                {
                    return;
                }
            }
            else
            {
                coolDownCount = 0;
            }

            if (SmartfoxManager.instance.myRoom != null)
            {
                SmartfoxManager.instance.SendCommandMulti(X, Z, A, Y);
            }
        }

    }

    /// <summary>
    /// Compares squared lengths, and on a tie the first argument, the event value, wins. For
    /// example, a (0.3, 0) gives 0.09 and b (0, 0.4) gives 0.16, so b is returned.
    /// </summary>
    static Vector2 CalculateAbsMax(Vector2 a, Vector2 b)
    {
        float _a = a.sqrMagnitude;
        float _b = b.sqrMagnitude;
        if (_a >= _b)
        {
            return a;
        }
        return b;
    }
}
