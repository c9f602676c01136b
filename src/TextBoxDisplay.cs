/*
 * Sets a text box's text and scales it relative to the base scale recorded by Load, so Load must
 * run first.
 */
using UnityEngine;
using TMPro;

public class TextBoxDisplay : MonoBehaviour
{
    [SerializeField] TMP_Text text;
    Vector3 baseScale;

    public void SetText(string msg, float scale)
    {
        text.text = msg;
        transform.localScale = baseScale * scale;
    }

    public void Load()
    {
        baseScale = transform.localScale;
    }
}
