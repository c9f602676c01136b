using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Gamepad input hub. It raises static events for the buttons and sticks of the current gamepad.
/// The west button switches the sticks between flying (left stick movement, right stick) and
/// pointing (left stick camera, right stick aim).
/// </summary>
public static class RalveLixInputManager
{
    public static event Action WestButton;
    public static event Action EastButton;
    public static event Action NorthButton;
    /// <summary>
    /// South button pressed and released: clicks the focused on-screen control.
    /// </summary>
    public static event Action ClickPresed;
    public static event Action ClickReleased;
    public static event Action LeftTrigger;
    public static event Action LeftShoulder;
    public static event Action RightTrigger;

    /// <summary>
    /// Stick events carry the stick value each time it changes, so a centred stick reports zero.
    /// </summary>
    public static event Action<Vector2> leftStickMovement;
    public static event Action<Vector2> rightStick;
    public static event Action<Vector2> leftStickCamera;
    public static event Action<Vector2> rightStickAim;

    /// <summary>
    /// True while the sticks fly the drone; false while they move the camera and the cursor. It
    /// starts on (the gamepad cursor starts hidden), and the west button switches it.
    /// </summary>
    public static bool leftStickMovementEnable = true;

    private static Vector2 lastLeft;
    private static Vector2 lastRight;
    private static bool lastMovementEnable = true;
    private static int lastFrame = -1;

    /// <summary>
    /// Reads the current gamepad, once per frame, and raises the events for what changed.
    /// </summary>
    public static void Poll()
    {
        if (lastFrame == Time.frameCount)
        {
            return;
        }
        lastFrame = Time.frameCount;

        Gamepad pad = Gamepad.current;
        if (pad == null)
        {
            return;
        }

        if (pad.buttonWest.wasPressedThisFrame)
        {
            leftStickMovementEnable = !leftStickMovementEnable;
            WestButton?.Invoke();
        }
        if (pad.buttonEast.wasPressedThisFrame)
        {
            EastButton?.Invoke();
        }
        if (pad.buttonNorth.wasPressedThisFrame)
        {
            NorthButton?.Invoke();
        }
        if (pad.buttonSouth.wasPressedThisFrame)
        {
            ClickPresed?.Invoke();
        }
        if (pad.buttonSouth.wasReleasedThisFrame)
        {
            ClickReleased?.Invoke();
        }
        if (pad.leftTrigger.wasPressedThisFrame)
        {
            LeftTrigger?.Invoke();
        }
        if (pad.leftShoulder.wasPressedThisFrame)
        {
            LeftShoulder?.Invoke();
        }
        if (pad.rightTrigger.wasPressedThisFrame)
        {
            RightTrigger?.Invoke();
        }

        if (leftStickMovementEnable != lastMovementEnable)
        {
            // The sticks changed roles: the listeners of the old role are released to zero and
            // the new role starts from the current stick values.
            RaiseSticks(lastMovementEnable, Vector2.zero, Vector2.zero);
            lastMovementEnable = leftStickMovementEnable;
            lastLeft = Vector2.zero;
            lastRight = Vector2.zero;
        }
        RaiseSticks(leftStickMovementEnable, pad.leftStick.ReadValue(), pad.rightStick.ReadValue());
    }

    private static void RaiseSticks(bool movement, Vector2 left, Vector2 right)
    {
        if (left != lastLeft)
        {
            lastLeft = left;
            if (movement)
            {
                leftStickMovement?.Invoke(left);
            }
            else
            {
                leftStickCamera?.Invoke(left);
            }
        }
        if (right != lastRight)
        {
            lastRight = right;
            if (movement)
            {
                rightStick?.Invoke(right);
            }
            else
            {
                rightStickAim?.Invoke(right);
            }
        }
    }
}
