using UnityEngine;

/// <summary>
/// An image that shows whether a cockpit option, such as rotation, is on.
/// </summary>
public class ToggleImage : MonoBehaviour
{
}
