/*
 * Shows or hides a message box in response to WarningMessages.displayMessage, which Start
 * subscribes to and OnDestroy unsubscribes from. A null message hides the box. Any other message
 * sets the background sprite from its type and the text, then shows the box.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MessageDisplay : MonoBehaviour
{
    public Sprite green;
    public Sprite red;
    public Sprite yellow;

    public Image bg; 
    public GameObject box;
    public TMP_Text boxText;

    private void Start()
    {
        WarningMessages.displayMessage += DisplayMessage;
    }

    private void OnDestroy()
    {
        WarningMessages.displayMessage -= DisplayMessage;
    }

    public void DisplayMessage(MessageData currentMessage)
    {
        if(currentMessage == null)
        {
            box.SetActive(false);
        }
        else
        {
            // A type that matches none of the three keeps whatever sprite the background already
            // had.
            if(currentMessage.type== MessageBoxType.GREEN)
            {
                bg.sprite = green;
            }
            else if (currentMessage.type == MessageBoxType.YELLOW)
            {
                bg.sprite = yellow;
            }
            else if (currentMessage.type == MessageBoxType.RED)
            {
                bg.sprite = red;
            }
            boxText.text = currentMessage.message;
            box.SetActive(true);
        }
    }
}
