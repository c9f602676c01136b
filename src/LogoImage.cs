/*
 * Shows the logo texture from GameStateManager.instace on this RawImage, or hides the object when
 * there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoImage : MonoBehaviour
{
    private void Awake()
    {
        if (GameStateManager.instace.logoTexture != null)
        {
            GetComponent<RawImage>().texture = GameStateManager.instace.logoTexture;
            return;
        }
        gameObject.SetActive(false);
    }
}
