/*
 * Drives the mission briefing screen shown before the cockpit. Load fills the mission name and
 * description from DroneSettings.missionData and, in tourism mode, adds a place list. Start then
 * sets the header by game mode, shows pilot names and avatars, and shows the ready button and map
 * only when the briefing config has a crewready or map entry. The left-seat pilot's ready click
 * sends the mset request and a CrewReady message, other clients hide their button on CrewReady,
 * and the onStartMission event moves to the cockpit. ReactivateMset re-enables the button so ready
 * can be sent again.
 */
using Michsky.UI.ModernUIPack;
using Sfs2X.Entities.Data;
using SGCore;
using SGCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionMenu : MonoBehaviour
{
    [SerializeField]
    Sprite[] avatarSprites;

    public GameObject readyButton;

    [SerializeField] UnityEngine.UI.Text headerText;
    [SerializeField] TMP_Text leftPilotName;
    [SerializeField] TMP_Text rightPilotName;
    [SerializeField] Image LeftPilotImage;
    [SerializeField] Image rightPilotImage;
    [SerializeField] GameObject map;

    [SerializeField]
    UnityEngine.UI.Text missionName;
    [SerializeField]
    UnityEngine.UI.Text missionDes;
    
    [Header("Common")]
    [SerializeField] Transform root;

    [Header("Tourism")]
    [SerializeField] GameObject placeListObject;

    static bool isRemoteLoggedIn;
    bool isSendToCockpit;

    void Start()
    {
        // Load runs first and reads DroneSettings.missionData, which must already be set.
        Load();
        SmartfoxManager.instance.onStartMission += OnNextClick;
        SmartfoxManager.onLeftUserUpdate += LeftUserUpdate;
        SmartfoxManager.onRightUserUpdate += RightUserUpdate;
        SmartfoxManager.OnReactivateMset += ReactivateMset;
        SmartfoxPublicMessages.OnCrewReady += OnReadyClickRemote;
        RalveLixInputManager.WestButton += OnReadyClick;
        UpdateNames();

        //header
        if (!string.IsNullOrEmpty(GameStateManager.logoStr))
        {
            // A configured logo string takes priority over every mode name; if nothing matches,
            // the header keeps its scene text.
            headerText.text = GameStateManager.logoStr;
        }
        else if (GameStateManager.IsRvr)
        {
            headerText.text = "RVR";
        }
        else if (GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            headerText.text = "TOUR";
        }
        else if (GameStateManager.gameMode == GameStateManager.FreeFlightMode)
        {
            headerText.text = "FLIGHT";
        }
        else if (GameStateManager.IsDiscoveryMode)
        {
            headerText.text = "BE THERE";
        }
        else if (GameStateManager.IsRobotMode)
        {
            headerText.text = "ROBOT";
        }
        if (!DroneSettings.isMainPilot)
        {
            // Non-main pilots get a disabled button. It still starts hidden below and appears only
            // when the briefing config lists crewready.
            readyButton.GetComponent<Button>().interactable = false;
        }
        readyButton.SetActive(false);
        map.SetActive(false);
        // Briefing entries are matched by key; entries with other keys are ignored.
        for (int i = 0; i < ConfigLoader.configData["briefing"].Count; i++)
        {
            JSONObject item = ConfigLoader.configData["briefing"][i];
            if (item["key"].str == "crewready")
            {
                readyButton.SetActive(true);
            }else if(item["key"].str == "map")
            {
                map.SetActive(true);
            }
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onStartMission -= OnNextClick;
        SmartfoxManager.onLeftUserUpdate -= LeftUserUpdate;
        SmartfoxManager.onRightUserUpdate -= RightUserUpdate;
        SmartfoxManager.OnReactivateMset -= ReactivateMset;
        RalveLixInputManager.WestButton -= OnReadyClick;
    }

    /// <summary>
    /// Takes the name from DroneSettings, not from the name argument, and avatarId must index
    /// avatarSprites. An empty name hides the avatar.
    /// </summary>
    public void LeftUserUpdate(int userID, string name, int avatarId)
    {

        if (leftPilotName != null)
        {
            leftPilotName.text = DroneSettings.leftPilotName;//no overwrites
        }
        if (DroneSettings.leftPilotName != "")
        {
            LeftPilotImage.gameObject.SetActive(true);
            LeftPilotImage.sprite = avatarSprites[avatarId];
        }
        else
        {
            LeftPilotImage.gameObject.SetActive(false);
        }
    }
    public void RightUserUpdate(int userID, string name, int avatarId)
    {
        if (rightPilotName != null)
        {
            rightPilotName.text = DroneSettings.rightpilotName;
        }
        if (DroneSettings.rightpilotName != "")
        {
            rightPilotImage.gameObject.SetActive(true);
            rightPilotImage.sprite = avatarSprites[avatarId];
        }
        else
        {
            rightPilotImage.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Uses the stored avatar ids from DroneSettings. It only turns images on, so an image already
    /// shown stays on when the name is empty.
    /// </summary>
    public void UpdateNames()
    {
        if (leftPilotName != null)
        {
            leftPilotName.text = DroneSettings.leftPilotName;
            rightPilotName.text = DroneSettings.rightpilotName;
            LeftPilotImage.sprite = avatarSprites[DroneSettings.leftPilotAvatarId];
            rightPilotImage.sprite = avatarSprites[DroneSettings.rightPilotAvatarId];
        }
        if (DroneSettings.leftPilotName != "")
        {
            LeftPilotImage.gameObject.SetActive(true);
        }
        if (DroneSettings.rightpilotName != "")
        {
            rightPilotImage.gameObject.SetActive(true);
        }
        isRemoteLoggedIn = true;
    }
    

    void OnReadyClickRemote()
    {
        if(readyButton != null)
        {
            readyButton.SetActive(false);
        }
    }
    /// <summary>
    /// Guards OnReadyClick so ready is sent once, until ReactivateMset clears it.
    /// </summary>
    bool sendReady;
    public void OnReadyClick()
    {
        if (!sendReady)
        {
            SoundManager.instance.PlayButtonClick();
            sendReady = true;
            readyButton.SetActive(false);
            // Only the left seat sends mset, with the mission id, lId 1 and the room id, and
            // announces CrewReady. On other seats the click only hides the button.
            if (DroneSettings.seatPlace == SeatPlace.LEFT)
            {
                ISFSObject sfso = new SFSObject();
                sfso.PutInt("mId", DroneSettings.missionData.missionId);
                sfso.PutInt("lId", 1);
                sfso.PutInt("rId", DroneSettings.roomID);

                SmartfoxManager.instance.SendExtentionResponce("$Unity.mset", sfso, false);
                SmartfoxManager.instance.SendPublicMessage("CrewReady"); 
                Debug.Log("mset sent " + DroneSettings.missionData.missionId);
            }
            Debug.Log("mset ready");
        }
    }

    public void ReactivateMset()
    {
        readyButton.SetActive(true);
        sendReady = false;
    }
    public void StartSimulator()
    {
        DroneSettings.droneType = DroneSettings.DRONE_SIMULATOR;
        GameStateManager.instace.ChangeToCockpit();
    }
    public void OnNextClick()
    {
        GameStateManager.instace.ChangeToCockpit();
    }

    void Load()
    {
        missionName.text = DroneSettings.missionData.mission_name;
        missionDes.text = DroneSettings.missionData.missionDescription;


        if (GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            GameObject placeListObj = Instantiate(placeListObject, root, false);
            if (!DroneSettings.is2d)
            {
                // In 3D the list gets a fixed local pose under root. In 2D it keeps the prefab's
                // local transform, because Instantiate is called with instantiateInWorldSpace
                // false.
                placeListObj.transform.localPosition = new Vector3(2.32f, 0.218f, -1.13f);
                placeListObj.transform.localRotation = Quaternion.Euler(0, 125f, 0);
                placeListObj.transform.localScale = new Vector3(0.0035f, 0.0035f, 0.0035f);
            }
        }
    }
    public void OnExitClicked()
    {
        SoundManager.instance.PlayButtonClick();
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
}
