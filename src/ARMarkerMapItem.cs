/*
 * A single marker button on the map, with a number label and a sprite chosen from the marker type
 * and two states. ButtonSelected sets the marker-selection state from ARMarkerMap, while OnSelect
 * and OnDeselect track UI focus. Focus shows the highlight sprite and takes priority, so
 * UpdateImages changes nothing while focused, and the selection state is applied once focus
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ARMarkerMapItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    Image image;
    [SerializeField]
    Sprite _buttonSelected;
    [SerializeField]
    Sprite buttonNormal;
    [SerializeField]
    Sprite buttonGroundUnit;
    [SerializeField]
    Sprite buttonAdmin;
    [SerializeField]
    Sprite buttonHighlight;

    public Text numberText;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    bool isActive;
    bool isSelected;

    int type;
    /// <summary>
    /// Type 0 gets the admin sprite and type 1 the ground-unit sprite. Any other type keeps the
    /// prefab's sprite until UpdateImages runs.
    /// </summary>
    public void Load(string titleStr,int t)
    {
        numberText.text = titleStr;
        type = t;
        if (type == 0)
        {
            image.sprite = buttonAdmin;
        }
        else
        if (type == 1)
        {
            image.sprite = buttonGroundUnit;
        }
    }

    public void ButtonSelected(bool active)
    {
        isActive = active;
        UpdateImages();
    }

    /// <summary>
    /// In the unselected state, types other than 1 and 2 fall back to the admin sprite.
    /// </summary>
    private void UpdateImages()
    {
        if (isSelected)
        {
            return;
        }
        if (isActive)
        {
            image.sprite = _buttonSelected;
        }
        else
        {
            if (type == 2)
            {
                image.sprite = buttonNormal;
            }
            else
            if (type == 1)
            {
                image.sprite = buttonGroundUnit;
            }
            else
            {
                image.sprite = buttonAdmin;
            }
        }
    }
     

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        UpdateImages();
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        image.sprite = buttonHighlight;
    }
}
