using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen text for debug output.
/// </summary>
public class DebugText : MonoBehaviour
{
    public static DebugText instance;

    [SerializeField]
    private Text text;

    void Awake()
    {
        instance = this;
    }

    public void SetText(string value)
    {
        text.text = value;
    }
}
