using UnityEngine;

/// <summary>
/// A button that steps through a list of options and shows the object of the current one.
/// </summary>
public class ButtonToggleList : MonoBehaviour
{
    [SerializeField] private GameObject[] options;

    /// <summary>
    /// Shows option index and hides the others; an index outside the list hides them all.
    /// </summary>
    public void SetOption(int index)
    {
        for (int i = 0; i < options.Length; i++)
        {
            options[i].SetActive(i == index);
        }
    }
}
