/*
 * Runs the drone pilot's cockpit HUD. It shows four shield bars, the mission timer, the weapon and
 * salvo state, and the control presets, and keeps them in sync with other clients through SmartFox
 * messages. Start hooks SmartfoxManager and RalveLixInputManager events to handlers here, and
 * OnDestroy unhooks the same set. Shield and ring counts live in the droneMissionState taken from
 * GameStateManager; each shield change goes through UpdateFill and then checkAlarm, which can
 * switch the controls off. Update advances the timer, reloads salvos and auto-repairs shields. At
 * most every 0.1 s it also merges joystick and gamepad input into one movement command, and
 * SendMissionComplete reports the end of the mission.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start stores the live component in the static instance, so other scripts can reach the cockpit
/// through PilotCockpitUI.instance until OnDestroy clears it.
/// </summary>
public class PilotCockpitUI : MonoBehaviour
{
    public RectTransform videoScreen;

    [SerializeField]
    private TMPro.TMP_Text teamText;

    [SerializeField]
    private Text timeText;

    [SerializeField]
    private GameObject buttonsPanelLeft;

    [SerializeField]
    private GameObject buttonsPanelRight;

    /// <summary>
    /// Power, health and ammo fill levels. UpdatePowerUp raises them in steps of 0.05 and passes
    /// them straight to the bars, without clamping them to 1 here.
    /// </summary>
    [SerializeField]
    private float powerValue;
    [SerializeField]
    private float healthValue;
    [SerializeField]
    private float ammoValue;

    /// <summary>
    /// weaponSelected is the local pilot's own choice. sendSelectedWeapon copies it into the Left
    /// slot for the main pilot or the Right slot otherwise, and the two slots drive the two dot
    /// indicators.
    /// </summary>
    public WeaponType weaponSelected;
    public WeaponType weaponSelectedLeft;
    public WeaponType weaponSelectedRight;

    [Header("Flat screen")]
    [SerializeField]
    private PowerUpCollect sheildFrontCollect;
    [SerializeField]
    private PowerUpCollect sheildBackCollect;
    [SerializeField]
    private PowerUpCollect sheildLeftCollect;
    [SerializeField]
    private PowerUpCollect sheildRightCollect;

    [SerializeField]
    private PowerUpCollect scanCollect;
    [SerializeField]
    private PowerUpCollect powerCollect;
    [SerializeField]
    private PowerUpCollect healthCollect;
    [SerializeField]
    private PowerUpCollect ammoCollect;
    [SerializeField]
    private SpriteRenderer recGlowLeft;
    [SerializeField]
    private SpriteRenderer recGlowRight;


    [Header("360 screen")]
    [SerializeField]
    private PowerUpCollect powerCollect360;
    [SerializeField]
    private PowerUpCollect healthCollect360;
    [SerializeField]
    private PowerUpCollect ammoCollect360;
    [SerializeField]
    private SpriteRenderer recGlowLeft360;
    [SerializeField]
    private SpriteRenderer recGlowRight360;

    [SerializeField]
    private Toggle laserSelect;

    [SerializeField]
    private Toggle missileSelect;

    [SerializeField]
    private Toggle flareSelect;

    [SerializeField]
    private Slider missileSalvoSlider;
    [SerializeField]
    private Text missileSalvoText;
    /// <summary>
    /// Shots left in the current missile salvo. GetMissile takes one per shot, and the Update
    /// reload refills it from ClientARObjectManager.missileSalvo.
    /// </summary>
    public int missileSolvo = 0;

    /// <summary>
    /// True while the missile reload bar fills in Update; while it is set, GetMissile refuses to
    /// fire.
    /// </summary>
    bool missileloding;

    [SerializeField]
    private Slider flareSalvoSlider;

    [SerializeField]
    private Text flareSalvoText;
    /// <summary>
    /// Shots left in the current flare salvo, with the same consume and refill cycle as
    /// missileSolvo but through GetFlare.
    /// </summary>
    public int flareSolvo = 0;

    bool flareloding;

    /// <summary>
    /// Seconds added up during a reload. GetFlare and GetMissile set these back to 0 when they
    /// start a new reload.
    /// </summary>
    float flareLoadingTime;

    float missileLoadingTime;

    /// <summary>
    /// Disks collected locally through DiskCollected. Update adds this to RingsCollected and
    /// compares the sum with the total rings plus disks to decide when a run is finished.
    /// </summary>
    int disks;

    [SerializeField]
    private Text missiontimeText;

    /// <summary>
    /// Elapsed mission seconds. Update derives it as the mission time limit minus the latest
    /// remaining time from the server.
    /// </summary>
    public float missionTime;

    [SerializeField]
    private Color colorPower;
    [SerializeField]
    private Color colorHealth;
    [SerializeField]
    private Color colorAmmo;
    [SerializeField]
    private Color colorSocial;
    public static PilotCockpitUI instance;

    public RectTransform leftDot;
    public RectTransform rightDot;
    /// <summary>
    /// Parsed preset JSON from LoadPresets. It stays null until that request succeeds, and until
    /// then SendPreset only changes the button sprites and sends nothing.
    /// </summary>
    private JSONObject presets;
    [SerializeField]
    private RectTransform p1Rect;
    [SerializeField]
    private RectTransform p2Rect;
    [SerializeField]
    private RectTransform p3Rect;
    [SerializeField]
    private Sprite presetNormal;
    [SerializeField]
    private Sprite presetSelected;
    public RectTransform joystick;
    [SerializeField]
    private Slider forwardSlider;
    [SerializeField]
    private ToggleImage rotationToggle;
    [SerializeField]
    private RectTransform thumbPos;
    [SerializeField]
    private AudioClip alarmClip;

    public WarningMessages warnigMessages;
    /// <summary>
    /// Set by checkAlarm whenever any shield is below 0.1; while it is true, Update sends no
    /// movement input.
    /// </summary>
    public bool isSheildDamaged = false;

    public GameObject controlObject;
    /// <summary>
    /// Mirrors the last SetControlsActive call and also controls whether controlObject is active.
    /// </summary>
    [SerializeField]
    bool isControlsEnable = false;

    public RaceEndResults raceEndResults;
    public GameObject raceEndFlightComplete;
    /// <summary>
    /// Latched true by SetControlsActive the first time it runs after takeoff outside discovery
    /// mode, and never reset in this class.
    /// </summary>
    bool isRaceStarted;
    public GameObject mapCameraObj;
    [SerializeField]
    private TMPro.TMP_Text titleText;
    [SerializeField]
    private TMPro.TMP_Text leftUserText; 
    [SerializeField]
    private TMPro.TMP_Text rightUserText; 

    Vector2 touchStartPos = Vector2.zero;
    Vector2 touchCurrPos = Vector2.zero;
    /// <summary>
    /// Joystick position received from the controlling client. Clients without control ease their
    /// own joystick toward it every frame.
    /// </summary>
    Vector2 targetDiskPosition = Vector2.zero;
    public bool isVideoScreenHit;
    /// <summary>
    /// Latest remaining mission time in seconds, as passed to UpdateTime. RingCollected reports it
    /// to the server as the pass time.
    /// </summary>
    int serverTimer;
    bool useThumStick = false;
    DroneMissionState droneMissionState;

    float mouseWheelTime;
    bool mouseWheelEnable;

    /// <summary>
    /// Index of the highlighted preset, kept in the range 0 to 2 by OnNextPresetClicked.
    /// </summary>
    int presetSelectedId = 0;
    /// <summary>
    /// Gamepad stick vectors after the 0.15 dead zone in LeftStick and RightStick. Update scales
    /// them by 100 and lets them override the on-screen joystick.
    /// </summary>
    public Vector2 left, right;
    
    /// <summary>
    /// Time.time when the shield alarm last sounded. checkAlarm uses it to replay the alarm and
    /// warning at most once every 5 seconds.
    /// </summary>
    float checkShiledTime;
    /// <summary>
    /// Set the first time the main pilot sends the end-of-mission messages, so later
    /// SendMissionComplete calls still update the UI but do not resend.
    /// </summary>
    public bool isEndMission;
    /// <summary>
    /// Adds up deltaTime so that the input section of Update runs about every 0.1 s, not every
    /// frame.
    /// </summary>
    float inputCheckTime;
    bool touchActive;

    /// <summary>
    /// Wires the cockpit to the network and input layers and primes the UI from the current mission
    /// state.
    /// </summary>
    void Start()
    {
        // The main pilot and camera observers are given control here; other users keep whatever
        // canControl already holds.
        if(DroneSettings.isMainPilot ||  DroneSettings.userType == UserType.CAMERA_OBSERVER) DroneSettings.canControl = true;
        instance = this;
        if(teamText != null)
        {
            teamText.text = DroneSettings.missionData.mission_name;
        }
        // Every subscription added here must have a matching removal in OnDestroy. Otherwise the
        // static or long-lived event sources keep calling a destroyed component.
        SmartfoxManager.instance.updateTime += UpdateTime;
        SmartfoxManager.instance.updateDroneState += UpdateRemoteShield;
        PerformenceTest.buttonsLeft = buttonsPanelLeft;
        SmartfoxManager.instance.updateSelectedWeapon += ReceiveSelectedWeapon;
        SmartfoxManager.instance.presetChange += OnReceivePreset;
        SmartfoxManager.instance.inputDiskUpdate += OnReceiveDisk;
        SmartfoxManager.instance.moveSliderUpdate += OnReceiveMoveSlider;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed += OnTakeFailed;
        SmartfoxManager.instance.onControlStatus += OnControlStatus;
        SmartfoxManager.instance.onFullCommands += OnFullCommands;
        SmartfoxManager.OnRingPassed += RingCollectedRemote;
        missionTime = 0f;
        // Observers never download presets, so presets stays null for them and SendPreset sends
        // nothing.
        if (!DroneSettings.isObserver)
            StartCoroutine(LoadPresets(DroneSettings.GetUrl("Presets", DroneSettings.passcodeStr + "&missionId=" + DroneSettings.missionData.missionId)));

        droneMissionState = GameStateManager.instace.droneMissionState;
        // Shows the current shield values at once, so the bars are correct even if this scene
        // loads in the middle of a mission.
        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
        if(titleText != null)
        {
            titleText.text = DroneSettings.missionData.mission_name;
        }
        if (leftUserText != null)
        {
            leftUserText.text = DroneSettings.leftPilotName;
        }
        if (rightUserText != null)
        {
            rightUserText.text = DroneSettings.rightpilotName;
        }
        // Starts with the server's current control flag instead of the serialized default.
        SetControlsActive(SmartfoxManager.instance.isControlsEnabled);
        RalveLixInputManager.NorthButton += OnNextPresetClicked;
        RalveLixInputManager.leftStickMovement += LeftStick;
        RalveLixInputManager.rightStick += RightStick;
    }
    /// <summary>
    /// Undoes every event hookup from Start and clears the static instance.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        SmartfoxManager.instance.updateTime -= UpdateTime;
        SmartfoxManager.instance.updateDroneState -= UpdateRemoteShield;
        SmartfoxManager.instance.updateSelectedWeapon -= ReceiveSelectedWeapon;
        SmartfoxManager.instance.presetChange -= OnReceivePreset;
        SmartfoxManager.instance.inputDiskUpdate -= OnReceiveDisk;
        SmartfoxManager.instance.moveSliderUpdate -= OnReceiveMoveSlider;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed -= OnTakeFailed;
        SmartfoxManager.instance.onControlStatus -= OnControlStatus;
        SmartfoxManager.instance.onFullCommands -= OnFullCommands;
        SmartfoxManager.OnRingPassed -= RingCollectedRemote;
        RalveLixInputManager.NorthButton -= OnNextPresetClicked;
        RalveLixInputManager.leftStickMovement -= LeftStick;
        RalveLixInputManager.rightStick -= RightStick;
    }
    /// <summary>
    /// Writes the same string to both title labels, skipping any label that is not assigned.
    /// </summary>
    public void SetTitleText(string str)
    {
        if (titleText != null)
        {
            titleText.text = str;
        }
        if (teamText != null)
        {
            teamText.text = str;
        }
    }
    /// <summary>
    /// Applies a 0.15 radial dead zone without rescaling. For example, (0.1, 0.1) has a length of
    /// about 0.141 and becomes zero, while (0.2, 0) is kept as is.
    /// </summary>
    private void LeftStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            left = dir;
        }
        else
            left = Vector2.zero;
    }
    /// <summary>
    /// Same 0.15 dead zone as LeftStick, applied to the right stick.
    /// </summary>
    private void RightStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            right = dir;
        }
        else
            right = Vector2.zero;
    }
    public void OnScreenPointerDown()
    {
        isVideoScreenHit = true;

    }
    public void OnScreenPointerUp()
    {
        isVideoScreenHit = false;
    }
    public void OnFullCommands()
    {
        
    }
    /// <summary>
    /// Resets the elapsed time at takeoff and shows the takeoff message, except in discovery mode.
    /// </summary>
    public void OnTakeOff()
    {
        missionTime = 0;
        if(!GameStateManager.IsDiscoveryMode) warnigMessages.AddMessage(DroneMessage.Takeoff);
    }
    /// <summary>
    /// Fills all four shields to 1, redraws the bars, and runs checkAlarm so the alarm stops and
    /// controls return.
    /// </summary>
    public void RestoreShields()
    {
        droneMissionState.shieldFrontValue = 1f;
        droneMissionState.shieldBackValue = 1f;
        droneMissionState.shieldLeftValue = 1f;
        droneMissionState.shieldRightValue = 1f;
        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
        checkAlarm();
    }
    /// <summary>
    /// Takes damage off one shield by name ("front", "back", "left" or "right") and clamps it at 0.
    /// For example, front 0.3 with damage 0.5 gives -0.2, which becomes 0. A name that matches none
    /// of these changes no value but still runs checkAlarm and the broadcast.
    /// </summary>
    public void UpdateShield(string sheildName, float damage)
    {
        if (sheildName == "front")
        {
            droneMissionState.shieldFrontValue -= damage;
            if (droneMissionState.shieldFrontValue < 0)
            {
                droneMissionState.shieldFrontValue = 0;
            }
            sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        }
        else if (sheildName == "back")
        {
            droneMissionState.shieldBackValue -= damage;
            if (droneMissionState.shieldBackValue < 0)
            {
                droneMissionState.shieldBackValue = 0;
            }
            sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        }
        else if (sheildName == "left")
        {
            droneMissionState.shieldLeftValue -= damage;
            if (droneMissionState.shieldLeftValue < 0)
            {
                droneMissionState.shieldLeftValue = 0;
            }
            sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        }
        else if (sheildName == "right")
        {
            droneMissionState.shieldRightValue -= damage;
            if (droneMissionState.shieldRightValue < 0)
            {
                droneMissionState.shieldRightValue = 0;
            }
            sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
        }
        // Runs before the broadcast so the local alarm and control lockout react at once, even on
        // clients that do not send.
        checkAlarm();
        // Only the main pilot broadcasts all four absolute shield values as DroneState, and other
        // clients copy them in UpdateRemoteShield.
        if (DroneSettings.isMainPilot)
        {
            ISFSObject pObj = new SFSObject();
            pObj.PutDouble("fs", droneMissionState.shieldFrontValue);
            pObj.PutDouble("bs", droneMissionState.shieldBackValue);
            pObj.PutDouble("ls", droneMissionState.shieldLeftValue);
            pObj.PutDouble("rs", droneMissionState.shieldRightValue);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", pObj));
        }
    }
    /// <summary>
    /// Overwrites the local shields with the absolute values from a DroneState message. The doubles
    /// are narrowed to float, and the bars and alarm are refreshed.
    /// </summary>
    public void UpdateRemoteShield(ISFSObject sfso)
    {
        droneMissionState.shieldFrontValue = (float)sfso.GetDouble("fs");
        droneMissionState.shieldBackValue = (float)sfso.GetDouble("bs");
        droneMissionState.shieldLeftValue = (float)sfso.GetDouble("ls");
        droneMissionState.shieldRightValue = (float)sfso.GetDouble("rs");
        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
        checkAlarm();
    }

    /// <summary>
    /// Turns the shield alarm and the control lockout on or off. It does nothing after mission
    /// completion, before takeoff, or outside mission mode.
    /// </summary>
    void checkAlarm()
    {
        if (GameStateManager.instace.isMissionCompleted || !SmartfoxManager.instance.isTakeOff) return;
        if (GameStateManager.gameMode != GameStateManager.MissionMode) return;

        // A single shield below 0.1 is enough to raise the alarm. The sound and warning are
        // limited to one every 5 s, but the lockout is applied on every call.
        if (droneMissionState.shieldFrontValue < 0.1f || droneMissionState.shieldBackValue < 0.1f || droneMissionState.shieldLeftValue < 0.1f || droneMissionState.shieldRightValue < 0.1f)
        {
            if (Time.time - checkShiledTime > 5)
            {
                SoundManager.instance.PlayMusic(alarmClip);
                warnigMessages.AddMessage(DroneMessage.CheckShields);
                checkShiledTime = Time.time;
            }
            isSheildDamaged = true;
            SetControlsActive(false);
        }
        else
        {
            SoundManager.instance.StopMusic();
            isSheildDamaged = false;
            SetControlsActive(SmartfoxManager.instance.isControlsEnabled);
        }
    }

    /// <summary>
    /// Applies a collected power-up in two separate switches, so one type can match both. Health
    /// raises the front shield by 0.05 in the first switch (0.98 becomes 1.03, which is clamped to
    /// 1) and healthValue in the second. The three side-shield types match only the first switch
    /// and fall to the second switch's default, which also flashes the left glow in the social
    /// color.
    /// </summary>
    public void UpdatePowerUp(PowerUpType powerType)
    {
        switch (powerType)
        {
            case PowerUpType.Health:
                recGlowRight.color = colorHealth;
                // Tweens the glow's alpha to 1 over 0.3 s and ping-pongs it back once, which shows
                // as a single flash.
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                droneMissionState.shieldFrontValue += 0.05f;
                if (droneMissionState.shieldFrontValue > 1) droneMissionState.shieldFrontValue = 1;
                sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
                checkAlarm();
                break;
            case PowerUpType.SheildBack:
                recGlowRight.color = colorHealth;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                droneMissionState.shieldBackValue += 0.05f;
                if (droneMissionState.shieldBackValue > 1) droneMissionState.shieldBackValue = 1;
                sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
                checkAlarm();
                break;
            case PowerUpType.SheildLeft:
                recGlowRight.color = colorHealth;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                droneMissionState.shieldLeftValue += 0.05f;
                if (droneMissionState.shieldLeftValue > 1) droneMissionState.shieldLeftValue = 1;
                sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
                checkAlarm();
                break;
            case PowerUpType.SheildRight   :
                recGlowRight.color = colorHealth;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                droneMissionState.shieldRightValue += 0.05f;
                if (droneMissionState.shieldRightValue > 1) droneMissionState.shieldRightValue = 1;
                sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
                checkAlarm();
                break;
        }

        // Power, health and ammo fills are raised by 0.05 with no upper clamp here.
        switch (powerType)
        {
            case PowerUpType.Power:
                recGlowRight.color = colorPower;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                powerValue += 0.05f;
                powerCollect.UpdateFill(powerValue);
                break;

            case PowerUpType.Health:
                recGlowRight.color = colorHealth;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                healthValue += 0.05f;
                healthCollect.UpdateFill(healthValue);
                break;

            case PowerUpType.Ammo:
                recGlowRight.color = colorAmmo;
                LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
                ammoValue += 0.05f;
                ammoCollect.UpdateFill(ammoValue);
                break;

            default:
                recGlowLeft.color = colorSocial;
                LeanTween.alpha(recGlowLeft.gameObject, 1, 0.3f).setLoopPingPong(1);
                break;
        }
    }

    /// <summary>
    /// Shows the server's remaining seconds as m:ss; for example 125 becomes 2 and 5, shown as
    /// "2:05".
    /// </summary>
    public void UpdateTime(int time)
    {
        int minutes = time / 60;
        int seconds = time % 60;
        timeText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        serverTimer = time;

        // When time runs out outside replay rooms, the mission ends as failed (status 2). This
        // runs on every update that reports zero or less, and only the network send inside
        // SendMissionComplete is guarded by isEndMission.
        if (!DroneSettings.isReplayRoom && time <=0)
        {
            warnigMessages.AddMessage(DroneMessage.RaceFailed);
            warnigMessages.AddMessage(DroneMessage.ReturningToBase);
            SendMissionComplete(2);
        }
    }

    /// <summary>
    /// The server sends "s" as 1 to enable controls, and any other value disables them.
    /// </summary>
    public void OnControlStatus(ISFSObject sfso)
    {
        int status = sfso.GetInt("s");
        SetControlsActive(status == 1);
    }
    /// <summary>
    /// Shows or hides the control object, clears the touch start point, and may latch
    /// isRaceStarted.
    /// </summary>
    public void SetControlsActive(bool enable)
    {
        Debug.Log("Controls "+enable);
        
        if (GameStateManager.gameMode != GameStateManager.DiscoveryMode)
        {
            if(!isRaceStarted && SmartfoxManager.instance.isTakeOff) 
                isRaceStarted = true;
        }
        touchStartPos = Vector2.zero;
        isControlsEnable = enable;
        controlObject.SetActive(isControlsEnable);
    }

    public void OnTakeFailed()
    {
        warnigMessages.AddMessage(DroneMessage.TakeoffError);
    }

    public void OnTakeOffClicked()
    {
        
    }

    /// <summary>
    /// Only a main pilot who is not an observer can trigger landing.
    /// </summary>
    public void OnLandClicked()
    {
        if (DroneSettings.isMainPilot && !DroneSettings.isObserver)
        {
            SoundManager.instance.PlayButtonClick();
            InputCotrol.instance.OnToggleLand(true);
        }
    }

    /// <summary>
    /// The main pilot hands control over or takes it back and tells the server the new state.
    /// </summary>
    public void OnSwitchControl()
    {

        if (DroneSettings.isMainPilot)
        {
            SoundManager.instance.PlayButtonClick();
            DroneSettings.canControl = !DroneSettings.canControl;
            SmartfoxManager.instance.ChangeUserControl(DroneSettings.canControl);
        }
	}

    public void OnControlModeChange()
	{
        SoundManager.instance.PlayButtonClick();
        InputCotrol.instance.GetComponent<OVRInputDrone>().OnControlChangeClick();
	}

    public void SetEnableButtonPanels(bool enable)
    {
        buttonsPanelLeft.SetActive(enable);
        buttonsPanelRight.SetActive(enable);
    }

    /// <summary>
    /// Observers cannot pick weapons, and the same guard is used for missiles and flares.
    /// </summary>
    public void OnLaserSelected()
    {
        if (DroneSettings.isObserver) return;
        weaponSelected = WeaponType.Lazer;
        laserSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnMissileSelected()
    {
        if (DroneSettings.isObserver) return;

        weaponSelected = WeaponType.Missile;
        missileSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnFlareSelected()
    {
        if (DroneSettings.isObserver) return;

        weaponSelected = WeaponType.Flare;
        flareSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    /// <summary>
    /// Stores the choice in this pilot's slot, because the main pilot is the left seat. It then
    /// broadcasts the weapon as its enum int with an isLeft flag, so receivers know which slot to
    /// update, and redraws the indicators.
    /// </summary>
    public void sendSelectedWeapon()
    {
        if(DroneSettings.isMainPilot)
        {
            weaponSelectedLeft = weaponSelected;
        }
        else
        {
            weaponSelectedRight = weaponSelected;
        }
        ISFSObject pResponseParams = new SFSObject();
        pResponseParams.PutInt("Selected", (int)weaponSelected);//0 lazer//1 Missile //2 FLare
        pResponseParams.PutBool("isLeft", DroneSettings.isMainPilot);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("SelectedWeapon", pResponseParams));
        UpdateWeapons();
    }

    /// <summary>
    /// Applies another pilot's weapon choice to the slot chosen by isLeft, then redraws both
    /// pilots' indicators.
    /// </summary>
    public void ReceiveSelectedWeapon(ISFSObject sfso)
    {
        bool isLeft = sfso.GetBool("isLeft");
        if (isLeft)
            weaponSelectedLeft = (WeaponType)sfso.GetInt("Selected");
        else
            weaponSelectedRight = (WeaponType)sfso.GetInt("Selected");
        UpdateWeapons();
    }

    /// <summary>
    /// Clears all three toggles first, then sets the toggle for the left pilot's weapon and the
    /// right pilot's weapon.
    /// </summary>
    void UpdateWeapons()
    {
        laserSelect.isOn = false;
        missileSelect.isOn = false;
        flareSelect.isOn = false;
        Debug.Log(weaponSelectedLeft + "  weapon  " + weaponSelectedRight + "   " + DroneSettings.isMainPilot);
        WeaponSelectUI(weaponSelectedLeft, true);
        WeaponSelectUI(weaponSelectedRight, false);
    }

    /// <summary>
    /// Moves the side's dot to fixed anchored coordinates for each weapon, so any change to the
    /// weapon bar layout needs these values updated. A weapon value outside the three cases leaves
    /// the dot where it is.
    /// </summary>
    private void WeaponSelectUI(WeaponType type,bool left)
    {
        switch (type)
        {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                if (left)
                    leftDot.anchoredPosition = new Vector2(-615.4999f, 89.19999f);
                else
                    rightDot.anchoredPosition = new Vector2(-265, 89.19999f);
                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                if (left)
                    leftDot.anchoredPosition = new Vector2(-152f, 89.19999f);
                else
                    rightDot.anchoredPosition = new Vector2(215, 89.19999f);
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                if (left)
                    leftDot.anchoredPosition = new Vector2(325, 89.19999f);
                else
                    rightDot.anchoredPosition = new Vector2(690, 89.19999f);
                break;
        }
    }

    /// <summary>
    /// The manual return-home path: it ends the mission as status 2, but only for non-observers
    /// after takeoff.
    /// </summary>
    public void EndMission()
    {
        Debug.Log("Return home Clicked ");
        if (!DroneSettings.isObserver && SmartfoxManager.instance.isTakeOff)
        {
            SendMissionComplete(2);
        }
    }

    /// <summary>
    /// Builds a ranking from the order of droneManager.dronesList (order is index + 1) with each
    /// drone's sequence as rings collected. It waits 1 s and then sends it to the lastrace
    /// extension.
    /// </summary>
    IEnumerator sendRacePositions()
    {
        ISFSObject data = new SFSObject();
        data.PutInt("missionID", DroneSettings.missionData.missionId);
        data.PutInt("levelID", 1);
        data.PutUtfString("passcode", DroneSettings.passcodeStr);
        List<RemoteDroneData> data1 = GameStateManager.instace.droneManager.dronesList;
        ISFSArray sfsArray1 = new SFSArray();
        for (int a = 0; a < data1.Count; a++)
        {
            ISFSObject sfsObj = new SFSObject();

            sfsObj.PutInt("order", a + 1);
            sfsObj.PutInt("id", data1[a].id);
            sfsObj.PutUtfString("pilot_name", data1[a].name);
            sfsObj.PutInt("rings_collected", data1[a].sequence);

            sfsArray1.AddSFSObject(sfsObj);
        }
        data.PutSFSArray("pilots", sfsArray1);
        yield return new WaitForSeconds(1f);
        SmartfoxManager.instance.sfs.Send(new ExtensionRequest("$Unity.lastrace", data));
    }

    /// <summary>
    /// Ends the mission locally on every client, then has the main pilot report it once.
    /// shieldScore is the sum of the four shields times 100, so it runs from 0 to 400; for example,
    /// all shields at 0.5 give 200.
    /// </summary>
    public void SendMissionComplete(int status)
    {
        Debug.Log("SendMissionComplete " + status);
        int shieldScore = (int)((droneMissionState.shieldFrontValue + droneMissionState.shieldBackValue + droneMissionState.shieldLeftValue + droneMissionState.shieldRightValue) * 100);
        int mTime = (int)missionTime;
        if(DroneSettings.missionData != null)
        {
            // Elapsed time is capped at the mission limit; with a limit of 300, an elapsed 310 is
            // reported as 300.
            if (mTime > DroneSettings.missionData.missionTimeLimit) mTime = DroneSettings.missionData.missionTimeLimit;
        }
        int minutes = mTime / 60;
        int seconds = mTime % 60;
        // The results panel is shown in every mode except free flight and tourism. Status 1 reads
        // COMPLETED and any other status reads FAILED - TIMEOUT.
        if (!(GameStateManager.gameMode == GameStateManager.FreeFlightMode || GameStateManager.gameMode == GameStateManager.TourismMode))
        {

            raceEndResults.status.text = status == 1 ? "COMPLETED" : "FAILED - TIMEOUT";
            raceEndResults.time.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            raceEndResults.shieldScore.text = shieldScore.ToString() ?? "";
            raceEndResults.attackScore.text = ClientARObjectManager.instance.defenceObjectsDestroyed.ToString() + "/" + ClientARObjectManager.instance.totalDefenceCount.ToString();
            raceEndResults.positionText.text = DroneManager.dronePos.ToString() + "/" + DroneManager.totalDrones.ToString();
            raceEndResults.gameObject.SetActive(true);
        }
        SoundManager.instance.StopMusic();
        GameStateManager.instace.MissionEnd();
        // Everything below runs only for the main pilot, and only once because of isEndMission. It
        // sends a short public "emission" summary and the detailed endofmission extension payload.
        if (!DroneSettings.isMainPilot) return;
        if (isEndMission) return;
        isEndMission = true;
        ISFSObject pObj = new SFSObject();
        pObj.PutInt("status", status);
        pObj.PutInt("missionTime", mTime);
        pObj.PutInt("shieldScore", shieldScore);
        pObj.PutInt("defenceDes", ClientARObjectManager.instance.defenceObjectsDestroyed);
        pObj.PutInt("defenceCount", ClientARObjectManager.instance.totalDefenceCount);
        SmartfoxManager.instance.SendPublicMessage("emission", pObj);

        //new message structure
        ISFSObject pResponseParams = new SFSObject();
        pResponseParams.PutInt("mID", DroneSettings.missionData.missionId);
        pResponseParams.PutInt("lID", 1);
        pResponseParams.PutInt("mSc", status);//1 complete, 2 failed
        pResponseParams.PutInt("dur", mTime);
        pResponseParams.PutInt("sco", shieldScore);
        pResponseParams.PutInt("ssc", shieldScore);
        pResponseParams.PutInt("sfr", 31);
        pResponseParams.PutInt("ode", 4);
        // Collection mode adds the total of rings plus disks and the number this drone collected,
        // using the same sum Update checks for completion.
        if (GameStateManager.gameMode == GameStateManager.CollectionMode )
        {
            pResponseParams.PutInt("ict", ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount);
            pResponseParams.PutInt("ic", droneMissionState.RingsCollected + disks);
        }
        if(GameStateManager.gameMode == GameStateManager.MissionMode)
        {
            List<RemoteDroneData> data1 = GameStateManager.instace.droneManager.dronesList;
            ISFSArray sfsArray1 = new SFSArray();
            for (int a = 0; a < data1.Count; a++)
            {
                ISFSObject sfsObj = new SFSObject();

                sfsObj.PutInt("id", data1[a].id);
                sfsObj.PutUtfString("pilot_name", data1[a].name);
                // A ring count is sent only for list entries with id -1; every other pilot in the
                // list is reported with 0 rings.
                if (data1[a].id == -1)
                {
                    sfsObj.PutInt("rings_collected", data1[a].sequence);
                }
                else sfsObj.PutInt("rings_collected", 0);
                sfsArray1.AddSFSObject(sfsObj);
            }
            pResponseParams.PutSFSArray("pilots", sfsArray1);
        }

        ISFSArray sfsArray2 = new SFSArray();
        ISFSObject sfsObj2 = new SFSObject();
        sfsObj2.PutInt("aOID", -1);
        sfsObj2.PutInt("aOSt", -1);
        sfsArray2.AddSFSObject(sfsObj2);
        pResponseParams.PutSFSArray("ARS", sfsArray2);

        ISFSArray sfsArray3 = new SFSArray();
        ISFSObject sfsObj3 = new SFSObject();
        sfsObj3.PutInt("wID", -1);
        sfsObj3.PutInt("wBC", -1);
        sfsObj3.PutInt("wRC", -1);
        sfsArray3.AddSFSObject(sfsObj3);
        pResponseParams.PutSFSArray("WMI", sfsArray3);

        //Drone result
        ISFSObject sfsObj4 = new SFSObject();
        // Each shield is sent as a whole percentage from 0 to 100; the cast truncates, so 0.999
        // becomes 99.
        sfsObj4.PutInt("sFD", (int)(droneMissionState.shieldFrontValue * 100));
        sfsObj4.PutInt("sBD", (int)(droneMissionState.shieldBackValue * 100));
        sfsObj4.PutInt("sLD", (int)(droneMissionState.shieldLeftValue * 100));
        sfsObj4.PutInt("sRD", (int)(droneMissionState.shieldRightValue * 100));
        pResponseParams.PutSFSObject("DRS", sfsObj4);



        ISFSArray sfsArray5 = new SFSArray();
        ISFSObject sfsObj5 = new SFSObject();
        sfsObj5.PutInt("cod", DroneSettings.passcode);
        // iRS is 0 when the sender is the main pilot and 1 otherwise.
        sfsObj5.PutInt("iRS", DroneSettings.isMainPilot ? 0 : 1);
        sfsObj5.PutInt("wID", -1);
        sfsObj5.PutInt("sho", -1);
        sfsObj5.PutInt("aOi", -1);
        sfsObj5.PutInt("aOD", -1);
        sfsArray5.AddSFSObject(sfsObj5);
        pResponseParams.PutSFSArray("PFD", sfsArray5);

        SmartfoxManager.instance.SendExtentionResponce("$Unity.endofmission", pResponseParams, false);
        Debug.Log("end of the mission");
        
    }

    /// <summary>
    /// Starts both reload bars. The reload timers are not reset here, so each reload continues from
    /// the time it has already built up.
    /// </summary>
    public void LoadSalvo()
    {
        flareloding = true;
        missileloding = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer and completion checks run only after takeoff.
        if (SmartfoxManager.instance.isTakeOff)
        {
            int rcoll = droneMissionState.RingsCollected + disks;
            if (GameStateManager.gameMode == GameStateManager.MissionMode || GameStateManager.gameMode == GameStateManager.CollectionMode)
            {
                // While fewer rings and disks have been collected than exist in total, the elapsed
                // timer keeps updating. Once the totals match, the mission completes with status
                // 1. The isMissionCompleted check stops this from firing again once
                // GameStateManager reports completion.
                if (rcoll < (ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount))
                {
                    // Elapsed time is the limit minus the remaining time; for example, a limit of
                    // 300 with 180 remaining gives 120, shown as 2:00.
                    missionTime = DroneSettings.missionData.missionTimeLimit - serverTimer;
                    int minutes = (int)missionTime / 60;
                    int seconds = (int)missionTime % 60;
                    missiontimeText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                }
                else
                {
                    if (!DroneSettings.freeFlight && !GameStateManager.instace.isMissionCompleted)
                    {
                        warnigMessages.AddMessage(DroneMessage.RaceCompleted);
                        warnigMessages.AddMessage(DroneMessage.ReturningToBase);
                        SendMissionComplete(1);
                    }
                }
            }
            else
            {
                missionTime = DroneSettings.missionData.missionTimeLimit - serverTimer;
                int minutes = (int)missionTime / 60;
                int seconds = (int)missionTime % 60;
                missiontimeText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            }
        }
        // The slider shows the share of the reload time that has passed; 1.5 s of a 3 s reload
        // shows 0.5. When the reload completes, the salvo count is refilled and the label updated.
        if (missileloding)
        {
            missileLoadingTime += Time.deltaTime;
            missileSalvoSlider.value = missileLoadingTime / ClientARObjectManager.instance.flareLoadingTime;
            if (missileLoadingTime >= ClientARObjectManager.instance.flareLoadingTime)
            {
                missileloding = false;
                missileSolvo = ClientARObjectManager.instance.missileSalvo;
                missileSalvoText.text = missileSolvo.ToString() ?? "";
            }
        }
        if (flareloding)
        {
            flareLoadingTime += Time.deltaTime;
            flareSalvoSlider.value = flareLoadingTime / ClientARObjectManager.instance.flareLoadingTime;
            if (flareLoadingTime >= ClientARObjectManager.instance.flareLoadingTime)
            {
                flareloding = false;
                flareSolvo = ClientARObjectManager.instance.flareSalvo;
                flareSalvoText.text = flareSolvo.ToString() ?? "";
            }
        }

        // Every auto_repair_shields_seconds the timer restarts on all clients, but only the main
        // pilot repairs. It adds 0.01 to each shield below 1, clamped to 1, and broadcasts
        // DroneState only if some shield changed.
        if(Time.time - sheilRepairTime > DroneSettings.auto_repair_shields_seconds)
        {
            sheilRepairTime = Time.time;
            if (DroneSettings.isMainPilot)
            {
                bool isChanged = false;
                if (droneMissionState.shieldFrontValue < 1)
                {
                    isChanged = true;
                    droneMissionState.shieldFrontValue += 0.01f;
                    if (droneMissionState.shieldFrontValue > 1)
                    {
                        droneMissionState.shieldFrontValue = 1;
                    }
                    sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
                }
                if (droneMissionState.shieldBackValue < 1)
                {
                    isChanged = true;
                    droneMissionState.shieldBackValue += 0.01f;
                    if (droneMissionState.shieldBackValue > 1)
                    {
                        droneMissionState.shieldBackValue = 1;
                    }
                    sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
                }
                if (droneMissionState.shieldLeftValue < 1)
                {
                    isChanged = true;
                    droneMissionState.shieldLeftValue += 0.01f;
                    if (droneMissionState.shieldLeftValue > 1)
                    {
                        droneMissionState.shieldLeftValue = 1;
                    }
                    sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
                }
                if (droneMissionState.shieldRightValue < 1)
                {
                    isChanged = true;
                    droneMissionState.shieldRightValue += 0.01f;
                    if (droneMissionState.shieldRightValue > 1)
                    {
                        droneMissionState.shieldRightValue = 1;
                    }
                    sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
                }
                if (isChanged)
                {
                    checkAlarm();
                    ISFSObject pObj = new SFSObject();
                    pObj.PutDouble("fs", droneMissionState.shieldFrontValue);
                    pObj.PutDouble("bs", droneMissionState.shieldBackValue);
                    pObj.PutDouble("ls", droneMissionState.shieldLeftValue);
                    pObj.PutDouble("rs", droneMissionState.shieldRightValue);
                    SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", pObj));
                }
            }
        }

        // Input is sent only after takeoff, while no shield is critical, and while controls are
        // enabled.
        if (!SmartfoxManager.instance.isTakeOff || isSheildDamaged || !isControlsEnable)
        {
            return;
        }

        Vector2 dirP = Vector2.zero;
        Vector2 dirR = Vector2.zero;

        // A client without control eases its joystick 20% of the remaining distance each frame
        // toward the position received from the controller.
        if (!DroneSettings.canControl)
        {
            joystick.localPosition = Vector3.Lerp(joystick.localPosition, targetDiskPosition, 0.2f);
        }

        // Throttles the rest of Update to about ten runs per second, which limits how often
        // movement commands are sent.
        inputCheckTime += Time.deltaTime;
        if (inputCheckTime < 0.1f) return;
        inputCheckTime = 0;
        // Clamps a copy of the joystick position to plus or minus 500 on each axis; the on-screen
        // joystick itself is not moved.
        Vector3 localP = joystick.localPosition;
        if (localP.x > 500) localP.x = 500;
        if (localP.x < -500) localP.x = -500;
        if (localP.y > 500) localP.y = 500;
        if (localP.y < -500) localP.y = -500;

        float movem = dirP.y;
        float strafem = dirP.x;

        if (DroneSettings.canControl)
        {
            thumbPos.localPosition = dirR * 31;
        }
        // Scales by 150, zeroes magnitudes under 20, and clamps to plus or minus 100.
        int strafeValue = (int)(strafem * 150);
        int moveValue = (int)(movem * 150);
        if (Mathf.Abs(strafeValue) < 20) strafeValue = 0;
        if (Mathf.Abs(moveValue) < 20) moveValue = 0;
        if (strafeValue > 100) strafeValue = 100;
        if (strafeValue < -100) strafeValue = -100;
        if (moveValue > 100) moveValue = 100;
        if (moveValue < -100) moveValue = -100;

        // Dividing the clamped joystick by 5 maps plus or minus 500 to plus or minus 100; for
        // example, x = 250 gives a forward value of 50 and y = -100 gives a vertical value of -20.
        int moveSend = (int)(localP.x / 5f);
        int rotationSend = -moveValue;
        int strafeSend = strafeValue;
        int upSend = (int)(localP.y / 5f);
        // Stick axes are scaled by 100 to the same plus or minus 100 range as the joystick values.
        int leftX = (int)(this.left.x * 100);
        int leftY = (int)(this.left.y * 100);
        int rightX = (int)(this.right.x * 100);
        int rightY = (int)(this.right.y * 100);

        // On each axis the input with the larger magnitude wins; a joystick value of 40 against a
        // stick value of -70 sends -70.
        if (Mathf.Abs(leftX) > Mathf.Abs(moveSend)) moveSend = leftX;
        if (Mathf.Abs(leftY) > Mathf.Abs(upSend)) upSend = leftY;
        if (Mathf.Abs(rightX) > Mathf.Abs(strafeSend)) strafeSend = rightX;
        if (Mathf.Abs(rightY) > Mathf.Abs(rotationSend)) rotationSend = rightY;

        // Only the controlling client sends the movement command. It also mirrors its joystick
        // position as inputDisk, which OnReceiveDisk applies on the other clients.
        if (DroneSettings.canControl && SmartfoxManager.instance.myRoom != null)
        {
            SmartfoxManager.instance.SendCommandMulti(moveSend, upSend, strafeSend, rotationSend);
            ISFSObject pResponseParams = new SFSObject();
            pResponseParams.PutFloat("x", joystick.localPosition.x);
            pResponseParams.PutFloat("y", joystick.localPosition.y);
            pResponseParams.PutFloat("tx", dirR.x);
            pResponseParams.PutFloat("ty", dirR.y);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", pResponseParams));
        }
    }
    /// <summary>
    /// Returns the longer of two vectors by comparing squared lengths, which avoids a square root;
    /// a tie returns a.
    /// </summary>
    static Vector2 CalculateAbsMax(Vector2 a, Vector2 b)
    {
        float lengthA = a.sqrMagnitude;
        float lengthB = b.sqrMagnitude;

        if (lengthA >= lengthB)
            return a;
        else
            return b;
    }

	#region diskstick
	public void OnDiskEnable()
    {
        isDiskActive = true;
    }
    /// <summary>
    /// When the controller releases the disk, a zero position is broadcast so the other clients
    /// ease their joysticks back to centre.
    /// </summary>
    public void OnDiskDisable()
    {
        isDiskActive = false;
        if (DroneSettings.canControl)
        {
            ISFSObject pResponseParams = new SFSObject();
            pResponseParams.PutFloat("x", 0);
            pResponseParams.PutFloat("y", 0);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", pResponseParams));
        }
    }
    
    /// <summary>
    /// Stores the controller's joystick position as the target that Update eases toward, and places
    /// the thumb marker at once using the same 31 scale as the local side.
    /// </summary>
    public void OnReceiveDisk(ISFSObject sfso)
    {
        targetDiskPosition = new Vector2(sfso.GetFloat("x"), sfso.GetFloat("y"));
        thumbPos.localPosition = new Vector2(sfso.GetFloat("tx"), sfso.GetFloat("ty")) * 31;
    }

    public void OnReceiveMoveSlider(ISFSObject sfso)
    {
        forwardSlider.value = sfso.GetFloat("move");
    }

    /// <summary>
    /// Broadcasts the forward slider value as "move", which OnReceiveMoveSlider applies on the
    /// other clients.
    /// </summary>
    public void OnSendMoveSlider()
    {
        ISFSObject pResponseParams = new SFSObject();
        pResponseParams.PutFloat("move", forwardSlider.value);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("move", pResponseParams));
    }
    #endregion
    float sheilRepairTime;
    bool isDiskActive;

    /// <summary>
    /// Returns true and uses one missile if the salvo has any left. If the salvo is empty, it
    /// starts a reload and returns false; during a reload it returns false. With a salvo of 3, the
    /// first three calls fire, and the fourth starts the reload.
    /// </summary>
    public bool GetMissile()
    {
        if (missileloding)
        {
            return false;
        }
        if (missileSolvo > 0)
        {
            missileSolvo--;
            missileSalvoText.text = missileSolvo.ToString() ?? "";
            return true;
        }
        else if (!missileloding)
        {
            missileSalvoSlider.value = 0;
            missileLoadingTime = 0;
            missileloding = true;
        }
        return false;
    }

    /// <summary>
    /// The flare version of GetMissile, with the same consume and reload cycle on the flare fields.
    /// </summary>
    public bool GetFlare()
    {
        if (flareloding)
        {
            return false;
        }
        if (flareSolvo > 0)
        {
            flareSolvo--;
            flareSalvoText.text = flareSolvo.ToString() ?? "";
            return true;
        }
        else if (!flareloding)
        {
            flareSalvoSlider.value = 0;
            flareLoadingTime = 0;
            flareloding = true;
        }
        return false;
    }

    /// <summary>
    /// A positive val steps to the next weapon and a negative one to the previous, wrapping around,
    /// so Flare plus one becomes Lazer and Lazer minus one becomes Flare. This depends on Lazer to
    /// Flare being consecutive enum values. A val of 0 just re-sends the current weapon.
    /// </summary>
    public void ChangeWeapon(int val)
    {
        Debug.Log("Weapon Sel " + val + " " + weaponSelected);
        if(val > 0)
        {
            weaponSelected = weaponSelected + 1;
            if (weaponSelected > WeaponType.Flare) weaponSelected = WeaponType.Lazer;
        }
        else if(val < 0)
        {
            weaponSelected = weaponSelected - 1;
            if (weaponSelected < WeaponType.Lazer) weaponSelected = WeaponType.Flare;
        }

		switch (weaponSelected)
		{
			case WeaponType.Lazer:
				laserSelect.isOn = true;
				break;
			case WeaponType.Missile:
				missileSelect.isOn = true;
				break;
			case WeaponType.Flare:
				flareSelect.isOn = true;
				break;
		}
		sendSelectedWeapon();
	}

    /// <summary>
    /// Downloads the preset list once. On success the main pilot immediately applies preset 0, and
    /// on any error presets stays null.
    /// </summary>
    IEnumerator LoadPresets(string url)
    {
        WWW myWWW = new WWW(url);
        yield return myWWW;
        Debug.Log("mission " + url);
        if (string.IsNullOrEmpty(myWWW.error))
        {
            JSONObject res = new JSONObject(myWWW.text);
            this.presets = res;
            if (DroneSettings.isMainPilot)
            {
                SendPreset(0);
            }
        }
    }

    /// <summary>
    /// Cycles the preset through 0, 1, 2 and back to 0.
    /// </summary>
    void OnNextPresetClicked()
    {
        presetSelectedId = presetSelectedId + 1;
        if(presetSelectedId > 2)
        {
            presetSelectedId = 0;
        }
        SendPreset(presetSelectedId);
    }

    public void OnPreset1Clicked()
    {
        if (DroneSettings.isObserver) return;
        SoundManager.instance.PlayButtonClick();
        SendPreset(0);
    }

    public void OnPreset2Clicked()
    {
        if (DroneSettings.isObserver) return;
        SoundManager.instance.PlayButtonClick();
        SendPreset(1);
    }

    public void OnPreset3Clicked()
    {
        if (DroneSettings.isObserver) return;
        SoundManager.instance.PlayButtonClick();
        SendPreset(2);
    }

    /// <summary>
    /// Highlights the chosen preset button and, when presets have loaded, broadcasts that preset's
    /// speed and dead-zone fields from presets["info"][i]. The index is included so receivers can
    /// highlight the same button.
    /// </summary>
    private void SendPreset(int i)
	{
        presetSelectedId = i;
		p2Rect.GetComponent<Image>().sprite = presetNormal;
		p3Rect.GetComponent<Image>().sprite = presetNormal;
		p1Rect.GetComponent<Image>().sprite = presetNormal;
		switch (presetSelectedId)
		{
			case 0:
				p1Rect.GetComponent<Image>().sprite = presetSelected;
				break;
			case 1:
				p2Rect.GetComponent<Image>().sprite = presetSelected;
				break;
			case 2:
				p3Rect.GetComponent<Image>().sprite = presetSelected;
				break;
		}
		if (presets != null)
        {
            ISFSObject pObj = new SFSObject();
            pObj.PutUtfString("pilot_preset_name", presets["info"][i]["pilot_preset_name"].str);
            pObj.PutInt("left_right_speed", (int)presets["info"][i]["forward_backward_speed"].n);
            pObj.PutInt("up_down_speed", (int)presets["info"][i]["up_down_speed"].n);
            pObj.PutInt("forward_backward_speed", (int)presets["info"][i]["left_right_speed"].n);
            pObj.PutInt("minimum_threshold", (int)presets["info"][i]["minimum_threshold"].n);
            pObj.PutInt("rotation_speed", (int)presets["info"][i]["rotation_speed"].n);
            pObj.PutInt("drone_max_speeds", (int)presets["info"][i]["drone_max_speeds"].n);
            pObj.PutInt("dead_zones", (int)presets["info"][i]["dead_zones"].n);
            pObj.PutInt("index", i);
            SmartfoxManager.instance.SendPublicMessage("preset_change", pObj);
            Debug.Log("preset_change");
        }
    }

    /// <summary>
    /// Highlights the button for the received index; an index outside 0 to 2 leaves all three
    /// unhighlighted.
    /// </summary>
    public void OnReceivePreset(ISFSObject sfso)
    {
        int _ind = sfso.GetInt("index");
        p1Rect.GetComponent<Image>().sprite = presetNormal;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;

        if (_ind == 0)
            p1Rect.GetComponent<Image>().sprite = presetSelected;
        if (_ind == 1)
            p2Rect.GetComponent<Image>().sprite = presetSelected;
        if (_ind == 2)
            p3Rect.GetComponent<Image>().sprite = presetSelected;
    }

	public void DiskCollected(int id)
    {
        disks++;
    }

    /// <summary>
    /// Accepts only a higher ring count, so repeated or older counts are ignored. It marks the ring
    /// at index RingsCollected - 1 as collected remotely and stores the new count. For example, a
    /// local count of 2 and a remote count of 3 collect ring 2 and set the count to 3. On a jump of
    /// more than one, only the last ring is marked.
    /// </summary>
    public void RingCollectedRemote(int RingsCollected)
    {
        if (droneMissionState.RingsCollected < RingsCollected)
        {
            Collectable coll = ClientARObjectManager.instance.GetRing(RingsCollected - 1);
            if (coll != null)
            {
                coll.CollecRemote();
            }
            droneMissionState.RingsCollected = RingsCollected;
        }
    }

    /// <summary>
    /// Sets the ring count to the ring's sequence number instead of adding to it. The main pilot
    /// also sends the server the remaining time at which the ring was passed.
    /// </summary>
    public void RingCollected(int id, int sequence)
    {
        droneMissionState.RingsCollected = sequence;
        if (DroneSettings.isMainPilot)
        {
            SmartfoxManager.instance.sendRingPassTime(serverTimer, sequence);
        }
    }
}
