/*
 * Sets the welcome help background to the XR sprite when the component awakes. Update does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicModeHelpWelcome : MonoBehaviour
{
    [SerializeField] private Image bg;
    [SerializeField] private Sprite mobileSprite;
    [SerializeField] private Sprite xrSprite;

    private void Awake()
    {
        bg.sprite = xrSprite;
    }

    private void Update()
    {
    }
}
