using UnityEngine;

/// <summary>
/// A two-state cockpit button, such as take-off and landing or control given and taken.
/// </summary>
public class ButtonToggle : MonoBehaviour
{
}
