/*
 * Fills a popup with a message and wires its two buttons; each button runs its callback and then
 * destroys the popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
    [SerializeField]
    TMP_Text messageText;
    [SerializeField]
    Button yesButton;
    [SerializeField]
    Button cancelButton;

    public void SetWindow(string message, Action yesCallback, Action cancelCallback)
    {
        messageText.text = message;
        // Listeners are added rather than replaced, so calling SetWindow twice on one window runs
        // both callbacks.
        yesButton.onClick.AddListener(
            () => {
                yesCallback();
                Destroy(gameObject);
            }
        );
        cancelButton.onClick.AddListener(
            () => {
                cancelCallback();
                Destroy(gameObject);
            }
        );
        
    }
}
