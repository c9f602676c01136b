using UnityEngine;

/// <summary>
/// Buttons that other crew members can set. A "button" message names a button by its index here
/// and the option it was set to.
/// </summary>
public class ButtonManager : MonoBehaviour
{
    public static ButtonManager instance;

    [SerializeField] private ButtonToggleList[] buttons;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the option another user chose. Ids with no button here are ignored.
    /// </summary>
    public void ReceiveButtonClick(int id, int option)
    {
        if (id < 0 || id >= buttons.Length)
        {
            return;
        }
        buttons[id].SetOption(option);
    }
}
