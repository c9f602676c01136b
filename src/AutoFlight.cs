/*
 * Keeps a shared auto-flight session in step across users of a SmartFox room. Shared state arrives
 * in the "missionsteps" room variable, which is read at Start, on connect and on each change.
 * Local actions send only the fields they change as public "mission_steps" messages. Scan groups
 * are fetched over HTTP when a mission is selected. UpdateStates needs that data, so room state
 * that arrives first is stored and applied once the download succeeds. UpdateStates then drives
 * the group list, both dialogs and the StepUpdate event.
 */
using System;
using Network;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.Networking;

public class AutoFlight : MonoBehaviour
{
    /// <summary>
    /// Raised with the current group's step array and the step index to show, or -1 to clear. The
    /// empty default handler lets it be raised with no subscribers.
    /// </summary>
    public static event Action<JSONObject, int> StepUpdate = (a, b) => { };
    [SerializeField] ScanGroups scanGroups;
    [SerializeField] ScanGroupDialog scanGroupDialog;
    [SerializeField] ScanSteps steps;

    /// <summary>
    /// These fields mirror the room variable keys is, gp, sp, gs, ss, mi, sd and gd. The flag
    /// fields use 1 for on and 0 for off.
    /// </summary>
    int isStartGroupSteps;
    int currentGroupPosition;
    int currentGroupState;
    int currentStepState;
    int currentStepPosition;
    int scanmission_missionId;
    int is_premission_step_dialog_open;
    int ismissionGroupDialogOpen;
    JSONObject data;

    /// <summary>
    /// Index of the group whose button is lit on this client, or -1. It is compared with
    /// currentGroupPosition so buttons change only when the shared position moves.
    /// </summary>
    int localGroupPosition = -1;

    /// <summary>
    /// Holds -1 when the room variable carries no stepid key.
    /// </summary>
    int stepId = -1;

    void Start()
    {

        MissionSelection.OnmissionSelect += OnMissionSelect;
        NetworkManager.Instance.AddMessageListener("GroupList", OnGroupListMessage);
        NetworkManager.Instance.AddVariableListener("missionsteps", OnRoomVarUpdate);
        // Rereading the variable on connect, and once right away, picks up state that was set
        // before this client subscribed.
        SmartfoxManager.onSFSConnect += CheckRoomVar; ;
        CheckRoomVar();

        AutoFlightButtons.OnStartClicked += OnStartClicked;
        AutoFlightButtons.OnListClicked += OnListClicked;

    }

    void CheckRoomVar()
    {
        RoomVariable roomVar = NetworkManager.Instance.GetRoomVariable("missionsteps");

        if (roomVar != null)
            OnRoomVarUpdate(roomVar);
    }


    private void OnDestroy()
    {
        MissionSelection.OnmissionSelect -= OnMissionSelect;
        NetworkManager.Instance.RemoveMessageListener("GroupList", OnGroupListMessage);
        NetworkManager.Instance.RemoveVariableListener("missionsteps", OnRoomVarUpdate);

        AutoFlightButtons.OnStartClicked -= OnStartClicked;
        AutoFlightButtons.OnListClicked -= OnListClicked;

        SmartfoxManager.onSFSConnect -= CheckRoomVar;
    }

    void OnGroupListMessage(BaseEvent evt)
    {
        // Messages this client sent itself are ignored, because OnListClicked has already opened
        // its own list.
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;

        ISFSObject data = (SFSObject)evt.Params["data"];
        bool open = data.GetBool("open");
        scanGroups.gameObject.SetActive(open);
    }

    void OnRoomVarUpdate(RoomVariable roomVar)
    {
        ISFSObject room = roomVar.GetSFSObjectValue();
        isStartGroupSteps = room.GetInt("is");
        currentGroupPosition = room.GetInt("gp");
        currentGroupState = room.GetInt("gs");
        currentStepState = room.GetInt("ss");
        currentStepPosition = room.GetInt("sp");
        scanmission_missionId = room.GetInt("mi");
        is_premission_step_dialog_open = room.GetInt("sd");
        ismissionGroupDialogOpen = room.GetInt("gd");
        if (room.ContainsKey("stepid"))
        {
            stepId = room.GetInt("stepid");
        }
        else
        {
            stepId = -1;
        }
        Debug.Log("missionsteps room " + room.ToJson());

        // Without loaded scan data the groups cannot be indexed, so the new state is only stored
        // here.
        if (data != null)
        {
            UpdateStates();
        }
    }

    void UpdateStates()
    {
        AutoFlightButtons.flyButtonToggle.isOn = isStartGroupSteps == 1 ? true : false;

        // Turning the session off hides both dialogs. The dialog checks below can still reopen one
        // if its flag is 1.
        if (isStartGroupSteps == 0)
        {
            scanGroupDialog.gameObject.SetActive(false);
            steps.gameObject.SetActive(false);
        }

        if (ismissionGroupDialogOpen == 1)
        {
            OpeGroupDialog();
        }
        else
        {
            scanGroupDialog.gameObject.SetActive(false);
        }

        if (is_premission_step_dialog_open == 1)
        {
            OpenStepDialog();
        }
        else
        {
            steps.gameObject.SetActive(false);
        }

        // Example: group state 1 at position 2 while button 0 is recorded calls SetButtonOn(2) and
        // records 2. Group state 0 with a recorded button turns every button off.
        if (currentGroupState != 0 && localGroupPosition != currentGroupPosition)
        {
            if(currentGroupPosition != -1)
                scanGroups.SetButtonOn(currentGroupPosition);

            localGroupPosition = currentGroupPosition;
        }
        else if (currentGroupState == 0 && localGroupPosition != -1)
        {
            localGroupPosition = -1;
            scanGroups.SetButtonOffAll();
        }

        // Steps are shown at currentStepPosition only while the session runs. Otherwise -1 tells
        // listeners to clear the readout.
        if (currentGroupPosition != -1)
        {
            if (isStartGroupSteps == 1)
                StepUpdate(data["info"][currentGroupPosition]["steps"], currentStepPosition);
            else
            StepUpdate(data["info"][currentGroupPosition]["steps"], -1);
        }
        
    }

    void OnMissionSelect(int scanMode, int missionIndex)
    {
        string missionId = MissionSelection.missionData["missionId"].str;
        Debug.Log("mission selected " + missionId);
        StartCoroutine(LoadAutoFlightScans(missionId));
    }

    /// <summary>
    /// The mission id is followed by a device_type value: 1 in discovery mode, 0 otherwise.
    /// DroneSettings.GetUrl builds the request URL from it under the AutoFlight key.
    /// </summary>
    System.Collections.IEnumerator LoadAutoFlightScans(string missionId)
    {
        string url = missionId + "&device_type=0";
        if (GameStateManager.IsDiscoveryMode)
            url = missionId + "&device_type=1";

        string rUrl = DroneSettings.GetUrl("AutoFlight", url);
        using (UnityWebRequest uwr = UnityWebRequest.Get(rUrl))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("mission data" + uwr.downloadHandler.text);
                JSONObject reply = new JSONObject(uwr.downloadHandler.text);
                // A reply without success 1 leaves the old group buttons and data in place.
                int success = (int)reply["success"].n;
                if (success == 1)
                {
                    data = reply;
                    // The buttons are rebuilt and each gets its list index, the same index the
                    // room variable's gp refers to.
                    scanGroups.Clear();
                    for (int i = 0; i < data["info"].Count; i++)
                    {
                        JSONObject step = data["info"][i];
                        int id = (int)step["id"].n;
                        string name = step["scan_step_name"].str;
                        string description = step["scan_step_description"].str;
                        int status = (int)step["scan_step_status"].n;

                        scanGroups.Add(i, name, status, OnGroupStatus);
                    }
                    // Resetting the lit group makes the following UpdateStates relight the shared
                    // group on the new buttons.
                    localGroupPosition = -1;

                    UpdateStates();
                }
            }
        }
    }

    /// <summary>
    /// Toggles a group from its list button. A click on the running group stops it, and a click
    /// while nothing runs starts that group and hides the list. Any other click is ignored.
    /// Example: with group 2 running, clicking 2 stops it but clicking 4 does nothing.
    /// </summary>
    void OnGroupStatus(int index)
    {
        Debug.Log($"{currentGroupState} group started click {index}   {localGroupPosition}");

        if (currentGroupState != 0 && localGroupPosition == index)
        {
            currentGroupState = 0;
            isStartGroupSteps = 0;
            localGroupPosition = -1;
            scanGroups.SetButtonOff(index);
            SendGroupState();
            Debug.Log($" group stop {index}   {localGroupPosition}");
        }
        else if (currentGroupState == 0 && localGroupPosition == -1)
        {
            scanGroups.SetButtonOn(index);
            currentGroupPosition = index;
            localGroupPosition = index;
            currentGroupState = 1;
            isStartGroupSteps = 1;
            scanGroups.gameObject.SetActive(false);
            SendGroupState();
            Debug.Log($" group started {index}   {localGroupPosition}");
        }

    }

    /// <summary>
    /// Sends only the group position and group state.
    /// </summary>
    void SendGroupState()
    {
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("gp", currentGroupPosition);
        sfso.PutInt("gs", currentGroupState);
        SendMessage(sfso);
    }

    /// <summary>
    /// The list is hidden before the dialog opens, so only one of the two is visible.
    /// </summary>
    void OpeGroupDialog()
    {
        scanGroups.gameObject.SetActive(false);
        scanGroupDialog.OpenDialog(currentGroupPosition, data["info"], GroupDialogConfirm, GroupDialogClosed);
    }

    void GroupDialogClosed()
    {
        if (DroneSettings.isObserver)
            return;

        // Closing the group dialog sends group state 3, and confirming it sends 2. Observers
        // return before sending, as in every other action handler here.
        currentGroupState = 3;
        SFSObject sfso = new SFSObject();
        sfso.PutInt("gs", currentGroupState);
        SendMessage(sfso);
        Debug.Log("Group Dialog Closed ");
    }

    void GroupDialogConfirm()
    {
        if (DroneSettings.isObserver)
            return;

        Debug.Log("Group Dialog Confirm ");
        currentGroupState = 2;
        ismissionGroupDialogOpen = 0;
        SFSObject sfso = new SFSObject();
        sfso.PutInt("gs", currentGroupState);
        SendMessage(sfso);
    }

    /// <summary>
    /// Relies on currentGroupPosition being a valid index into the loaded groups.
    /// </summary>
    void OpenStepDialog()
    {
        string stepName = data["info"][currentGroupPosition]["scan_step_name"].str;
        steps.OpenScanSteps(stepId, stepName, currentStepPosition, data["info"][currentGroupPosition]["steps"], StepDialogConfirm, StepsDialogClosed);
    }

    void StepsDialogClosed(int sId)
    {
        if (DroneSettings.isObserver)
            return;

        is_premission_step_dialog_open = 0;

        // Step state 3 marks a closed step dialog and 1 a confirmed one. Each is sent together
        // with the step id the dialog passed back.
        currentStepState = 3;

        SFSObject sfso = new SFSObject();
        sfso.PutInt("ss", currentStepState);
        sfso.PutInt("stepid", sId);
        SendMessage(sfso);

        Debug.Log("Step Closed");

    }

    void StepDialogConfirm(int sId)
    {
        if (DroneSettings.isObserver)
            return;

        is_premission_step_dialog_open = 0;
        currentStepState = 1;

        SFSObject sfso = new SFSObject();
        sfso.PutInt("ss", currentStepState);
        sfso.PutInt("stepid", sId);
        SendMessage(sfso);
        Debug.Log("Step Confirm");
    }

    void OnStartClicked()
    {
        if (DroneSettings.isObserver)
            return;

        // Flips the session flag and updates the toggle at once, without waiting for the room
        // variable to echo it.
        isStartGroupSteps = isStartGroupSteps == 1? 0 : 1;
        AutoFlightButtons.flyButtonToggle.isOn = isStartGroupSteps == 1 ? true : false;
        SFSObject sfso = new SFSObject();
        sfso.PutInt("is", isStartGroupSteps);
        SendMessage(sfso);
    }

    void OnListClicked()
    {
        if (DroneSettings.isObserver)
            return;
            
        // Opens the list here and broadcasts open = true so other clients show it through
        // OnGroupListMessage.
        scanGroups.gameObject.SetActive(true);
        SFSObject sfso = new SFSObject();
        sfso.PutBool("open", true);
        NetworkManager.Instance.SendPublicMessage("GroupList", sfso);
    }

    /// <summary>
    /// Every shared-state change from this class goes out through this method as a public message
    /// on the mission_steps channel.
    /// </summary>
    public void SendMessage(ISFSObject sfso)
    {
        NetworkManager.Instance.SendPublicMessage("mission_steps", sfso);
        Debug.Log("mission_steps " + sfso.ToJson());
    }
}
