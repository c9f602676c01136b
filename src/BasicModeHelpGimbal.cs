/*
 * Swaps the help background to the gimbal sprite when the loaded config's help entry equals
 * "gimbal".
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicModeHelpGimbal : MonoBehaviour
{
    [SerializeField] private Image bg;
    [SerializeField] private Sprite gimbal;

    private void Awake()
    {
        if (ConfigLoader.configData["help"].str == "gimbal")
        {
            bg.sprite = gimbal;
        }
    }
}
