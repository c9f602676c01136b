using UnityEngine;

/// <summary>
/// Cockpit scene root. Gives other scripts the rect of the video screen, so that a ray hit on the
/// screen can be turned into a point on the video.
/// </summary>
public class CockpitController : MonoBehaviour
{
    public static CockpitController instance;

    /// <summary>
    /// The panel the drone video is drawn on; its local x and y are video coordinates.
    /// </summary>
    public RectTransform videoScreen;

    void Awake()
    {
        instance = this;
    }
}
