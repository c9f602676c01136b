/*
 * Triggers XRManager's UI hover haptic when a pointer enters this UI element; pointer exit does
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIHapticEffect : MonoBehaviour , IPointerEnterHandler , IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        XRManager.Instance.UIHoverHaptic();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        
    }
}
