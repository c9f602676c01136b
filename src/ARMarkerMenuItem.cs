/*
 * A list entry showing a place's number and name. It shows the highlight sprite while it has UI
 * focus, and otherwise the selected or normal sprite according to SetPlaceSelected. While the
 * entry is focused, SetPlaceSelected only records the state, and OnDeselect applies it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ARMarkerMenuItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    Text placeName;
    [SerializeField]
    Text placeNo;

    [SerializeField]
    Image buttonImage;
    [SerializeField]
    Sprite normalSprite;
    [SerializeField]
    Sprite selectSprite;
    [SerializeField]
    Sprite highLightSprite;
     
    bool isActive;
    bool isSelected;

    public void SetPlace(string no,string pname)
    {
        placeName.text = pname;
        placeNo.text = no;
    }

    public void SetPlaceSelected(bool enable)
    {
        isActive = enable;
        UpdateImages();
    }

    void UpdateImages()
    {
        if (isSelected)
        {
            return;
        }
        if (isActive)
        {
            buttonImage.sprite = selectSprite;
        }
        else
        {
            buttonImage.sprite = normalSprite;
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
        buttonImage.sprite = highLightSprite;
    }

}
