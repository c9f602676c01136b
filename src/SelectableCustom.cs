/*
 * Marks a UI Button with hand-wired up, down, left and right neighbours, which SwipeThroughButtons
 * follows when moving its highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectableCustom : MonoBehaviour
{
    [HideInInspector]
    public Button button;


    public SelectableCustom selectOnUp;
    public SelectableCustom selectOnDown;
    public SelectableCustom selectOnLeft;
    public SelectableCustom selectOnRight;

    private void Start()
    {
        button = GetComponent<Button>();
    }

}
