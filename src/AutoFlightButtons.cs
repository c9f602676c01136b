/*
 * Drives the auto-flight start and list buttons and a three-line step readout. Awake wires click
 * handlers only for users who are neither observers nor CAMERA_OBSERVER. It always prepares the
 * shared start toggle, because AutoFlight sets the toggle's state from room updates. Clicks become
 * the static OnStartClicked and OnListClicked events, and StepUpdate from AutoFlight refreshes the
 * current step and the two after it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AutoFlightButtons : MonoBehaviour
{
    public static event Action OnStartClicked = () => { };
    public static event Action OnListClicked = () => { };

    [SerializeField] GameObject startButtonObject;
    [SerializeField] GameObject listButtonObject;
    [SerializeField] TMP_Text currentStepText;
    [SerializeField] TMP_Text nextStepText;
    [SerializeField] GameObject nextStepArrow;
    [SerializeField] TMP_Text nextStepText2;
    [SerializeField] GameObject nextStepArrow2;
    /// <summary>
    /// Static so AutoFlight can set isOn without holding a reference. It holds the toggle from the
    /// most recent Awake.
    /// </summary>
    public static ToggleButton flyButtonToggle;


    private void Awake()
    {
        if (!DroneSettings.isObserver && DroneSettings.userType != UserType.CAMERA_OBSERVER)
        {
            startButtonObject.GetComponent<Button>().onClick.AddListener(FlyStart);
        }
        flyButtonToggle = startButtonObject.GetComponent<ToggleButton>();
        // Adds a ToggleButton when the object lacks one, so flyButtonToggle is set after Awake.
        if (flyButtonToggle == null)
        {
            flyButtonToggle = startButtonObject.AddComponent<ToggleButton>();
        }

        flyButtonToggle.LoadFromAddresables("autofly_start_button", "autofly_stop_button", "autofly_start_gp", "autofly_stop_gp");
        flyButtonToggle.LoadDisableSprite("autofly_start_disabled.png", true);

        if (!DroneSettings.isObserver && DroneSettings.userType != UserType.CAMERA_OBSERVER)
        {
            listButtonObject.GetComponent<Button>().onClick.AddListener(ListButtonClicked);
        }
        AutoFlight.StepUpdate += UpdateStep;
    }

    private void OnDestroy()
    {
        AutoFlight.StepUpdate -= UpdateStep;
    }

    public void FlyStart()
    {
        OnStartClicked();
        SoundManager.instance.PlayButtonClick();
    }

    public void ListButtonClicked()
    {
        OnListClicked();
        SoundManager.instance.PlayButtonClick();
    }

    /// <summary>
    /// Shows step stepId and the two after it, clearing any line past the end of the array. Each
    /// arrow shows when that upcoming step has sub_isauto 1. Example: with five steps and stepId 3,
    /// the current line and first next line are filled, and the second is cleared because index 5
    /// is out of range.
    /// </summary>
    public void UpdateStep(JSONObject steps, int stepId)
    {
        Debug.Log("UpdateStep" + stepId);
        if (stepId == -1)
        {
            currentStepText.text = "";
            nextStepText.text = "";
            nextStepArrow.SetActive(false);
            nextStepText2.text = "";
            nextStepArrow2.SetActive(false);
            return;
        }

        currentStepText.text = GetStepValueStr(steps, stepId);
        int nextStepId = stepId + 1;
        if (nextStepId < steps.Count)
        {
            int isauto = (int)steps[nextStepId]["sub_isauto"].n;
            nextStepText.text = GetStepValueStr(steps, nextStepId);
            nextStepArrow.SetActive(isauto == 1);
        }
        else
        {
            nextStepText.text = "";
            nextStepArrow.SetActive(false);
        }
        int nextStepId2 = stepId + 2;
        if (nextStepId2 < steps.Count)
        {
            int isauto = (int)steps[nextStepId2]["sub_isauto"].n;
            nextStepText2.text = GetStepValueStr(steps, nextStepId2);
            nextStepArrow2.SetActive(isauto == 1);
        }
        else
        {
            nextStepText2.text = "";
            nextStepArrow2.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the key followed directly by a formatted value, with no separator. Keys are tested
    /// in this order: category name lookup, exposure or direction label, empty for position-type
    /// keys, integer plus unit, empty for disabled keys, and otherwise the raw JSON value.
    /// </summary>
    public string GetStepValueStr(JSONObject steps, int index)
    {
        int value;
        string valueStr = "";
        string key = steps[index]["sub_key"].str;
        string unit = ScanSteps.IsIntValueUnit(key);
        if (key == "CATEGORY")
        {
            Debug.Log("step Category ");
            if (ExtraSettings.categoryData != null)
            {
                value = (int)steps[index]["sub_value"].n;
                string st = "" + value;
                // The integer value is turned into a string and matched against each category id.
                // With no match, or no category data, the value part stays empty.
                for (int i = 0; i < ExtraSettings.categoryData["info"].Count; i++)
                {
                    if (st == ExtraSettings.categoryData["info"][i]["id"].str)
                    {
                        valueStr = ExtraSettings.categoryData["info"][i]["catName"].str;
                        break;
                    }
                }
            }
        }
        else if (key == "CAMERA_EXPOSURE")
        {
            value = (int)steps[index]["sub_value"].n;
            // A value at or past the end of the label array leaves the value part empty.
            if (value < ScanSettings.cameraExposure.Length)
            {
                valueStr = ScanSettings.cameraExposure[value];
            }
        }
        else if (key == "CAMERA_SCAN_DIRECTION")
        {
            Debug.Log("step camera diretion ");
            value = (int)steps[index]["sub_value"].n;
            if (value < ScanSettings.cameraDirection.Length)
            {
                valueStr = ScanSettings.cameraDirection[value];
            }
        }
        else if (key == "POSITION" ||
            key == "WAYPOINT" ||
            key == "ROTATE_POINT" ||
            key == "ROTATE_TO_REF_POINT")
        {
            valueStr = "";
        }
        else if (unit != "")
        {
            // Example: sub_value 30 with unit u yields key + "30" + u.
            value = (int)steps[index]["sub_value"].n;
            valueStr = value + unit;
        }
        else if (ScanSteps.IsDisableValue(key))
        {
            valueStr = "";
        }
        else
        {
            valueStr = steps[index]["sub_value"].ToString();
        }

        return key + valueStr;
    }
}
