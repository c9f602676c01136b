/*
 * Shows GameStateManager.logoStr in this text component, or hides the object when the string is
 * null or empty.
 */
using TMPro;
using UnityEngine;

public class LogoText : MonoBehaviour
{
    private void Awake()
    {
        if(!string.IsNullOrEmpty(GameStateManager.logoStr))
        {
            GetComponent<TMP_Text>().text = GameStateManager.logoStr;
            return;
        }
        gameObject.SetActive(false);
    }
}
