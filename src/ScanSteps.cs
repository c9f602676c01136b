/*
 * Shows one step of a scan group at a time and keeps its value in step with other room members.
 * OpenScanSteps reads the step from a JSON array and picks a display mode from its sub_key
 * command. Commands with a unit become editable with hold-to-repeat up and down buttons, camera
 * exposure uses a dropdown, and the rest are read-only. Value edits go out and come back through
 * the "mission_step_value" message. Next and previous send their own network messages, while
 * confirm and close call back to the caller.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using System.Linq;

public class ScanSteps : MonoBehaviour
{
    [SerializeField]
    private GameObject closeButton;
    [SerializeField]
    private GameObject confirmButton;
    [SerializeField]
    private GameObject nextButton;
    [SerializeField]
    private GameObject prevButton;
    [SerializeField]
    private TMP_Text headerText;
    [SerializeField]
    private TMP_Text scanCountText;
    [SerializeField]
    private TMP_Text stepNameText;
    [SerializeField]
    private TMP_Text descriptionText;
    [SerializeField]
    private TMP_Text valueText;
    [SerializeField]
    private GameObject upButton;
    [SerializeField]
    private GameObject downButton;
    [SerializeField]
    private GameObject nextStepObject;
    [SerializeField]
    private TMP_Text nextStepText;
    [SerializeField]
    private GameObject previousStepObject;
    [SerializeField]
    private TMP_Text previousStepText;
    [SerializeField]
    private TMP_Dropdown dropdown;

    /// <summary>
    /// Both callbacks are set by OpenScanSteps and receive currentStepId. ConfirmClicked or
    /// CloseClicked before any OpenScanSteps call would invoke a null delegate.
    /// </summary>
    private Action<int> confirmCallback;
    private Action<int> closeCallback;
    private string stepCommand;
    /// <summary>
    /// What stepValue means depends on stepCommand: an exposure or direction index, a distance in
    /// feet, an angle change, or a plain number shown with its unit.
    /// </summary>
    private int stepValue;
    /// <summary>
    /// Target compass heading for rotation steps. It changes only when a received message carries
    /// val2, so an older value stays otherwise.
    /// </summary>
    private int stepValue2;
    private string stepValueUnit;
    /// <summary>
    /// True only for steps with a unit; it enables the hold-to-repeat stepping in Update.
    /// </summary>
    private bool isEditValue;
    private bool isUpHold;
    private bool isDownHold;
    private float increamentTimeStamp;
    private int currentStepId;
    /// <summary>
    /// Separates user picks from the programmatic dropdown.value set in UpdateCameraExposure. That
    /// set also fires onValueChanged, and without this flag a received value would be sent straight
    /// back out.
    /// </summary>
    private bool isDropDownClicked;


    private void Start()
    {
        closeButton.GetComponent<Button>().onClick.AddListener(CloseClicked);
        confirmButton.GetComponent<Button>().onClick.AddListener(ConfirmClicked);
        nextButton.GetComponent<Button>().onClick.AddListener(OnNextClick);
        prevButton.GetComponent<Button>().onClick.AddListener(OnPrevClick);

        // EventTriggers are added at runtime because a Button click only fires on release, while
        // holding needs separate press and release events.
        EventTrigger upTrigger = upButton.AddComponent<EventTrigger>();
        upTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, delegate { OnUpHold(); }));
        upTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerUp, delegate { OnUpRelease(); }));

        EventTrigger downTrigger = downButton.AddComponent<EventTrigger>();
        downTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, delegate { OnDownHold(); }));
        downTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerUp, delegate { OnDownRelease(); }));

        // Registered here and removed in OnDestroy, so value updates arrive only while this object
        // exists.
        Network.NetworkManager.Instance.AddMessageListener("mission_step_value", ReceiveValue);


        EventTrigger dorpDownTrigger = dropdown.gameObject.AddComponent<EventTrigger>();
        dorpDownTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, delegate { OnDropDownClicked(); }));
        dorpDownTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.Submit, delegate { OnDropDownClicked(); }));
        dropdown.onValueChanged.AddListener(OnDropDownUpdate);
    }

    private void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("mission_step_value", ReceiveValue);
    }
    private void OnUpHold()
    {
        isUpHold = true;
    }
    private void OnUpRelease()
    {
        isUpHold = false;
        // The value goes out once, on release, so peers get the settled number rather than every
        // intermediate step.
        SendValue();
    }
    private void OnDownHold()
    {
        isDownHold = true;
    }
    private void OnDownRelease()
    {
        isDownHold = false;
        SendValue();
    }

    private void ReceiveValue(BaseEvent evt)
    {
        ISFSObject receivedData = (SFSObject)evt.Params["data"];
        stepValue = receivedData.GetInt("val");
        // val2 is optional. When it is missing, the previous stepValue2 is kept.
        if (receivedData.ContainsKey("val2"))
        {
            stepValue2 = receivedData.GetInt("val2");
        }
        // The refresh is chosen by the current step's command, so a value received after the step
        // changes is shown in the new step's format.
        if (stepCommand == "CAMERA_EXPOSURE")
        {
            UpdateCameraExposure();
        }
        else if (stepCommand == "POSITION" || stepCommand == "WAYPOINT")
        {
            UpdateDistance();
        }
        else if (stepCommand == "ROTATE_POINT" || stepCommand == "ROTATE_TO_REF_POINT")
        {
            UpdateRotation();
        }
        else if (stepCommand == "CAMERA_SCAN_DIRECTION")
        {
            UpdateCameraDirection();
        }
        else
        {
            UpdteValue();
        }
    }
    private void SendValue()
    {
        var obj = new SFSObject();
        // Only val is sent; stepValue2 is never broadcast from here.
        obj.PutInt("val", stepValue);
        Network.NetworkManager.Instance.SendPublicMessage("mission_step_value", obj);
    }

    private void UpdteValue()
    {
        valueText.text = stepValue.ToString() + stepValueUnit;
    }

    private void Update()
    {
        if (isEditValue)
        {
            if (isUpHold)
            {
                // While a button is held, the value moves by one every 0.2 s. The first step fires
                // on the first frame if more than 0.2 s has passed since the last change. Holding
                // up for one second from ALT 100 gives about five steps, ending near "105 ft".
                if (Time.time - increamentTimeStamp > 0.2f)
                {
                    stepValue++;
                    UpdteValue();
                    increamentTimeStamp = Time.time;
                }
            }
            if (isDownHold)
            {
                if (Time.time - increamentTimeStamp > 0.2f)
                {
                    stepValue--;
                    UpdteValue();
                    increamentTimeStamp = Time.time;
                }
            }
        }
    }

    public void OnDropDownClicked()
    {
        isDropDownClicked = true;
    }
    public void OnDropDownUpdate(int val)
    {
        if (isDropDownClicked)
        {
            isDropDownClicked = false;
            stepValue = val;
            SendValue();
        }
    }

    private void UpdateDistance()
    {
        valueText.text = "Dist " + stepValue.ToString() + " ft";
    }
    private void UpdateRotation()
    {
        valueText.text = "Angle Change " + stepValue.ToString() + " deg\nTarget Compass " + stepValue2.ToString() + " deg";
    }
    private void UpdateCameraExposure()
    {
        // Only indices below the exposure list's length move the dropdown; anything else leaves
        // the dropdown unchanged.
        if (stepValue < ScanSettings.cameraExposure.Length)
        {
            dropdown.value = stepValue;
        }
    }

    private void UpdateCameraDirection()
    {
        if (stepValue < ScanSettings.cameraDirection.Length)
        {
            valueText.text = ScanSettings.cameraDirection[stepValue];
        }
        else
        {
            valueText.text = "";
        }
    }

    public void OpenScanSteps(int stepId, string groupName, int index, JSONObject steps, Action<int> confirm, Action<int> closed)
    {
        headerText.text = groupName;
        // index is zero-based into steps. Index 2 of a five-step array shows "STEP 3/5".
        scanCountText.text = "STEP " + (index + 1) + "/" + steps.Count;
        stepCommand = steps[index]["sub_key"].str;
        stepNameText.text = stepCommand;
        stepValueUnit = IsIntValueUnit(stepCommand);
        currentStepId = (int)steps[index]["id"].n;
        // Edit mode, the up and down buttons and the dropdown are reset before the branches below,
        // so each step turns on only what it uses.
        valueText.text = "";
        isEditValue = false;
        upButton.SetActive(false);
        downButton.SetActive(false);

        confirmCallback = confirm;
        closeCallback = closed;

        gameObject.SetActive(true);
        dropdown.gameObject.SetActive(false);

        Debug.Log("step key " + stepCommand);
        // A stepId of -1 skips the check. A mismatch shows "InValid" and returns before the
        // description and navigation buttons are updated.
        if (stepId != -1 && currentStepId != stepId)
        {
            stepNameText.text = "InValid";
            return;
        }
        // The order of these branches matters. The rotation and position commands are also in
        // IsDisableValue but are caught first, so that later branch only blanks GROUP_END and
        // SET_REFERENCE_GIMBAL.
        if (stepCommand == "CATEGORY")
        {
            Debug.Log("step Category ");
            if (ExtraSettings.categoryData != null)
            {
                stepValue = (int)steps[index]["sub_value"].n;
                // The numeric sub_value becomes a string so it can be compared with the string ids
                // in categoryData. With no match, or no category data, the value text stays empty.
                var val = stepValue.ToString() ?? "";

                for (int i = 0; i < ExtraSettings.categoryData["info"].Count; i++)
                {
                    if (val == ExtraSettings.categoryData["info"][i]["id"].str)
                    {
                        valueText.text = ExtraSettings.categoryData["info"][i]["catName"].str;
                        break;
                    }
                }
            }
        }
        else if (stepCommand == "CAMERA_EXPOSURE")
        {
            dropdown.gameObject.SetActive(true);
            Debug.Log("step camera ev ");
            stepValue = (int)steps[index]["sub_value"].n;
            UpdateCameraExposure();
        }
        else if (stepCommand == "CAMERA_SCAN_DIRECTION")
        {
            Debug.Log("step camera diretion ");
            stepValue = (int)steps[index]["sub_value"].n;
            UpdateCameraDirection();
        }
        else if (stepCommand == "POSITION" || stepCommand == "WAYPOINT")
        {
            // Distance and rotation steps start at zero and are refreshed only by received values.
            stepValue = 0;
            UpdateDistance();
        }
        else if (stepCommand == "ROTATE_POINT" || stepCommand == "ROTATE_TO_REF_POINT")
        {
            stepValue = 0;
            stepValue2 = 0;
            UpdateRotation();
        }
        else if (stepValueUnit != "")
        {
            stepValue = (int)steps[index]["sub_value"].n;
            UpdteValue();
            isEditValue = true;
            upButton.SetActive(true);
            downButton.SetActive(true);
        }
        else if (IsDisableValue(stepCommand))
        {
            valueText.text = "";
        }
        else
        {
            // Any other command shows its sub_value JSON as text, read-only.
            valueText.text = steps[index]["sub_value"].ToString();
        }

        descriptionText.text = steps[index]["sub_description"].str;

        nextButton.SetActive(false);
        prevButton.SetActive(false);

        // Next is offered only when another step follows, and previous only when index is above
        // zero.
        if (index + 1 < steps.Count)
        {
            nextStepObject.SetActive(true);
            nextStepText.text = steps[index + 1]["sub_key"].str;
            nextButton.SetActive(true);
        }
        else
        {
            nextStepObject.SetActive(false);

        }

        if (index == 0)
        {
            previousStepObject.SetActive(false);
        }
        else
        {
            previousStepObject.SetActive(true);
            previousStepText.text = steps[index - 1]["sub_key"].str;
            prevButton.SetActive(true);
        }
    }
    public void ConfirmClicked()
    {
        gameObject.SetActive(false);
        confirmCallback(currentStepId);
    }
    public void CloseClicked()
    {
        gameObject.SetActive(false);
        closeCallback(currentStepId);
    }

    /// <summary>
    /// The listed commands have no editable value of their own.
    /// </summary>
    public static bool IsDisableValue(string val)
    {
        switch (val)
        {
            case "GROUP_END": return true;
            case "ROTATE_TO_REF_POINT": return true;
            case "ROTATE_POINT": return true;
            case "POSITION": return true;
            case "WAYPOINT": return true;
            case "SET_REFERENCE_GIMBAL": return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the unit suffix, with its leading space, for commands edited as integers, and an
    /// empty string otherwise. A non-empty result is what makes a step editable in OpenScanSteps.
    /// ALT with sub_value 120 shows "120 ft".
    /// </summary>
    public static string IsIntValueUnit(string val)
    {
        switch (val)
        {

            case "VSPEED": return " %";
            case "RSPEED": return " %";
            case "FSPEED": return " %";
            case "SAFE_ALT": return " ft";
            case "MAX_ALT": return " ft";
            case "MIN_ALT": return " ft";
            case "ALT": return " ft";
            case "UP_ALT": return " ft";
            case "DOWN_ALT": return " ft";
            case "TILT": return " deg";
            case "RAD": return " ft";
            case "ROTATE_DEG": return " deg";
            case "ANGULAR_RATE": return " deg";
            case "MAX_SCAN_ROTATION": return " deg";
            case "PHOTO_FREQ_DEG": return " deg";
            case "END_PAN_ANGLE": return " deg";
            case "START_PAN_ANGLE": return " deg";
            case "END_TILT_ANGLE": return " deg";
            case "START_TILT_ANGLE": return " deg";
        }
        return "";
    }

    public void OnNextClick()
    {
        Network.NetworkManager.Instance.SendPublicMessage("mission_next_step");
        // The button is hidden until OpenScanSteps runs again for the next step, so repeated
        // clicks don't send repeated requests.
        nextButton.SetActive(false);
    }
    public void OnPrevClick()
    {
        Network.NetworkManager.Instance.SendPublicMessage("mission_prev_step");
        prevButton.SetActive(false);
    }
}
