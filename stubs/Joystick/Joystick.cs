// Stand-in for the on-screen Joystick asset component (global namespace, headless): holds the stick's raw direction, which a test or the player sets.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    [SerializeField]
    Vector2 directionRaw;

    /// <summary>The stick's deflection, each axis in -1..1 (settable here in place of a touch).</summary>
    public Vector2 DirectionRaw
    {
        get { return directionRaw; }
        set { directionRaw = new Vector2(Mathf.Clamp(value.x, -1f, 1f), Mathf.Clamp(value.y, -1f, 1f)); }
    }
}
