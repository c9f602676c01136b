/*
 * Updates the joystick image to show who holds control and whether this user may use it,
 * refreshing on each control change and whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DroneDiskControl : MonoBehaviour
{
    [SerializeField]
    Image joyStickControlImage;
    
    [SerializeField]
    Image joyStickImage;
    
    [SerializeField]
    Sprite leftSprite;
    
    [SerializeField]
    Sprite rightSprite;
    // Start is called before the first frame update

    void Start()
    {
        SmartfoxManager.onControlChanged += OnControlChanged;
    }

    private void OnDestroy()
    {
        SmartfoxManager.onControlChanged -= OnControlChanged;
    }

    private void OnEnable()
    {
        OnControlChanged(DroneSettings.userControl);
    }

    /// <summary>
    /// Value 0 shows the left sprite, any other the right; -1 also tints it red. Touch input
    /// follows DroneSettings.canControl, not the passed value.
    /// </summary>
    void OnControlChanged(int userControl)
    {
        if (userControl == 0)
            joyStickImage.sprite = leftSprite;
        else
            joyStickImage.sprite = rightSprite;

        if(userControl == -1)
        {
            joyStickImage.color = Color.red;
        }else{
            joyStickImage.color = Color.white;
        }

        if (DroneSettings.canControl)
            joyStickControlImage.raycastTarget = true;
        else
            joyStickControlImage.raycastTarget = false;
    }
}
