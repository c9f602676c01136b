using UnityEngine;

/// <summary>
/// Marks the rect of the video panel that screen pointers are placed on. Pointer positions are
/// sent as fractions of half its width and height, so each seat maps them onto its own panel.
/// </summary>
public class VideoScreenRect : MonoBehaviour
{
    public static VideoScreenRect Instance;

    public RectTransform panel;

    void Awake()
    {
        Instance = this;
    }
}
