/*
 * Keeps dead-zoned gamepad stick values from RalveLixInputManager events and, each frame while
 * flight is allowed, sends them as four integer axes through SmartfoxManager.SendCommandMulti. The
 * stick handlers only store values, and Update does all the sending, so the latest stick positions
 * go out once per frame. Subscriptions are added in Start and removed in OnDestroy, so static
 * events never keep calling a destroyed component.
 */
using UnityEngine;

public class GamepadDroneControls : MonoBehaviour
{
    public Vector2 left;
    public Vector2 right;
    void Start()
    {
        RalveLixInputManager.leftStickMovement += LeftStick;
        RalveLixInputManager.rightStick        += RightStick;

    }
    void OnDestroy()
    {
        RalveLixInputManager.leftStickMovement -= LeftStick;
        RalveLixInputManager.rightStick -= RightStick;
    }
    void LeftStick(Vector2 dir)
    {
        // A magnitude of 0.15 or less counts as centred and stores zero, so slight stick drift
        // sends no movement.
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
        if (dir.magnitude>0.15f)
        {
            right= dir;
        }
        else
        {
            right = Vector2.zero;
        }
    }
    private void Update()
    {
        // Nothing is sent before take-off, while the shield is damaged, or while controls are
        // disabled.
        if (!SmartfoxManager.instance.isTakeOff||RacingController.isSheildDamaged||!SmartfoxManager.instance.isControlsEnabled)
        {
            return;
        }
        if(DroneSettings.canControl)
        {
            {
                // Each axis is scaled by 100 and truncated, so a full stick gives ±100; right.y =
                // 0.5 gives t = -50.
                int r = (int)(left.x * 100);

                int t = -(int)(right.y * 100);
                int s = (int)(right.x * 100);
                int a = (int)(left.y * 100);
                if (SmartfoxManager.instance.myRoom != null)
                {
                    SmartfoxManager.instance.SendCommandMulti(r, a, s, t);//FLYING
                }
            }
           
        }
    }
}
