using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-state button shown by the colour of its Image: onColor while on, offColor while off.
/// </summary>
public class ToggleButtonColor : MonoBehaviour
{
    [SerializeField] private Color onColor = Color.green;
    [SerializeField] private Color offColor = Color.white;

    private bool _isOn;

    public bool isOn
    {
        get { return _isOn; }
        set
        {
            _isOn = value;
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.color = _isOn ? onColor : offColor;
            }
        }
    }

    /// <summary>
    /// A disabled button cannot be clicked; the Button greys it out.
    /// </summary>
    public void SetEnable(bool enable)
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = enable;
        }
    }
}
