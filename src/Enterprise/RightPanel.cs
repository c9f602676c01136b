/*
 * Drives the right-hand control panel. Load attaches ToggleButton visuals and click handlers to
 * child objects, then subscribes to static SmartfoxPublicMessages and MissionSelection events.
 * Click handlers flip a button locally, play a click sound and send a request through
 * SmartfoxManager; the event handlers later set button states from incoming messages. Observers
 * get the visuals and incoming updates but no click listeners, and basic mode hides the reference,
 * scan and multi-capture controls. The subscriptions are static, so OnDestroy removes each one to
 * stop events reaching a destroyed panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Enterprise
{
    public class RightPanel : MonoBehaviour
    {
        /// <summary>
        /// Each button field stays null when Load finds no child of the matching name; of the
        /// handlers, only OnCaptureMulti and UpdateMediaCount check for that.
        /// </summary>
        ToggleButton referenceButton;
        /// <summary>
        /// Unlike the others, this one is fetched rather than added, so the Scan child must already
        /// carry a ToggleButtonColor.
        /// </summary>
        ToggleButtonColor scanButton;
        ToggleButton recordVideoButton;
        ToggleButton panoramaButton;

        ToggleButton captureImageButton;
        ToggleButton captureImageMultiButton;


        /// <summary>
        /// Found under the ReferenceSet child, so it is hidden along with that button in basic
        /// mode.
        /// </summary>
        TMP_Text radiusText;
        TMP_Text mediaCountText;

        void Start()
        {
            // Load runs once from Start. A second call would add another set of ToggleButton
            // components and repeat every subscription, so each event would reach the panel twice.
            Load();
        }

        public void Load()
        {
            GameObject obj = transform.Find("ReferenceSet")?.gameObject;
            if (obj != null)
            {
                referenceButton = obj.AddComponent<ToggleButton>();
                referenceButton.LoadFromAddresables("reference_set_button.png", "reference_set__done_button.png", "reference_set_button_gp.png", "reference_set__done_button_gp.png");
                // Observers skip the listener, so the button only mirrors state set by incoming
                // events.
                if (!DroneSettings.isObserver)
                {
                    obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnReferenceSetClicked);
                }
                // Starts from SmartfoxManager's cached flag, so a panel created after the point
                // was set still shows it as set.
                referenceButton.isOn = SmartfoxManager.instance.isRefPointSet;
                Debug.Log("basic mode " + DroneSettings.basicMode);
                if (DroneSettings.basicMode)
                {
                    // Deactivated after setup; SetRefPoint and OnScanModeChange return early in
                    // basic mode so they never re-show it.
                    obj.SetActive(false);
                }
            }

            obj = transform.Find("Scan").gameObject;
            if (obj != null)
            {
                scanButton = obj.GetComponent<ToggleButtonColor>();
                // Scan starts enabled only if a reference point exists; SetRefPoint,
                // OnScanModeChange and SetScanButtonActive change this later.
                scanButton.SetEnable(SmartfoxManager.instance.isRefPointSet);
                if (!DroneSettings.isObserver)
                {
                    obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnScanClicked);
                }
                if (DroneSettings.basicMode)
                {
                    obj.SetActive(false);
                }
            }

            obj = transform.Find("photo/TakePhoto")?.gameObject;
            if (obj != null)
            {
                captureImageButton = obj.AddComponent<ToggleButton>();
                captureImageButton.LoadFromAddresables("take_picture_button.png", "taking_picture_button.png", "take_picture_button_gp.png", "taking_picture_button_gp.png");
                if (!DroneSettings.isObserver)
                {
                    obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnTakePhoto);
                }
            }

            obj = transform.Find("photo/TakePhotoMulti")?.gameObject;
            if (obj != null)
            {
                captureImageMultiButton = obj.AddComponent<ToggleButton>();
                captureImageMultiButton.LoadFromAddresables("take_single_picture_multi_button.png", "take_single_picture_multi_active_button.png", "take_picture_multi_button_gp.png", "take_single_picture_multi_button.png");
                if (!DroneSettings.isObserver)
                {
                    obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnCaptureMultiClicked);
                }
                if (DroneSettings.basicMode)
                {
                    obj.SetActive(false);
                }
            }


            obj = transform.Find("RecordVideo")?.gameObject;
            if (obj != null)
            {
                recordVideoButton = obj.AddComponent<ToggleButton>();
                recordVideoButton.LoadFromAddresables("start_recording_button.png", "stop_recording_button.png", "start_recording_button_gp.png", "stop_recording_button_gp.png");
                if (!DroneSettings.isObserver)
                {
                    obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnRecordVideoClicked);
                }
            }

            obj = transform.Find("Panorama")?.gameObject;
            if (obj != null)
            {
                panoramaButton = obj.AddComponent<ToggleButton>();
                panoramaButton.LoadFromAddresables("panorama_button.png", "panorama_button_stop.png", "panorama_button_gp.png", "panorama_button_gp_stop.png");
                // Panorama additionally loads a disabled-state sprite.
                panoramaButton.LoadDisableSprite("panorama_button_disabled.png", false);
            }

            obj = transform.Find("ReferenceSet/RadiusfText")?.gameObject;
            if (obj != null)
            {
                radiusText = obj.GetComponent<TMP_Text>();
            }

            obj = transform.Find("photo/MediaCountText")?.gameObject;
            if (obj != null)
            {
                mediaCountText = obj.GetComponent<TMP_Text>();
                // Seeded from the static capture count so the counter is right before the first
                // OnCaptureCountUpdate event arrives.
                mediaCountText.text = SmartfoxPublicMessages.caputureCount.ToString() ?? "";
            }

            // Subscribing after every lookup means handlers run with their fields already
            // assigned.
            SmartfoxPublicMessages.OnScan += OnScan;
            SmartfoxPublicMessages.OnRecordingVideo += OnRecordVideo;
            SmartfoxPublicMessages.OnRefPointSeted += SetRefPoint;
            SmartfoxPublicMessages.OnRadiusUpdate += UpdateRadius;
            SmartfoxPublicMessages.OnCaptureMulti += OnCaptureMulti;
            SmartfoxPublicMessages.OnCaptureCountUpdate += UpdateMediaCount;
            MissionSelection.OnmissionSelect += OnScanModeChange;
            SmartfoxPublicMessages.OnScanButtonStatus += SetScanButtonActive;
        }

        /// <summary>
        /// Re-reads the static count rather than taking a parameter; the null check covers panels
        /// without a MediaCountText child.
        /// </summary>
        void UpdateMediaCount()
        {
            if (mediaCountText != null)
            {
                mediaCountText.text = SmartfoxPublicMessages.caputureCount.ToString() ?? "";
            }
        }

        /// <summary>
        /// The number is shown as received and only the suffix follows the unit setting, e.g. 50
        /// becomes "50m" with metric units or "50ft" otherwise, with no conversion.
        /// </summary>
        public void UpdateRadius(int radius)
        {
            if (DroneSettings.isMetricUnits)
            {
                radiusText.text = radius.ToString() + "m";
            }
            else
            {
                radiusText.text = radius.ToString() + "ft";
            }
        }

        void OnDestroy()
        {
            SmartfoxPublicMessages.OnScan -= OnScan;
            SmartfoxPublicMessages.OnRecordingVideo -= OnRecordVideo;
            SmartfoxPublicMessages.OnRefPointSeted -= SetRefPoint;
            SmartfoxPublicMessages.OnRadiusUpdate -= UpdateRadius;
            SmartfoxPublicMessages.OnCaptureMulti -= OnCaptureMulti;
            SmartfoxPublicMessages.OnCaptureCountUpdate -= UpdateMediaCount;
            MissionSelection.OnmissionSelect -= OnScanModeChange;
            SmartfoxPublicMessages.OnScanButtonStatus -= SetScanButtonActive;
        }

        /// <summary>
        /// scanMode 0 needs a reference point: the reference button is shown and scan follows
        /// isRefPointSet. Any other mode, e.g. 1, hides the reference button and enables scan
        /// unconditionally. missionID is not used, and basic mode returns first so hidden controls
        /// stay hidden.
        /// </summary>
        public void OnScanModeChange(int scanMode, int missionID)
        {
            if (DroneSettings.basicMode) return;
            if (scanMode == 0)
            {
                referenceButton.gameObject.SetActive(true);
                scanButton.SetEnable(SmartfoxManager.instance.isRefPointSet);
            }
            else
            {
                referenceButton.gameObject.SetActive(false);
                scanButton.SetEnable(true);
            }
        }

        void SetScanButtonActive(bool active)
        {
            scanButton.SetEnable(active);
        }

        /// <summary>
        /// Copies the flag into both buttons, so removing the point (isSet false) also disables
        /// scan; lon and lat are not used here.
        /// </summary>
        public void SetRefPoint(bool isSet, double lon, double lat)
        {
            if (DroneSettings.basicMode) return;
            referenceButton.isOn = isSet;
            scanButton.SetEnable(isSet);
        }

        /// <summary>
        /// Overwrites the local flip made in StartScan with the reported state. DisableVideoCheck
        /// is also written by OnRecordVideo and OnCaptureMulti, so whichever event arrives last
        /// decides its value.
        /// </summary>
        void OnScan(bool enable)
        {
            scanButton.isOn = enable;

            DroneSettings.DisableVideoCheck = enable;
        }

        void OnRecordVideo(int status)
        {
            // Only status 1 counts as recording; 0 or any other value turns the button off.
            bool enable = status == 1 ? true : false;
            recordVideoButton.isOn = enable;
            DroneSettings.DisableVideoCheck = enable;
        }

        /// <summary>
        /// Wraps a parameterless action as an EventTrigger entry, discarding the event data
        /// argument.
        /// </summary>
        EventTrigger.Entry CreateEntry(EventTriggerType type, UnityAction call)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener((data) =>
            {
                call.Invoke();
            });

            return entry;
        }


        /// <summary>
        /// The toggle is flipped first and its new value picks the message: on sends
        /// SmartfoxManager's current longitude and latitude, off sends a removal. SetRefPoint
        /// applies any incoming reference-point state afterwards.
        /// </summary>
        public void OnReferenceSetClicked()
        {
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

        public void OnScanClicked()
        {
            Debug.Log("OnScanClicked");
            // The prompt text follows the current state; nothing changes unless the user confirms,
            // which runs StartScan.
            PopupWindowManager.Instance.CreateWindow(scanButton.isOn ? "Stop Scan ?" : "Start Scan ?", StartScan, CancelScan);

            SoundManager.instance.PlayButtonClick();
        }

        /// <summary>
        /// Runs only on confirmation. The same start message is sent whether the button was on or
        /// off; OnScan later sets the state from the incoming message.
        /// </summary>
        void StartScan()
        {
            scanButton.isOn = !scanButton.isOn;
            SmartfoxManager.instance.sfsPublicMessages.SendStartScan();
        }

        /// <summary>
        /// Cancel callback for the popup; doing nothing leaves the scan state unchanged.
        /// </summary>
        void CancelScan() { }

        public void OnTakePhoto()
        {
            SoundManager.instance.PlayButtonClick();
            // A single photo has no on/off state, so the button only blinks.
            captureImageButton.AnimateBlink();
            SmartfoxManager.instance.sfsPublicMessages.SendShootPhoto();
            Debug.Log("take photo");
        }

        public void OnCaptureMultiClicked()
        {
            // Multi capture is a toggle, so the new state is sent with the request; OnCaptureMulti
            // later sets the button from incoming messages.
            captureImageMultiButton.isOn = !captureImageMultiButton.isOn;
            SoundManager.instance.PlayButtonClick();
            SmartfoxManager.instance.sfsPublicMessages.SendShootPhotoMulti(captureImageMultiButton.isOn);
            Debug.Log("take photo");
        }

        /// <summary>
        /// Null-checked because the field stays unset when the TakePhotoMulti child is absent.
        /// </summary>
        void OnCaptureMulti(bool status)
        {
            if (captureImageMultiButton != null)
            {
                captureImageMultiButton.isOn = status;
            }
            DroneSettings.DisableVideoCheck = status;
        }

        public void OnRecordVideoClicked()
        {
            Debug.Log("OnRecordVideoClicked");
            // Flipped locally first; OnRecordVideo sets the state from the status message that
            // follows.
            recordVideoButton.isOn = !recordVideoButton.isOn;
            SmartfoxManager.instance.sfsPublicMessages.SendRecordVideo();
            SoundManager.instance.PlayButtonClick();
        }

        public void OnPanoramaClicked()
        {
            Debug.Log("OnPanoramaClicked");
            panoramaButton.isOn = !panoramaButton.isOn;
            SmartfoxManager.instance.sfsPublicMessages.SendPanorama();
            SoundManager.instance.PlayButtonClick();
        }
    }
}
