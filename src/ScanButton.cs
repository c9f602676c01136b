/*
 * Controls a ToggleButtonColor scan button whose enabled state follows whether a reference point
 * is set. Clicks by non-observers open a confirmation popup, and confirming flips the toggle and
 * sends a start-scan request. Scan, mission-selection, reference-point and scan-button-status
 * events then set the toggle or the enabled state.
 */
using DroneVR.Events;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScanButton : MonoBehaviour
{
    ToggleButtonColor scanButton;

    private void Awake()
    {
        scanButton = gameObject.GetComponent<ToggleButtonColor>();
        scanButton.SetEnable(SmartfoxManager.instance.isRefPointSet);
        if (!DroneSettings.isObserver)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnScanClicked);
        }
        SmartfoxPublicMessages.OnRefPointSeted += SetRefPoint;
        SmartfoxPublicMessages.OnScan += OnScan;
        MissionSelection.OnmissionSelect += OnScanModeChange;
        SmartfoxPublicMessages.OnScanButtonStatus += SetScanButtonActive;
    }
    void OnDestroy()
    {
        SmartfoxPublicMessages.OnRefPointSeted -= SetRefPoint;
        SmartfoxPublicMessages.OnScan -= OnScan;
        MissionSelection.OnmissionSelect -= OnScanModeChange;
        SmartfoxPublicMessages.OnScanButtonStatus -= SetScanButtonActive;
    }

    public void OnScanClicked()
    {
        if (DroneSettings.isObserver || DroneSettings.userType == UserType.CAMERA_OBSERVER)
            return;

        Debug.Log("OnScanClicked");
        // The question depends on the toggle: when it is on the popup asks to stop, otherwise to
        // start. Either way, confirming runs StartScan and cancelling does nothing.
        PopupWindowManager.Instance.CreateWindow(scanButton.isOn?"Stop Scan ?":"Start Scan ?", this.StartScan, this.CancelScan);
        SoundManager.instance.PlayButtonClick();
    }

    void StartScan()
    {
        // The same SendStartScan request is sent whether the confirmed action was starting or
        // stopping; only the local toggle differs.
        scanButton.isOn = !scanButton.isOn;
        SmartfoxManager.instance.sfsPublicMessages.SendStartScan();
    }

    void CancelScan()
    {
    }

    void OnScan(bool enable)
    {
        scanButton.isOn = enable;
        // DroneSettings.DisableVideoCheck is set while a scan runs and cleared when it stops.
        DroneSettings.DisableVideoCheck = enable;
    }

    public void OnScanModeChange(int scanMode, int missionID)
    {
        if (DroneSettings.basicMode)
            return;

        // In scan mode 0 the button is enabled only when a reference point is set; in every other
        // mode it is enabled.
        if ( scanMode == 0)
        {
            scanButton.SetEnable(SmartfoxManager.instance.isRefPointSet);
        }
        else
        {
            scanButton.SetEnable(true);
        }
    }

    void SetScanButtonActive(bool active)
    {
        scanButton.SetEnable(active);
    }

    public void SetRefPoint(bool isSet, double lon, double lat)
    {
        scanButton.SetEnable(isSet);
    }
}
