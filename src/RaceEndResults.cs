using TMPro;
using UnityEngine;

/// <summary>
/// Results panel shown when a race ends.
/// </summary>
public class RaceEndResults : MonoBehaviour
{
    public static RaceEndResults Instance;

    public TMP_Text status;
    public TMP_Text time;
    public TMP_Text shieldScore;
    public TMP_Text attackScore;
    public TMP_Text positionText;

    void Awake()
    {
        Instance = this;
        // Hidden until a mission ends and the results are filled in.
        gameObject.SetActive(false);
    }
}
