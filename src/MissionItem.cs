/*
 * List entry showing a mission's id and name. SetItemSelected stores the selection state and picks
 * the button sprite from it and isHighlight; the select and deselect handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MissionItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{

    public TMP_Text missionIdText;
    public TMP_Text missionNameText;
    [SerializeField] Image buttonImage;
    [SerializeField] Sprite normalSprite;
    [SerializeField] Sprite selectSprite;
    [SerializeField] Sprite highLightSprite;
    bool isHighlight = false;
    bool isSelected;

    public void SetItemSelected(bool enable)
    {
        isSelected = enable;
        UpdateImages();
    }

    private void UpdateImages()
    {
        // The highlight sprite wins in both branches, so selection only matters when isHighlight
        // is false.
        if (isSelected)
        {
            buttonImage.sprite = isHighlight ? highLightSprite : selectSprite;
        }
        else
        {
            buttonImage.sprite = isHighlight ? highLightSprite : normalSprite;
        }
    }



    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }
}
