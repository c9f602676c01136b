/*
 * Toggles a map panel between normal and double size and swaps the toggle button's sprite to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;


public class CockpitMap : MonoBehaviour
{
    bool isMaximized;
    [SerializeField] Image buttonImage;
    [SerializeField] Sprite imageOn;
    [SerializeField] Sprite imageOff;
    RectTransform trans;
    // Use this for initialization
    void Start()
    {
        trans = GetComponent<RectTransform>();
    }

    public void OnMapMaximize()
    {
        isMaximized = !isMaximized;
        if (isMaximized)
        {
            buttonImage.sprite = imageOff;
            // The maximized size is 888 by 500, and imageOff shows while maximized with imageOn
            // shown otherwise.
            trans.sizeDelta = new Vector2(444, 250) * 2f; 
        }
        else
        {
            buttonImage.sprite = imageOn;
            trans.sizeDelta = new Vector2(444, 250);
        }
    }
}
