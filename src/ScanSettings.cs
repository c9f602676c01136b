/*
 * Edits scan capture settings: capture frequency, angular rate, speed, waypoint photo distance,
 * auto image start, panorama mode, exposure and camera heading. Each local edit enables Save and
 * broadcasts a sync message, Save sends the final settings, and incoming syncs update the UI.
 * Speed and distance travel in feet, so in metric mode they are multiplied by 3.28084 on send and
 * by 0.3048 on receive. The dropdown handlers broadcast only after a matching *Clicked call, which
 * keeps values set from code or received from others from being echoed back.
 */
using UnityEngine;
using Sfs2X.Util;
using System;
using UnityEngine.UI;
using TMPro;

public class ScanSettings : MonoBehaviour
{
    /// <summary>
    /// The string that is sent for panorama mode; panoModes is listed in the pano dropdown's index
    /// order.
    /// </summary>
    public string panoramaMode = "180";
    public string[] panoModes = new string[] { "180", "SPHERE", "1X3", "3X1", "3X3", "SR"};

    /// <summary>
    /// The static fields are read by ScanSettingsUpdated; scansettings_speed and scansettings_wpd
    /// are in feet and converted for metric display.
    /// </summary>
    public static int photofreqval = 2;
    public TabControl settingTabControl;
    public GameObject popUpObject;
    public GameObject closeWarningPopup;
    public ValueChange imageCapturefrequency;
    public static int photoformatindex = 0;
    public ValueChange angularRate;
    public static int angularspeedval = 0;
    public ValueChange speed;
    public static int scansettings_speed;
    public ValueChange waypointPhotoDistance;
    public static int scansettings_wpd;
    public static int autoImageStart = 0;
    public Text autoImageStartText;

    public static string scansettings_pmode = "";

    /// <summary>
    /// An index into cameraExposure; 2 is the "0" entry.
    /// </summary>
    public static int setting_ev = 2;
    public static string[] cameraExposure = new string[] { "-2", "-1", "0", "+1", "+2", "+3", "+4", "+5" };
    public static string[] cameraDirection = new string[] { "TOWARDS POINT", "AWAY" };
    public static int setting_cameraHeading = 0;

    public Dropdown panoDropdown;
    /// <summary>
    /// The last applied pano index, used to skip repeated changes. The flag is set by a click and
    /// cleared when it is used.
    /// </summary>
    public int prevPanoValue;
    public bool panoValueClicked = false;

    public int ev;
    public bool evValueClicked = false;

    public int cameraHeading = 0;
    public bool cameraHeadingClicked = false;
    public Dropdown cameraHeadingDropdown;
    public Dropdown evDropdown;

    public Button saveButton;

    /// <summary>
    /// Set in Awake; if more than one instance exists, the last one to wake wins.
    /// </summary>
    public static ScanSettings instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (DroneSettings.isMetricUnits)
        {
            speed.suffix = " m/s";
        } else
        {
            speed.suffix = " ft/s";
        }

        if (DroneSettings.isMetricUnits)
        {
            waypointPhotoDistance.suffix = " m";
        }
        else
        {
            waypointPhotoDistance.suffix = " ft";
        }

        imageCapturefrequency.suffix = " s";
        // The UI is filled from the static values before any change handler is subscribed, so this
        // first fill does not broadcast.
        ScanSettingsUpdated();
        SmartfoxManager.scanSettingsUpdate += ScanSettingsUpdated;
        imageCapturefrequency.ValueUpdated += ValueChanged;
        angularRate.ValueUpdated += ValueChanged;
        speed.ValueUpdated += ValueChanged;
        waypointPhotoDistance.ValueUpdated += ValueChanged;
        saveButton.interactable = false;

        SmartfoxPublicMessages.ScanSettingSync += ScanValueChanged;

        settingTabControl.OnTabSelect += OnTabSelect;
        SmartfoxPublicMessages.OnSettingSubTabSync += OnSubTabSync;
    }

    void OnEnable()
    {
        ScanSettingsUpdated();
    }

    void OnDestroy()
    {
        SmartfoxManager.scanSettingsUpdate -= ScanSettingsUpdated;
        imageCapturefrequency.ValueUpdated -= ValueChanged;
        angularRate.ValueUpdated -= ValueChanged;
        speed.ValueUpdated -= ValueChanged;
        waypointPhotoDistance.ValueUpdated -= ValueChanged;
        SmartfoxPublicMessages.ScanSettingSync -= ScanValueChanged;
        settingTabControl.OnTabSelect -= OnTabSelect;
        SmartfoxPublicMessages.OnSettingSubTabSync -= OnSubTabSync;
    }

    void OnTabSelect(int id)
    {
        if (DroneSettings.isObserver)
            return;

        SmartfoxManager.instance.sfsPublicMessages.SendSettingSubTabSync(id);
    }

    private void OnSubTabSync(int id)
    {
        settingTabControl.OnTabSelected(id);
    }

    public void OnAutoImageStart()
    {
        autoImageStart = autoImageStart == 1 ? 0 : 1;
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";

        ValueChanged();

    }

    /// <summary>
    /// Marks the settings unsaved and broadcasts the current values, converted to feet. For
    /// example, 5 m/s is sent as (int)16.4, which is 16.
    /// </summary>
    private void ValueChanged()
    {
        saveButton.interactable = true;

        int tempSpeed = DroneSettings.isMetricUnits ? (int)(speed.value * 3.28084f) : speed.value;
        int tempWaypointPhotoDistance = DroneSettings.isMetricUnits ? (int)(waypointPhotoDistance.value * 3.28084f) : waypointPhotoDistance.value;

        SmartfoxManager.instance.sfsPublicMessages.SendScanSettingsSync(imageCapturefrequency.value, angularRate.value, 
            tempSpeed, autoImageStart, tempWaypointPhotoDistance, panoramaMode, ev, cameraHeading);
    }

    public void OnPanoramaValueClicked()
    {
        panoValueClicked = true;
    }

    /// <summary>
    /// A repeated value or an index outside panoModes is ignored. The change is broadcast only if a
    /// click flag is pending, and that flag is then cleared.
    /// </summary>
    public void OnPanoramaValueChanged(int value)
    {
        if (prevPanoValue == value)
        {
            return;
        }

        if (value < panoModes.Length)
        {
            panoramaMode = panoModes[value];
            prevPanoValue = value;

            if (panoValueClicked)
            {
                panoValueClicked = false;

                ValueChanged();
            }
        }
    }

    public void OnEVValueClicked()
    {
        evValueClicked = true;
    }

    /// <summary>
    /// ev stores the dropdown index, not the exposure label.
    /// </summary>
    public void OnEVValueChanged(int value)
    {
        if (ev == value)
        {
            return;
        }

        if (value < cameraExposure.Length)
        {
            ev = value;

            if (evValueClicked)
            {
                evValueClicked = false;

                ValueChanged();
            }
        }
    }

    public void OnCameraHeadingClicked()
    {
        cameraHeadingClicked = true;
    }

    /// <summary>
    /// Unlike the other two handlers, this one has no range check; it stores any new index.
    /// </summary>
    public void OnCameraHeadingChanged(int value)
    {
        if (cameraHeading == value)
        {
            return;
        }

        cameraHeading = value;

        if (cameraHeadingClicked)
        {
            cameraHeadingClicked = false;

            ValueChanged();
        }
    }

    /// <summary>
    /// Applies settings received from another client and converts feet back to metres in metric
    /// mode, so 16 ft becomes (int)4.88, which is 4. ev and cameraHeading are assigned before their
    /// dropdowns, so a change handler that compares against them finds nothing new and returns.
    /// </summary>
    public void ScanValueChanged(int cf, int av, int speedValue, int autoimageValue, int waypointValue, string pMode, int ev, int csd)
    {
        angularRate.SetValue(av);
        imageCapturefrequency.SetValue(cf);
        speed.SetValue(DroneSettings.isMetricUnits ? (int)(speedValue * 0.3048f) : speedValue);
        autoImageStart = autoimageValue;
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";
        waypointPhotoDistance.SetValue(DroneSettings.isMetricUnits ? (int)(waypointValue * 0.3048f) : waypointValue);
        panoramaMode = pMode;

        int index = 0;
        for (; index < panoModes.Length; index++)
        {
            if (pMode.Equals(panoModes[index]))
            {
                break;
            }
        }
        // A mode that is not in panoModes leaves the loop at Length, so the dropdown stays as it
        // was even though panoramaMode has already taken the new string.
        if (index < panoModes.Length && prevPanoValue != index)
        {
            panoDropdown.value = index;
            prevPanoValue = index;
        }

        this.ev = ev;
        evDropdown.value = ev;

        cameraHeading = csd;
        cameraHeadingDropdown.value = csd;
    }

    void ScanSettingsUpdated()
    {
        angularRate.SetValue(angularspeedval, 1, 25, 2);
        // The capture frequency uses one of two CockpitSettingConfig values, chosen by
        // photoformatindex.
        if(photoformatindex == 0)
        {
            imageCapturefrequency.SetValue(photofreqval, CockpitSettingConfig.photofreqformat0min, 25, CockpitSettingConfig.photofreqformat0min);
        } else
        {
            imageCapturefrequency.SetValue(photofreqval, CockpitSettingConfig.photofreqformat1min, 25, CockpitSettingConfig.photofreqformat1min);
        }

        if(DroneSettings.isMetricUnits)
        {
            speed.SetValue((int)(scansettings_speed * 0.3048f));
            waypointPhotoDistance.SetValue((int)(scansettings_wpd * 0.3048f));
        } else
        {
            speed.SetValue(scansettings_speed);
            waypointPhotoDistance.SetValue(scansettings_wpd);
        }
        
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";

        // If scansettings_pmode matches no entry, the pano dropdown and prevPanoValue are left
        // unchanged.
        for (int i = 0; i < panoModes.Length; i++)
        {
            if (panoModes[i].Equals(scansettings_pmode))
            {
                prevPanoValue = i;
                panoDropdown.value = i;
            }
        }

        ev = setting_ev;
        evDropdown.value = setting_ev;
        
        cameraHeading = setting_cameraHeading;
        cameraHeadingDropdown.value = cameraHeading;
    }

    /// <summary>
    /// Sends the committed settings, converted to feet, and turns the unsaved flag off.
    /// </summary>
    public void SaveClicked()
    {
        int tempSpeed = DroneSettings.isMetricUnits ? (int)(speed.value * 3.28084f) : speed.value;
        int tempWaypointPhotoDistance = DroneSettings.isMetricUnits ? (int)(waypointPhotoDistance.value * 3.28084f) : waypointPhotoDistance.value;

        SmartfoxManager.instance.sfsPublicMessages.SendScanSettings(imageCapturefrequency.value, angularRate.value,
            tempSpeed, autoImageStart, tempWaypointPhotoDistance, panoramaMode, ev, cameraHeading);

        saveButton.interactable = false;
    }

    /// <summary>
    /// A main pilot with unsaved edits sees the warning and the popup stays open. Otherwise the
    /// popup closes and the PresetSettings on the same GameObject, which must be there, broadcasts
    /// its state.
    /// </summary>
    public void CloseClicked()
    {
        if (DroneSettings.isMainPilot)
        {
            if (saveButton.interactable)
            {
                closeWarningPopup.SetActive(true);
            }
            else
            {
                popUpObject.SetActive(false);
                GetComponent<PresetSettings>().SendState(); 
            }
        } else
        {
            popUpObject.SetActive(false);
            GetComponent<PresetSettings>().SendState();
        }
    }

    public void ClosePopupCancel()
    {
        closeWarningPopup.SetActive(false);
    }

    /// <summary>
    /// Closes without reverting anything. Save stays enabled, so the unsaved flag is kept.
    /// </summary>
    public void ClosePopupCloseAnyWay()
    {
        closeWarningPopup.SetActive(false);
        popUpObject.SetActive(false);
        GetComponent<PresetSettings>().SendState();
    }
}
