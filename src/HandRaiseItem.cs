/*
 * Represents one row of a hand-raise list. It holds the row's number and name labels and swaps
 * sprites to show the person's role, mic state and raised hand. Callers set isMicEnabled and then
 * call UpdateMic to refresh the icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HandRaiseItem : MonoBehaviour
{
    public TMP_Text SerialNumberText;
    public TMP_Text nameText;

    [SerializeField]
    private Image pilotTypeIcon;

    [SerializeField]
    private Sprite typeObeserver;

    [SerializeField]
    private Sprite typePilot;

    [SerializeField]
    private Sprite typeCrew;

    //vocie status

    [SerializeField]
    private Image voiceIcon;

    [SerializeField]
    private Sprite micOnSprite;

    [SerializeField]
    private Sprite micOffSprite;

    //hand status
    [SerializeField]
    private Image handIcon;

    [SerializeField]
    private Sprite handOn;

    [SerializeField]
    private Sprite handOff;

    public Button micButton;

    public bool isMicEnabled;

    // num of times updated
    public int versionCount;

    public void SetPilotType(string pilotType)
    {
        // "pilot_observer" takes the crew sprite, and "pilot" and "copilot" share the pilot
        // sprite. Any other string leaves the current sprite as it is.
        switch (pilotType)
        {
            case "pilot_observer":
                pilotTypeIcon.sprite = typeCrew;
                break;
            case "observer":
                pilotTypeIcon.sprite = typeObeserver;
                break;
            case "pilot":
            case "copilot":
                pilotTypeIcon.sprite = typePilot;
                break;
            default:
                break;
        }
    }

    public void SetHandActive(bool active)
    {
        handIcon.sprite = active ? handOn : handOff;
    }

    public void UpdateMic()
    {
        // This reads the public field instead of taking an argument, so isMicEnabled must be set
        // before the call.
        voiceIcon.sprite = isMicEnabled ? micOnSprite : micOffSprite;
    }
}
