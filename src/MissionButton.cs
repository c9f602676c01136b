using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches the Image on the same GameObject so list code can recolor the button.
/// </summary>
public class MissionButton : MonoBehaviour
{
    public Text missionNameText;
    public Image buttonImage;
    // Start is called before the first frame update
    void Awake()
    {
        buttonImage = GetComponent<Image>();
    }
}
