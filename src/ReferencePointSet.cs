/*
 * Drives a toggle button on this object that sets or removes the reference point, plus an optional
 * radius readout. Awake builds the ToggleButton, hooks clicks for non-observers and seeds the
 * state from SmartfoxManager.instance.isRefPointSet. It also subscribes to radius,
 * mission-selection and reference-point events, which OnDestroy removes. A click sends the current
 * longitude and latitude, or a removal, and the OnRefPointSeted event then sets the button state.
 */
using DroneVR.Events;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReferencePointSet : MonoBehaviour
{
    ToggleButton referenceButton;
    TMP_Text radiusText;

    private void Awake()
    {
        var obj = gameObject;

        referenceButton = obj.AddComponent<ToggleButton>();
        referenceButton.LoadFromAddresables("reference_set_button.png", "reference_set__done_button.png", "reference_set_button_gp.png", "reference_set__done_button_gp.png");
        if (!DroneSettings.isObserver)
        {
            obj.GetComponent<Button>().onClick.AddListener(OnReferenceSetClicked);
        }
        // Starting from the manager's flag keeps the button in step with a reference point that
        // was set before this object existed.
        referenceButton.isOn = SmartfoxManager.instance.isRefPointSet;
        Debug.Log("basic mode " + DroneSettings.basicMode);

        obj = transform.Find("RadiusfText")?.gameObject;
        if (obj != null)
        {
            radiusText = obj.GetComponent<TMP_Text>();
        }
        SmartfoxPublicMessages.OnRadiusUpdate += UpdateRadius;
        MissionSelection.OnmissionSelect += OnScanModeChange;
        SmartfoxPublicMessages.OnRefPointSeted += SetRefPoint;
    }

    void OnDestroy()
    {
        SmartfoxPublicMessages.OnRadiusUpdate -= UpdateRadius;
        MissionSelection.OnmissionSelect -= OnScanModeChange;
        SmartfoxPublicMessages.OnRefPointSeted -= SetRefPoint;
    }

    public void OnReferenceSetClicked()
    {
        // This public method checks for observers itself, so calls that bypass the click listener
        // are also blocked, and camera observers are blocked too.
        if (DroneSettings.isObserver || DroneSettings.userType == UserType.CAMERA_OBSERVER)
            return;

        Debug.Log("OnReferenceSetClicked");
        referenceButton.isOn = !referenceButton.isOn;
        if (referenceButton.isOn)
        {
            SmartfoxManager.instance.sfsPublicMessages.SendRefPoint(SmartfoxManager.instance.current_longitude, SmartfoxManager.instance.current_latitude);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.SendRefPointRemoved();
        }
        SoundManager.instance.PlayButtonClick();
    }

    public void SetRefPoint(bool isSet, double lon, double lat)
    {
        // In basic mode, incoming reference-point events leave the button as it is.
        if (DroneSettings.basicMode)
            return;
        referenceButton.isOn = isSet;
    }

    public void OnScanModeChange(int scanMode, int missionID)
    {
        if (DroneSettings.basicMode)
            return;

        // Only scan mode 0 shows the reference button; any other mode hides the whole object,
        // radius text included.
        if (scanMode == 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void UpdateRadius(int radius)
    {
        // The radius is shown as received and only the unit suffix changes, so 50 becomes "50m" or
        // "50ft".
        if (DroneSettings.isMetricUnits)
        {
            radiusText.text = radius.ToString() + "m";
        }
        else
        {
            radiusText.text = radius.ToString() + "ft";
        }
    }
}
