/*
 * Map marker for a camera that turns its icon by the given angle and shows a 2D or 360 sprite.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CameraMarker : MapMarker
{
    public TMP_Text markerName;
    public TMP_Text markerSN;
    public Transform iconTrans;
    public Button button;
    [SerializeField] private Image iconImage;
    [SerializeField] private Sprite icon360;
    [SerializeField] private Sprite icon2d;

    public void InitMarker(int angle, int type)
    {
        // Subtracting from 90 reverses the turn direction and adds a quarter turn: angle 0 gives z
        // 90, angle 90 gives z 0.
        iconTrans.localRotation = Quaternion.Euler(0f, 0f, 90 - angle);
        // Only type 0 selects the 2D sprite; any other value selects the 360 one.
        if(type == 0)
        {
            iconImage.sprite = icon2d;
        }
        else
        {
            iconImage.sprite = icon360;
        }
    }
}
