using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches the Image on the same GameObject so list code can recolor the button.
/// </summary>
public class CourseButton : MonoBehaviour
{
    public Text courseNameText;
    public Image buttonImage;
    // Start is called before the first frame update
    void Awake()
    {
        buttonImage = GetComponent<Image>();
    }
}
