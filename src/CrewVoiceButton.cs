/*
 * Toggles whether crew members may speak and keeps that setting shared across the room through
 * "CrewVoice" network messages. On start the sprite comes from the room variable, a click flips
 * the local state and broadcasts it, and incoming messages with a matching or empty code update
 * the speaking permission and the mic icon. Observers see the button but cannot click it, and the
 * object hides itself outside tour and race modes.
 */
using Network;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PathCreation;
public class CrewVoiceButton : MonoBehaviour
{

    [SerializeField]
    private Sprite OnSprite;

    [SerializeField]
    private Sprite OffSprite;



    private Image buttonIMage;
    private bool isSelected;
    private bool isOn;
    // Start is called before the first frame update

    void Start()
    {
        buttonIMage = GetComponent<Image>();
        if (DroneSettings.isObserver)
        {
            // disable interactable
            GetComponent<Button>().interactable = false;
        }
        else
        {
            GetComponent<Button>().onClick.AddListener(OnButtonCliecked);
        }
        RoomVariable cockpit = NetworkManager.Instance.GetRoomVariable("cockpit_seat_crew_voice");
        // Without the room variable, isOn keeps its default of false and the button shows the off
        // sprite.
        if (cockpit != null)
        {
            isOn = cockpit.GetIntValue() == 1;
        }
        UpdateNormalImage();


        NetworkManager.Instance.AddMessageListener("CrewVoice", OnVoiceUpdate);
        if (!GameStateManager.IsTourMode && !GameStateManager.IsRaceMode)
        {
            // disable for free flight and discovery modes
            gameObject.SetActive(false);
        }

    }

    private void OnDestroy()
    {
        NetworkManager.Instance.RemoveMessageListener("CrewVoice", OnVoiceUpdate);
    }


    private void OnVoiceUpdate(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        Debug.Log("voice " + data.ToJson());
        bool enabled = data.GetBool("enabled");
        var code = data.GetUtfString("code");
        // An empty code applies to every client that receives the message, while a nonempty code
        // applies only to the client whose passcode matches it. OnButtonCliecked always sends an
        // empty code.
        if (code == "" || code == DroneSettings.passcodeStr)
        {
            DroneSettings.canSpeak = enabled;
            UIMic.UpdateMicIcon();
        }
       
    }

    public void OnButtonCliecked()
    {
        // The sprite changes at once, before the message goes out, so the clicker sees the new
        // state without waiting for a reply.
        isOn = !isOn;
        UpdateNormalImage();

        ISFSObject data = new SFSObject();
        data.PutUtfString("code", "");
        data.PutBool("enabled", isOn);
        NetworkManager.Instance.SendPublicMessage("CrewVoice", data);

    }
    private void UpdateNormalImage()
    {
        if (isOn)
        {
            buttonIMage.sprite = OnSprite;
        }
        else
        {
            buttonIMage.sprite = OffSprite;
        }

    }

   
}
