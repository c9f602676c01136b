/*
 * Shows a wind-warning icon whose sprite is picked by the integer "l" in
 * SmartfoxPublicMessages.windWarningSFSO each time OnWindwarning fires. The image starts hidden,
 * and the object is deactivated in discovery and robot modes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindWarning : MonoBehaviour
{


    [SerializeField] Sprite[] levelSprites;
    Image sourceImage;
    void Start()
    {
        SmartfoxPublicMessages.OnWindwarning += OnWindWarning;
        sourceImage = GetComponent<Image>();
        sourceImage.enabled = false;
        if (GameStateManager.IsDiscoveryMode || GameStateManager.IsRobotMode)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        SmartfoxPublicMessages.OnWindwarning -= OnWindWarning;
    }

    public void OnWindWarning()
    {

        if (SmartfoxPublicMessages.windWarningSFSO != null)
        {
            int level = SmartfoxPublicMessages.windWarningSFSO.GetInt("l");



            sourceImage.gameObject.SetActive(true);
            sourceImage.enabled = true;
            // A level at or beyond the sprite count keeps the previous sprite, but the image is
            // still shown.
            if (level < levelSprites.Length)
            {
                sourceImage.sprite = levelSprites[level];
            }

        }
    }
}
