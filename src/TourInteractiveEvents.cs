/*
 * Lets an observer vote for one of five tours, send two kinds of quick reactions, and raise or
 * lower a hand, all as messages through the networking managers. While enabled it listens for the
 * tour-start event, which opens voting by enabling the buttons and focusing the first one. It also
 * listens for the audience-response event, which closes voting again. Clicking a tour sends the
 * vote, closes voting and moves a highlight onto the clicked button. Hand state lives in one flag
 * that both the local click and the hand-raise controller's event can change.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TourInteractiveEvents : MonoBehaviour
{
    [SerializeField]
    private Button tour1;
    [SerializeField]
    private Button tour2;
    [SerializeField]
    private Button tour3;
    [SerializeField]
    private Button tour4;
    [SerializeField]
    private Button tour5;
    [SerializeField]
    private CanvasGroup tourSelection;
    [SerializeField]
    private RectTransform selectedTransform;
    [SerializeField]
    private SelectableCustom smileSelectable;
    [SerializeField]
    private SelectableCustom tour1Selectable;
    [SerializeField]
    private Image handImage;
    [SerializeField]
    private Sprite handOnSprite;
    [SerializeField]
    private Sprite handOffSprite;
    [SerializeField]
    private TMP_Text userNameText;
    /// <summary>
    /// HandRaiseClicked flips this flag and HandRaiseUpdate overwrites it, so each click sends a
    /// raise or a clear depending on whichever of the two changed it last.
    /// </summary>
    private bool isHandRaise = false;
    private SwipeThroughButtons swipeThroughButtons;
    void Awake()
    {
        // This subscription is made in Awake and removed in OnDestroy, so hand updates still
        // arrive while the component is disabled, unlike the server events bound in OnEnable.
        HandRaiseController.HandUpdate += HandRaiseUpdate;

    }
    private void OnDestroy()
    {
        HandRaiseController.HandUpdate -= HandRaiseUpdate;
    }

    private void OnEnable()
    {
        // This must be fetched before DisableTourButtons runs below, because that method calls
        // SetSelectable on it.
        swipeThroughButtons = GetComponent<SwipeThroughButtons>();
        SmartfoxManager.instance.onAudienceResponce += OnReceivePercentanges;
        SmartfoxManager.instance.OnTourismAudineceStart += OnStartCountDown;
        DisableTourButtons();
        selectedTransform.gameObject.SetActive(false);
        userNameText.text = DroneSettings.pilotName;
    }

    private void OnDisable()
    {
        SmartfoxManager.instance.onAudienceResponce -= OnReceivePercentanges;
        SmartfoxManager.instance.OnTourismAudineceStart -= OnStartCountDown;
    }

    public void OnStartCountDown()
    {
        tour1.interactable = true;
        tour2.interactable = true;
        tour3.interactable = true;
        tour4.interactable = true;
        tour5.interactable = true;
        tourSelection.interactable = true;
        tourSelection.alpha = 1f;

        // Focus goes to the first tour button when voting opens, and DisableTourButtons moves it
        // back to the smile selectable when voting closes.
        swipeThroughButtons.SetSelectable(tour1Selectable); 
        selectedTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any audience response closes voting, and its payload is not read.
    /// </summary>
    public void OnReceivePercentanges(ISFSObject sfso)
    {
        DisableTourButtons();
    }

    void DisableTourButtons()
    {
        tour1.interactable = false;
        tour2.interactable = false;
        tour3.interactable = false;
        tour4.interactable = false;
        tour5.interactable = false;
        tourSelection.interactable = false;
        tourSelection.alpha = 0.5f;
        swipeThroughButtons.SetSelectable(smileSelectable);
    }


    public void Tour1Clicked()
    {
        SendExtenstion(1, tour1);
    }

    public void Tour2Clicked()
    {
        SendExtenstion(2, tour2);
    }


    public void Tour3Clicked()
    {
        SendExtenstion(3, tour3);
    }
    public void Tour4Clicked()
    {
        SendExtenstion(4, tour4);
    }

    public void Tour5Clicked()
    {
        SendExtenstion(5, tour5);
    }
    public void HappyClicked()
    {
        SendExtenstionSocial("ha");
    }
    public void LikeClicked()
    {
        SendExtenstionSocial("th");
    }

    void HandRaiseUpdate(bool isActive)
    {
        isHandRaise = isActive;
        if (isHandRaise)
        {
            // The sprite choice matches HandRaiseClicked: the raised state shows handOffSprite and
            // the lowered state shows handOnSprite.
            handImage.sprite = handOffSprite;
        }
        else
        {
            handImage.sprite = handOnSprite;
        }
    }
    public void HandRaiseClicked()
    {
        ISFSObject returnData = new SFSObject();
        returnData.PutInt("rId", DroneSettings.roomID);
        returnData.PutInt("sessionId", Network.NetworkManager.Instance.GetControllerSessionId());
        returnData.PutUtfString("code", DroneSettings.passcodeStr);
        // Both branches send the same room ID, session ID and passcode, and only the extension
        // name differs.
        if (!isHandRaise)
        {
            handImage.sprite = handOffSprite;
            isHandRaise = true;
            Network.NetworkManager.Instance.SendExtentionResponce("$Unity.handraising", returnData);
        }
        else
        {
            handImage.sprite = handOnSprite;
            isHandRaise = false;
            Network.NetworkManager.Instance.SendExtentionResponce("$Unity.handraising_clear", returnData);
        }
    }

    void SendExtenstion(int sendValue, Button selectedButton)
    {
        Debug.Log("sending  " + sendValue);
        SoundManager.instance.PlayButtonClick();
        ISFSObject dataObject = new SFSObject();
        ISFSObject pObject = new SFSObject();
        pObject.PutUtfString("twN", DroneSettings.pilotName);
        pObject.PutUtfString("twA", "PublicObserver");
        pObject.PutInt("srId", DroneSettings.roomID);
        // For example, Tour3Clicked puts "tour3" here.
        pObject.PutUtfString("ret", "tour" + sendValue.ToString());
        dataObject.PutSFSObject("requestData", pObject);
        // Without a room the message is skipped, but the buttons are still disabled and the
        // highlight still moves below.
        if (SmartfoxManager.instance.myRoom != null)
        {
            SmartfoxManager.instance.SendExtentionResponce("$Admin.TwitchFeedBack", dataObject, false);
        }

        DisableTourButtons();
        // The highlight takes the world position of the clicked button's transform.
        selectedTransform.position = selectedButton.transform.position;
        selectedTransform.gameObject.SetActive(true);
    }
    /// <summary>
    /// Builds the same payload shape as SendExtenstion, with the raw code as "ret", for a different
    /// extension, and leaves the button state unchanged.
    /// </summary>
    void SendExtenstionSocial(string sendValue)
    {
        SoundManager.instance.PlayButtonClick();
        Debug.Log("sending  " + sendValue);
        ISFSObject dataObject = new SFSObject();
        ISFSObject pObject = new SFSObject();
        pObject.PutUtfString("twN", DroneSettings.pilotName);
        pObject.PutUtfString("twA", "PublicObserver");
        pObject.PutInt("srId", DroneSettings.roomID);
        pObject.PutUtfString("ret", sendValue);
        dataObject.PutSFSObject("requestData", pObject);
        if (SmartfoxManager.instance.myRoom != null)
        {
            SmartfoxManager.instance.SendExtentionResponce("$Admin.TwitchEmo", dataObject, false);
        }
    }
}
