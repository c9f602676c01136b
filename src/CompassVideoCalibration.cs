/*
 * Drives a settings panel that edits shared DroneSettings values: video lag, AR altitude, unit
 * system, location sharing and push-to-talk. The plus and minus buttons work in two ways. A single
 * tap applies one step at once. Press-and-hold stores a step and a flag in the Pressed handler,
 * Update reapplies that step every 0.2 seconds, and the matching Release clears both. Each lag,
 * altitude or units change sends declination, lag and altitude together through SendSetting. The
 * SmartfoxManager OnCompassLag event redraws the labels from DroneSettings, so values changed
 * elsewhere show up here.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompassVideoCalibration : MonoBehaviour
{
    [SerializeField] private Text compassCorrectionText;
    [SerializeField] private Text videoLagText;
    [SerializeField] private Text altitudeText;
    [SerializeField] private Text shareLocationText;
    [SerializeField] private GameObject shareLocationObject;
    [SerializeField] private Text pushToTalkText;
    [SerializeField] private GameObject pushToTalkObject;
    [SerializeField] private Text unitsText;
    bool sendSave;
    private int CompassIncrese = 0;
    /// <summary>
    /// Signed lag step read by VideoLagUpdate: +0.1 or -0.1 while a button is held or during a
    /// single tap, otherwise 0.
    /// </summary>
    private float videoLagIncrease = 0;
    /// <summary>
    /// Signed altitude step read by AltitudeUpdate: +1, -1 or 0.
    /// </summary>
    int altitudeIncrese = 0;
    private bool isAltitudeChange;
    private bool isCompassChange;
    private bool isVideoLagChange;
    /// <summary>
    /// Time.time of the last applied step for each setting; Update measures against these to pace
    /// repeats.
    /// </summary>
    private float altitudeTimeStamp;
    private float compassTimeStamp;
    private float videoLagTimeStamp;

    void Start()
    {
        // Labels are filled from current DroneSettings before subscribing, so the panel is correct
        // even if no event ever arrives.
        OnCompassLag();
        SmartfoxManager.OnCompassLag += OnCompassLag;
        if (shareLocationObject != null)
        {
            shareLocationObject.SetActive(false);
        }

        if (pushToTalkText != null)
        {
            pushToTalkObject.SetActive(false);
            pushToTalkText.text = DroneSettings.isPushToTalk ? "ON" : "OFF";
            Debug.Log("push to talk " + DroneSettings.isPushToTalk);
        }
    }

    void OnDestroy()
    {
        // Removes the static event subscription made in Start, which would otherwise keep calling
        // into this destroyed component.
        SmartfoxManager.OnCompassLag -= OnCompassLag;
    }

    public void OnShareLocation()
    {
        // Flips the flag and stores it under the PlayerPrefs key "location" as 1 or 0; Save writes
        // it to disk straight away.
        DroneSettings.isShareLocation = !DroneSettings.isShareLocation;
        shareLocationText.text = DroneSettings.isShareLocation ? "ON" : "OFF";
        PlayerPrefs.SetInt("location", DroneSettings.isShareLocation ? 1 : 0);
        PlayerPrefs.Save();
    }
    void UpdateUnitsText()
    {
        if (DroneSettings.isMetricUnits)
        {
            unitsText.text = "metric";
        }
        else
        {
            unitsText.text = "english";
        }
    }
    public void OnUnitsChange()
    {
        // Observers cannot switch units.
        if (DroneSettings.isObserver)
            return;
        DroneSettings.isMetricUnits = !DroneSettings.isMetricUnits;
        SmartfoxManager.UnitsChanged();
        UpdateUnitsText();
        SmartfoxManager.instance.SendSetting(DroneSettings.magnetic_declination, DroneSettings.videoLag, DroneSettings.arAltitude);

        if (altitudeText != null)
        {
            // arAltitude is held in feet and only converted for display: 100 shows as "30.48m" in
            // metric and "100 ft" otherwise.
            altitudeText.text = DroneSettings.isMetricUnits ? (DroneSettings.arAltitude * 0.3048f).ToString() + "m" : DroneSettings.arAltitude.ToString() + " ft";
        }
    }
    public void OnPushToTalk()
    {
        DroneSettings.isPushToTalk = !DroneSettings.isPushToTalk;
        pushToTalkText.text = DroneSettings.isPushToTalk ? "ON" : "OFF";
        // Stored under "pushtotalk" as 1 or 0, in the same way as the location flag.
        PlayerPrefs.SetInt("pushtotalk", DroneSettings.isPushToTalk ? 1 : 0);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Refreshes the lag, altitude and units labels from DroneSettings; the altitude and units
    /// labels are optional and skipped when unassigned.
    /// </summary>
    public void OnCompassLag()
    {
        videoLagText.text = DroneSettings.videoLag.ToString() ?? "";
        if (altitudeText != null)
        {
            altitudeText.text = DroneSettings.isMetricUnits ? (DroneSettings.arAltitude * 0.3048f).ToString() + "m" : DroneSettings.arAltitude.ToString() + " ft"; ;
        }
        if (unitsText != null)
        {
            UpdateUnitsText();
        }
    }

    public void AltitudeIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;
        // Only arms the repeat. Update applies the first step once more than 0.2 seconds have
        // passed since the previous altitude step, which on a fresh press is usually the next
        // frame.
        isAltitudeChange = true;
        altitudeIncrese = 1;
    }
    public void AltitudeIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;
        isAltitudeChange = false;
        altitudeIncrese = 0;
    }
    public void AltitudeDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;
        isAltitudeChange = true;
        altitudeIncrese = -1;
    }
    public void AltitudeDecreaseRelease()
    {
        if (DroneSettings.isObserver)
            return;
        isAltitudeChange = false;
        altitudeIncrese = 0;
    }




    /// <summary>
    /// Single-tap version: applies exactly one +1 step, then resets the step to 0 so Update cannot
    /// keep moving the value.
    /// </summary>
    public void AltitudeIncrease()
    {
        if (DroneSettings.isObserver)
            return;
        altitudeIncrese = 1;
        AltitudeUpdate();
        altitudeIncrese = 0;
    }

    public void AltitudeDecrease()
    {
        if (DroneSettings.isObserver)
            return;
        altitudeIncrese = -1;
        AltitudeUpdate();
        altitudeIncrese = 0;
    }

    private void AltitudeUpdate()
    {
        // Stamping the time first makes Update wait another 0.2 seconds before the next repeat. No
        // lower or upper bound is applied to altitude.
        altitudeTimeStamp = Time.time;
        DroneSettings.arAltitude += altitudeIncrese;
        altitudeText.text = DroneSettings.isMetricUnits ? (DroneSettings.arAltitude * 0.3048f).ToString() + "m" : DroneSettings.arAltitude.ToString() + " ft";
        sendSave = true;
        SmartfoxManager.instance.SendSetting(DroneSettings.magnetic_declination, DroneSettings.videoLag, DroneSettings.arAltitude);
    }


    public void VideoLagIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;
        isVideoLagChange = true;
        videoLagIncrease = 0.1f;
    }
    public void VideoLagIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;
        isVideoLagChange = false;
        videoLagIncrease = 0;
    }
    public void VideoLagnDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;
        isVideoLagChange = true;
        videoLagIncrease = -0.1f;
    }
    public void VideoLagnDecreaseRelease()
    {
        if (DroneSettings.isObserver)
            return;
        isVideoLagChange = false;
        videoLagIncrease = 0;
    }












    /// <summary>
    /// Single-tap lag step of +0.1, reset to 0 afterward so no repeat follows.
    /// </summary>
    public void VideoLagIncrease()
    {
        videoLagIncrease = 0.1f;
        VideoLagUpdate();
        videoLagIncrease = 0f;
    }


    public void VideoLagDecrease()
    {
        videoLagIncrease = -0.1f;
        VideoLagUpdate();
        videoLagIncrease = 0f;
    }


    private void VideoLagUpdate()
    {
        sendSave = true;
        videoLagTimeStamp = Time.time;
        // Lag has a floor of 0.2: from 0.25, a -0.1 step gives 0.15, which is raised back to 0.2.
        // No upper bound is applied.
        DroneSettings.videoLag += videoLagIncrease;
        if (DroneSettings.videoLag < 0.2f)
            DroneSettings.videoLag = 0.2f;

        videoLagText.text = DroneSettings.videoLag.ToString() ?? "";
        SmartfoxManager.instance.SendSetting(DroneSettings.magnetic_declination, DroneSettings.videoLag, DroneSettings.arAltitude);
    }

    void Update()
    {
        // Hold-to-repeat loop: while a flag is set, one step is applied whenever more than 0.2
        // seconds have passed since the last, about five steps per second. Lag and altitude are
        // paced independently, so both can repeat at once.
        if (isVideoLagChange)
        {
            if (Time.time - videoLagTimeStamp > 0.2f)
            {
                VideoLagUpdate();
            }
        }
        if (isAltitudeChange)
        {
            if (Time.time - altitudeTimeStamp > 0.2f)
            {
                AltitudeUpdate();
            }
        }
    }
}
