using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches the Image on the same GameObject so list code can recolor the button.
/// </summary>
public class LocationButton : MonoBehaviour
{
    public Text locationText;
    public Text cityandStateText;
    public Image buttonImage;
    // Start is called before the first frame update
    void Awake()
    {
        buttonImage = GetComponent<Image>();
    }
}
