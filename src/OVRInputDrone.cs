using UnityEngine;

/// <summary>
/// VR controller input for the drone, on the same object as InputCotrol.
/// </summary>
public class OVRInputDrone : MonoBehaviour
{
    /// <summary>
    /// Moves control to the other virtual joystick.
    /// </summary>
    public void OnControlChangeClick()
    {
        GetComponent<InputCotrol>().SwitchJoystick();
    }
}
