/*
 * Runs the client side of a SmartFoxServer session for a drone cockpit: it connects, logs in,
 * joins the configured room, and turns room-variable changes, extension responses and public or
 * private messages into events, DroneSettings values and calls on other singletons. Relogin
 * creates a fresh SmartFox client in thread-safe mode, so no handler runs until Update calls
 * ProcessEvents; OnConnection, Login, OnLogin, waitForConnection and OnRoomJoin then follow in
 * that order. Three name-keyed dictionaries built in Awake route most incoming traffic, and
 * if-else chains cover the rest. A PING watchdog in Update, ResetAll and the quit coroutines tear
 * the session down.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using System;
using Sfs2X.Entities;
using Sfs2X.Exceptions;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using Random = System.Random;
using Array = System.Array;
using Dissonance;
using Dissonance.Audio.Codecs;
using Dissonance.Integrations.Smartfox;
using ByteArray = Sfs2X.Util.ByteArray;
using System.Collections.Generic;
using UnityEngine.Events;
using Network;

public class SmartfoxManager : MonoBehaviour
{
    /// <summary>
    /// The live manager, set in Awake. SendHaptic, SendSingleEvent and SendExtentionResponce send
    /// through instance rather than this, so if a second copy ran Awake, they would use that copy's
    /// connection.
    /// </summary>
    public static SmartfoxManager instance;
    private bool inControl = true;
    /// <summary>
    /// Events with an empty-delegate initializer, like this one and most of the static ones, can be
    /// raised without a null check. The events declared lower down without an initializer start as
    /// null, which is why every raise of those is guarded.
    /// </summary>
    public event Action onTakeOff = () => { };
    public static event Action<float, float, float, int> screenAngle = delegate { };
    public static event Action<float, float, float> screenPosition= delegate { };
    public static event Action<float, float, float ,int> screenAngleFollower = delegate { };
    public static event Action<float, float, float> tiltPan = delegate { };
    public static event Action<int,int> batteryLevel = delegate { };
    public static event Action<int,int> wifiStrength = delegate { };
    public static event Action<ISFSObject> onRemoteDroneUpdate = delegate { };
    public static event Action<int, string, int> onLeftUserUpdate = delegate { };
    public static event Action<int, string, int> onRightUserUpdate = delegate { };
    public static event Action onSFSDisconnect = delegate { };
    public static event Action onSFSConnect = delegate { };
    public static event Action onLogin = delegate { };
    public static event Action<int> onHelpUpdate = delegate { };
    public static event Action<int> onSoundLevel = delegate { };
    public static event Action<int> onControlChanged = delegate { };
    public static event Action<int> UpdatePublicObserverCount = delegate { };
    public static event Action OnReactivateMset = delegate { };
    /// <summary>
    /// These three are public static Action fields rather than events, so any code can replace the
    /// whole delegate, not only add to it.
    /// </summary>
    public static Action onVideoEnd = () => { };
    public static Action onVideoPublish = () => { };
    public static Action<ISFSObject> HandleUIStateUpdate = (a) => { };


    /// <summary>
    /// Passed as the TCP port in Relogin's ConfigData. The UDP channel uses its own port, 9936, in
    /// OnLogin.
    /// </summary>
    private int TcpPort = 9933;
    private int WSPort = 8888;
    /// <summary>
    /// Default zone for the connection config. Relogin replaces it with "Simulator" when
    /// DroneSettings reports simulator mode.
    /// </summary>
    private string Zone = "Drone";

    [SerializeField]
    private GameObject exitScreen;
    /// <summary>
    /// Filled from the first SVS extension response after each room join and kept until the next
    /// join's first SVS.
    /// </summary>
    public ISFSObject roomSettings;
    /// <summary>
    /// Set true by the READY extension response and false by NOTREADY.
    /// </summary>
    public bool readyStatus = false;
    [SerializeField]
    private SmartfoxDissonanceNetwork voipNetwork = null;
    /// <summary>
    /// Makes sure only the first SVS response per room join is applied. OnRoomJoin clears it.
    /// </summary>
    private bool settingLoaded = false;



    public SmartFox sfs;
    /// <summary>
    /// Set during OnApplicationQuit so that OnConnectionLost ignores the disconnect that quitting
    /// causes.
    /// </summary>
    private bool shuttingDown = false;

    public Room myRoom;
    public int myID;
    public bool udpIntialized = false;
    /// <summary>
    /// Ids of remote users that already have a ConnectPlayer call from $Udp.au handling. The
    /// $Udp.au handler checks this list so each user is connected once, and OnUserExitRoom uses it
    /// to decide whether to disconnect a voice player.
    /// </summary>
    public List<int> voiceUsers = new List<int>();
    /// <summary>
    /// Filled from the daUID extension response.
    /// </summary>
    int droneAppID = -1;
    public Vector3 droneEditorPosition = Vector3.zero;
    public Vector3 droneEditorRotation = Vector3.zero;
    public static event Action<User> OnUserExit = (a) => { };
    public static event Action<User> OnUserEnter = (a) => { };
    public static event Action<bool> OnAdminUpate = (a) => { };
    public static event Action<ISFSObject> onHaptics = delegate { };
    public static event Action OnObserverVoiceChange = delegate { };
    public static bool observerVoice = true;
    public static event Action OnLeftPilotDummy = delegate { };
    public static int LeftPilotDummy;
    public static event Action Onstoragedetails = delegate { };
    public static ISFSObject storageSFSO;
    public static event Action OnExtraSettingsUpdate = () => { };
    public static ISFSObject extraSettingsSFSO;
    public static event Action OnBoundarySettingsUpdate = () => { };
    public static ISFSObject boundarySFSO;
    public static event Action AlertsUpdate = () => { };
    public static ISFSObject alertSFSO;
    public static event Action previewUpdate = delegate { };
    public static ISFSObject previewSFSO;
    public static event Action scanSettingsUpdate = delegate { };
    public static bool videoPublished = true;
    public bool recordingObserver = false;

    private int poolRoomId;
    private int recordRoomId;
    private float prevUPONGTime = 0;
    public static event Action OnsectorPanel = () => { };
    public static event Action OnMapReady = () => { };
    /// <summary>
    /// Becomes true on the first $Unity.PING. From then on, Update compares lastServerPing with
    /// Time.time to detect a dead connection.
    /// </summary>
    public bool serverPingTest = false;
    public float lastServerPing = 0;
    private float waitingTime = 0;
    /// <summary>
    /// Counts 15-second windows with no PING. Update clears it only once it passes 3; a PING
    /// arriving does not clear it.
    /// </summary>
    private int reconnectCount = 0;
    private bool isRoomJoined = false;
    /// <summary>
    /// Seconds since the room was joined, added up in Update only while myRoom is set.
    /// SendAudioData sends nothing until it reaches 1.
    /// </summary>
    public float roomJoinTime = 0;
    public bool groundAltitudeActive = false;
    /// <summary>
    /// Filled from the takeofflocationaltInFeet room variable, which is read as an int.
    /// groundAltitudeActive becomes true the first time a value arrives.
    /// </summary>
    public float groundAltitude = 0;
    public ISFSObject gameState;
    public double current_longitude;
    public double current_latitude;
    public float current_altitude;
    public float current_tilt;
    public float current_yaw;
    public bool isTakeOff = false;
    public bool isControlsEnabled = false;
    public bool IsCockpit = false;
    public static bool adminUser = false;
    public bool isFullCommands = false;
    /// <summary>
    /// Counts room joins. OnRoomJoin raises onSFSConnect only from the second join on, so
    /// reconnects are signalled and the first join is not.
    /// </summary>
    int connectCount = 0;
    public bool loginClicked = false;
    private CodecSettings codecSettings;
    /// <summary>
    /// isRefPointSet, refLongitude and refLatitude come from the refpoint room variable in
    /// RefPoint. Coordinates are read only when its status is 1.
    /// </summary>
    public bool isRefPointSet;
    public double refLongitude;
    public double refLatitude;
    float sendTime;
    private float sendEditorDataTime;
    public static event Action<ISFSObject> OnPresetState = (a) => { };
    public static event Action OnCompassLag = () => { };
    public static event Action OnUnitsChanged = () => { };
    public static event Action<ISFSObject> OnMixerChat = (a) => { };
    public static event Action<int> OnRingPassed = (a) => { };
    public static event Action<ISFSArray, float> leftHandHaptics = delegate { };
    public static event Action<ISFSArray, float> rightHandHaptics = delegate { };
    public static event Action<ISFSArray, float> leftHandHapticsBuzz = delegate { };
    public static event Action<ISFSArray, float> rightHandHapticsBuzz = delegate { };

    public event DroneAltitude droneAltitude;
    public event DroneRotation droneRotation;
    public static event Action<float, int> droneSpeed;
    public event UpdateTime updateTime;
    public event UpdateMapPosition updateMapPosition;
    public event UpdateMapPosition updateMapPositionFollower;
    public event TwitchPowerUp twitchPowerUp;
    public event DroneIntDelegate zoomLevel;
    public event DroneIntDelegate mapTourismButtonClick;
    public event SFSDelegate updateShoot;
    public event SFSDelegate updateARHealth;
    public event SFSDelegate updateSelectedWeapon;
    public event SFSDelegate energyBallUpdate;
    public event SFSDelegate updateDroneState;
    public event SFSDelegate presetChange;
    public event SFSDelegate inputDiskUpdate;
    public event SFSDelegate moveSliderUpdate;
    public event SFSDelegate onControlStatus;
    public event SFSDelegate onLeaderBoardStatus;
    public event SFSDelegate onEndMission;
    public event SFSDelegate onChangeMap;
    public event SFSDelegate onMouseUpdate;
    public event SFSDelegate onCrosshairUpdate;
    public event SFSDelegate onCrosshairUpdate2d;
    public event SFSDelegate onAudienceResponce;
    public event SFSDelegate TourismCocktimer;
    public static event SFSDelegate onChangeMapSize;
    public event DroneDelegate nextClick;
    public event DroneDelegate onTakeOffFailed;
    public event DroneDelegate onStartMission;
    public event DroneDelegate onFullCommands;
    public event DroneDelegate onUpdateNames;
    public event DroneDelegate OnTourismAudineceStart;
    public event DroneDelegate onPlaceDetailClose;

	/// <summary>
	/// Builds the three dispatch dictionaries before any connection exists, since every event
	/// handler indexes into them. It also hooks Application.wantsToQuit so that quit requests go
	/// through WantsToQuit.
	/// </summary>
	void Awake()
	{

		instance = this;
		Debug.Log("smartfox manager");
        InitRoomVarDic();
        InitExtensionDic();
        InitPulicDic();
		Application.wantsToQuit += WantsToQuit;
    }
    void Start()
    {
    }
    /// <summary>
    /// Public wrappers that let other classes raise onLeftUserUpdate and onRightUserUpdate. C# lets
    /// only the declaring class raise an event.
    /// </summary>
    public void LeftUserUpdate(int sId,string userName,int avatarId)
    {
        onLeftUserUpdate(sId, userName, avatarId);
    }
    public void RightUserUpdate(int sId, string userName, int avatarId)
    {
        onRightUserUpdate(sId, userName, avatarId);
    }
    /// <summary>
    /// Sets loginClicked, which Relogin requires. The Update watchdog also calls Relogin, so it can
    /// act only after this first manual login.
    /// </summary>
    public void OnLoginButtonClick()
    {
        loginClicked = true;
        Relogin();
    }
    /// <summary>
    /// Starts a new session from scratch: it discards the room, detaches the old client's
    /// listeners, creates a new SmartFox client, registers every handler and connects. The outcome
    /// arrives in OnConnection.
    /// </summary>
    public void Relogin()
    {
        if (!loginClicked)
        {
            return;
        }
        myRoom = null;
        Debug.Log("Relogin");
        // Removing the old client's listeners stops a late event from that client from reaching
        // these handlers during the new session.
        if (sfs != null)
            sfs.RemoveAllEventListeners();
        sfs = new SmartFox();
        // Thread-safe mode queues events until ProcessEvents is called, which Update does every
        // frame. Handlers therefore run on Unity's main thread and can touch scene objects.
        sfs.ThreadSafeMode = true;
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.UDP_INIT, OnUDPInit);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, onUserVarsUpdate);
		sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, onRoomVarsUpdate);
        ConfigData cfg = new ConfigData();
        cfg.Host = DroneSettings.host;
        cfg.Port = TcpPort;
        cfg.Zone = Zone;

        // The simulator uses the "Simulator" zone. Login picks its zone from droneType instead of
        // IsSimulatorMode.
        if (DroneSettings.IsSimulatorMode())
        {
            cfg.Zone = "Simulator";
        }
        Debug.Log("host " + cfg.Host);
        Debug.Log("zone " + cfg.Zone);
        Debug.Log("port " + cfg.Port.ToString());
        sfs.Connect(cfg);
    }
    void OnConnection(BaseEvent evt)
	{
		Debug.Log ("OnConnection ");
		// On success it logs in right away. On failure it only logs; nothing here retries.
		if ((bool)evt.Params ["success"]) {
			Debug.Log ("SFS2X API version: " + sfs.Version);
			Debug.Log ("Connection mode is: " + sfs.ConnectionMode);

			// Log in
			Login ();
		} else {
			Debug.Log ("Connection failed; is the server running at all?");

		}
	}
	/// <summary>
	/// Sends the login parameters built from DroneSettings with empty user name and password, so
	/// the server works from the passcode and the other fields.
	/// </summary>
	void Login()
	{
        ISFSObject sfso = new SFSObject();
        sfso.PutUtfString("passcode", DroneSettings.passcodeStr);
        // The two flags are inverted relative to their names. A main pilot in a two-seat session
        // sends is_single_player 0 and is_right_seat 0. A right-seat pilot alone sends 1 and 1.
        sfso.PutInt("is_single_player", DroneSettings.twoseatForServer ? 0 : 1);
        sfso.PutInt("is_right_seat", (DroneSettings.isMainPilot ) ? 0 : 1);
        sfso.PutInt("is_observer", (DroneSettings.isObserver) ? 1 : 0);
        sfso.PutInt("audio", 1);
        sfso.PutInt("avatar", 1);
        sfso.PutInt("controls", 1);
        sfso.PutInt("telemetry", 1);
        sfso.PutUtfString("client_ip", DroneSettings.ip);
        sfso.PutUtfString("region_ip", DroneSettings.videoServer);
        sfso.PutDouble("lat", DroneSettings.latitude);
        sfso.PutDouble("lng", DroneSettings.longitude);
        sfso.PutUtfString("rjak", DroneSettings.roomJoinAccessKey);
        // The zone is chosen from droneType here, while Relogin's connection config uses
        // IsSimulatorMode.
        if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
		{
			sfs.Send (new LoginRequest ("", "", "Simulator", sfso));
		}
		else {
			sfs.Send (new LoginRequest ("", "", "Drone", sfso));
		}

	}
	/// <summary>
	/// Runs one second after login. It publishes this client's "us" user variable (seat, avatar,
	/// pilot id, name and voice codec) and, for non-observers, "vp", then asks to join the room.
	/// Because the variables are sent before the join request, other clients' OnUserEnterRoom and
	/// OnRoomJoin can read "us" for this user.
	/// </summary>
	IEnumerator waitForConnection()
	{
		yield return new WaitForSeconds(1);
		ISFSObject sfso = new SFSObject();
        sfso.PutInt("sid", sfs.MySelf.Id);
        sfso.PutBool("ob", DroneSettings.isObserver);
        sfso.PutBool("isLeft", DroneSettings.seatPlace == SeatPlace.LEFT);
        sfso.PutInt("avatarId", DroneSettings.AvatarId);        
        sfso.PutInt("pilotId", DroneSettings.pilotId);
        sfso.PutUtfString("name", DroneSettings.pilotName);
        // Remote clients build their CodecSettings from these three fields in OnUserEnterRoom.
        // Without a voice network, placeholder values of 1 are sent instead.
        if (voipNetwork != null)
        {
            var codecSettings = voipNetwork.CodecSettings;
            sfso.PutByte("Codec", (byte)codecSettings.Codec);
            sfso.PutInt("FrameSize", (int)codecSettings.FrameSize);
            sfso.PutInt("SampleRate", codecSettings.SampleRate);
        }
        else
        {
            sfso.PutByte("Codec", (byte)1);
            sfso.PutInt("FrameSize", 1);
            sfso.PutInt("SampleRate", 1);
        }
        UserVariable userVariable = new SFSUserVariable("us", sfso);
		sfs.MySelf.SetVariable (userVariable);

        if (!DroneSettings.isObserver)
        {
            UserVariable userVariableVp = new SFSUserVariable("vp", DroneSettings.localUserVideoPart);
            sfs.MySelf.SetVariable(userVariableVp);

        }

        // One request carries every variable set locally on MySelf above.
        sfs.Send(new SetUserVariablesRequest(sfs.MySelf.GetVariables ()));


        // The result arrives in OnRoomJoin or OnRoomJoinError.
        sfs.Send(new JoinRoomRequest(DroneSettings.roomID));
		Debug.Log ("Room join request");


    }



    /// <summary>
    /// Copies the server-assigned id into DissonanceGlobals and myID before any voice traffic. It
    /// then starts the delayed variable/join coroutine and the UDP handshake side by side and
    /// raises onLogin before the room is joined. The UDP result arrives in OnUDPInit.
    /// </summary>
    void OnLogin(BaseEvent evt)
	{
        Debug.Log("property count  " + sfs.MySelf.Properties.Count);

        DissonanceGlobals.LocaluserID = sfs.MySelf.Id;
		myID = sfs.MySelf.Id;
		Debug.Log ("OnLogin ");
        StartCoroutine(waitForConnection());
        sfs.InitUDP(DroneSettings.host, 9936);
        onLogin();

	}


    /// <summary>
    /// Only records success in udpIntialized. A failed UDP init is logged; extension requests sent
    /// with useUdp true are still issued.
    /// </summary>
    private void OnUDPInit(BaseEvent evt)
    {
        Debug.Log("OnUDPInit");
        Debug.Log("success  " + evt.Params["success"]);
        if ((bool)evt.Params["success"])
        {
            udpIntialized = true;
        }
        else
        {
            Debug.Log("UDP init failed!");
        }
    }

    #region RoomVariableMethods
    /// <summary>
    /// Maps room-variable names to handlers that take no arguments and re-read the value from
    /// myRoom. This lets OnRoomJoin call the same handlers directly to load the values already
    /// present at join time. missionId and levelId share CheckMsetReady, so an update changing both
    /// runs it twice.
    /// </summary>
    void InitRoomVarDic()
    {
        roomVarsDic = new Dictionary<string, RoomVarsDelegate>();
        roomVarsDic["isCockpit"] = UpdateCockpit;
        roomVarsDic["control"] = UpdateUserControl;
        roomVarsDic["ctrRtmpUrl"] = ProcessctrRtmpUrl;
        roomVarsDic["pilot_observer_count"] = ProcessPilot_observer_count;
        roomVarsDic["missionId"] = CheckMsetReady;
        roomVarsDic["levelId"] = CheckMsetReady;
        roomVarsDic["refpoint"] = RefPoint;
        roomVarsDic["takeofflocationaltInFeet"] = GroundAltitude;
        roomVarsDic["gameState"] = GameStatusVar;
        roomVarsDic["dronefov"] = dronefov;
        roomVarsDic["scan_settings"] = scan_settings;
        roomVarsDic["boundary_settings"] = boundary_settings;
        roomVarsDic["extra_settings"] = extra_settings;
        roomVarsDic["activestreamsterio"] = ActiveStreamStereo;
        roomVarsDic["activestreamnormal"] = ActiveStreamNormal;
        roomVarsDic["activestream360"] = ActiveStream360;
        roomVarsDic["preview"] = PreviewImages;
        roomVarsDic["pilotsLeftAv"] = UpdateLeftUser;
        roomVarsDic["pilotsRightAv"] = UpdateRightUser;
        roomVarsDic["alertsstatus"] = alertsstatus;
        roomVarsDic["storagedetails"] = storagedetails;
        roomVarsDic["leftpilotavatar"] = leftpilotavatarDummy;
        roomVarsDic["psettings"] = PilotSettings;
        roomVarsDic["isGimbal"] = GimbalUpdate;
        roomVarsDic["left_seat_pilot_type"] = UpdateLeftSeatPilotType;
        roomVarsDic["right_seat_pilot_type"] = UpdateRightSeatPilotType;
    }
 
    /// <summary>
    /// An int of 1 turns the gimbal flag on; any other value turns it off. A missing variable
    /// leaves the flag unchanged.
    /// </summary>
    void GimbalUpdate()
    {
        RoomVariable varVal = myRoom.GetVariable("isGimbal");
        if (varVal != null)
        {
            DroneSettings.isGimbal = varVal.GetIntValue() == 1;
            Debug.Log("isGimbal " + DroneSettings.isGimbal);
        }
    }
    /// <summary>
    /// Acts only when "ov" differs from the cached observerVoice, so repeated identical updates do
    /// nothing. Public observers also have canSpeak and the mic icon updated, while
    /// OnObserverVoiceChange is raised for every user type.
    /// </summary>
    void PilotSettings()
    {
        Debug.Log("PilotSettings");
        RoomVariable varVal = myRoom.GetVariable("psettings");
        if (varVal != null)
        {
            bool value = varVal.GetSFSObjectValue().GetBool("ov");
            Debug.Log("PilotSettings observer voice" + value);
            if (observerVoice != value)
            {
                observerVoice = value;
                if (DroneSettings.userType == UserType.PUBLIC_OBSERVER)
                {
                    DroneSettings.canSpeak = observerVoice;
                    UIMic.UpdateMicIcon();
                }
                OnObserverVoiceChange();
            }
        }
    }
    /// <summary>
    /// Writes the current observerVoice into the psettings room variable. PilotSettings is the
    /// handler that reads this variable back on room updates.
    /// </summary>
    public void SendPilotSettings()
    {
        ISFSObject sfso = new SFSObject();
        sfso.PutBool("ov", observerVoice);        
        RoomVariable stateObject = new SFSRoomVariable("psettings", sfso);
        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { stateObject }));
    }
    /// <summary>
    /// The null-conditional call treats a missing variable as no update. UpdateUser picks the side
    /// from isLeft inside the object, not from the variable's name.
    /// </summary>
    void UpdateLeftUser()
    {
        Debug.Log("pilotsLeftAv");
        ISFSObject varVal = myRoom.GetVariable("pilotsLeftAv")?.GetSFSObjectValue();
        if (varVal != null)
        {
            Debug.Log("pilotsLeftAv ok");
            UpdateUser(varVal);
        }
    }
    void UpdateRightUser()
    {
        Debug.Log("pilotsRightAv");
        ISFSObject varVal = myRoom.GetVariable("pilotsRightAv")?.GetSFSObjectValue();
        if (varVal != null)
        {
            Debug.Log("pilotsRightAv "+varVal.ToJson());
            UpdateUser(varVal);        
        }
    }
    /// <summary>
    /// Only observers act on this variable. Others return before reading it.
    /// </summary>
    void leftpilotavatarDummy()
    {
        if (!DroneSettings.isObserver)
        {
            return;
        }
        RoomVariable varVal = myRoom.GetVariable("leftpilotavatar");
        if (varVal != null)
        {
            LeftPilotDummy = varVal.GetIntValue();
            LeftUserDummyUpdate();
        }
    }
    /// <summary>
    /// A value of 1 announces a left pilot with id -1, name "pilot" and avatar 0. Any other value
    /// removes the remote user with id -1, which undoes that announcement.
    /// </summary>
    void LeftUserDummyUpdate()
    {
        if (LeftPilotDummy == 1)
        {
            DroneSettings.leftPilotName = "pilot";
            onLeftUserUpdate(-1,DroneSettings.leftPilotName,0);
        }
        else
        {
            AvatarManager.Instance.RemoveRemoteUser(-1);

        }
    }
    /// <summary>
    /// storageSFSO is overwritten even when the variable is missing, but Onstoragedetails is raised
    /// only when an object is present.
    /// </summary>
    void storagedetails()
    {
        storageSFSO = myRoom.GetVariable("storagedetails")?.GetSFSObjectValue();
        if (storageSFSO != null)
        {
            Onstoragedetails();
        }
    }
    /// <summary>
    /// This handler and the next three cache the room object in a static field and then raise a
    /// parameterless event, so listeners read the static field. A missing variable leaves the
    /// previous cache in place and raises nothing.
    /// </summary>
    void extra_settings()
    {
        Debug.Log("Room variable extra_settings updated");
        RoomVariable varVal = myRoom.GetVariable("extra_settings");
        if (varVal != null)
        {
            extraSettingsSFSO = varVal.GetSFSObjectValue();
            OnExtraSettingsUpdate();
            Debug.Log("boundary_settings "+extraSettingsSFSO.ToJson());
        }
    }
    void boundary_settings()
    {
        Debug.Log("Room variable boundary_settings updated");
        RoomVariable varVal = myRoom.GetVariable("boundary_settings");
        if (varVal != null)
        {
            boundarySFSO = varVal.GetSFSObjectValue();
            OnBoundarySettingsUpdate();
        }
    }
    void alertsstatus()
    {

        RoomVariable varVal = myRoom.GetVariable("alertsstatus");
        if (varVal != null)
        {
            alertSFSO = varVal.GetSFSObjectValue();
            AlertsUpdate();
        }
    }
    void PreviewImages()
    {
        Debug.Log("preview");
        RoomVariable varVal = myRoom.GetVariable("preview");
        if (varVal != null)
        {
            previewSFSO = varVal.GetSFSObjectValue();
            previewUpdate();
        }
    }
    void ActiveStreamStereo()
    {        
        Debug.Log("check stereo");
     
    }
    /// <summary>
    /// Only an int of 1 counts as normal video. Each update then re-checks whether a replay room
    /// should take off automatically.
    /// </summary>
    void ActiveStreamNormal()
    {
        RoomVariable varVal = myRoom.GetVariable("activestreamnormal");
        if (varVal != null)
        {
            DroneSettings.isNormalVideo = varVal.GetIntValue()==1;
            Debug.Log("ActiveStreamNormal " + DroneSettings.isNormalVideo);
            CheckAutoTakeOff();
        }
    }
    /// <summary>
    /// Called from ActiveStreamNormal and from the READY response. In a replay room with normal
    /// video it sends "t1". Public messages come back to their sender too, which is why many
    /// handlers below compare sender.Id with MySelf.Id, so "t1" also reaches this client's
    /// TakeoffCommand.
    /// </summary>
    void CheckAutoTakeOff()
    {
        Debug.Log(readyStatus + "  CheckAutoTakeOff  " + DroneSettings.isNormalVideo);
        if (DroneSettings.isReplayRoom && DroneSettings.isNormalVideo)
        {
            SendCommand("t1");
            Debug.Log("Replay takeoff Steam :"+Time.time);
        }
    }
    void ActiveStream360()
    {
        RoomVariable varVal = myRoom.GetVariable("activestream360");
        if (varVal != null)
        {
            DroneSettings.is360Video = varVal.GetIntValue() == 1;
        }
    }
    /// <summary>
    /// Copies the scan settings object into ScanSettings statics and raises scanSettingsUpdate only
    /// when something changed.
    /// </summary>
    void scan_settings()
    {
        RoomVariable varVal = myRoom.GetVariable("scan_settings");
        if (varVal != null)
        {
            ISFSObject sfso = varVal.GetSFSObjectValue();
            if (sfso == null)
                return;
            int cf = sfso.GetInt("cf");
            int pf = sfso.GetInt("pf");
            int av = sfso.GetInt("av");
            int sp = sfso.GetInt("sp");
            int ais = sfso.GetInt("ais");
            int wpd = sfso.GetInt("wpd");
            string pmode = sfso.GetUtfString("pmode");
            int ev = sfso.GetInt("ev");
            int csd = sfso.GetInt("csd");
            // The mission id is applied before the pmode check, so it updates even when the object
            // has no pmode.
            MissionSelection.selectedMissionId = sfso.GetInt("mid");
            Debug.Log("Room variable scan_settings updated "+ MissionSelection.selectedMissionId);

            if (pmode == null)
                return;

            // Any single difference copies all nine values and raises the event once. For example,
            // if only ev changes from 0 to 1, all nine fields are rewritten and scanSettingsUpdate
            // fires once. Identical updates fire nothing.
            if (ScanSettings.photoformatindex != pf ||
                ScanSettings.photofreqval != cf ||
                ScanSettings.angularspeedval != av ||
                ScanSettings.scansettings_speed != sp ||
                ScanSettings.autoImageStart != ais ||
                ScanSettings.scansettings_wpd != wpd ||
                !ScanSettings.scansettings_pmode.Equals(pmode) ||
                ScanSettings.setting_ev!=ev||
                ScanSettings.setting_cameraHeading!=csd)
            {
                ScanSettings.photoformatindex = pf;
                ScanSettings.photofreqval = cf;
                ScanSettings.angularspeedval = av;
                ScanSettings.scansettings_speed = sp;
                ScanSettings.autoImageStart = ais;
                ScanSettings.scansettings_wpd = wpd;
                ScanSettings.scansettings_pmode = pmode;
                ScanSettings.setting_ev = ev;
                ScanSettings.setting_cameraHeading = csd;
                scanSettingsUpdate();
            }

        }
    }
    public void GroundAltitude()
    {
        RoomVariable varVal = myRoom.GetVariable("takeofflocationaltInFeet");
        if (varVal != null)
        {
            groundAltitude = varVal.GetIntValue();
            groundAltitudeActive = true;
        }
    }
    /// <summary>
    /// The four field-of-view values arrive as doubles and are narrowed to float. A variable that
    /// is missing or holds no object leaves the old values.
    /// </summary>
    void dronefov()
    {
        RoomVariable varVal = myRoom.GetVariable("dronefov");
        if (varVal != null)
        {
            ISFSObject sfso = varVal.GetSFSObjectValue();
            if (sfso == null)
                return;
            DroneSettings.hFOV = (float)sfso.GetDouble("fovh");
            DroneSettings.vFOV = (float)sfso.GetDouble("fovv");
            DroneSettings.hFOVZoom = (float)sfso.GetDouble("fovhzoom");
            DroneSettings.vFOVZoom = (float)sfso.GetDouble("fovvzoom");
            Debug.Log("FOV "+DroneSettings.hFOV+"  "+ DroneSettings.vFOV+" zoom "+ DroneSettings.hFOVZoom + " "+ DroneSettings.vFOVZoom);
        }
    }
    /// <summary>
    /// The video key works like a two-state switch: "publish" raises onVideoPublish and then sets
    /// videoPublished, so listeners see the old flag during the callback. "done" clears the flag
    /// first and then raises onVideoEnd. Any other value is ignored.
    /// </summary>
    void GameStatusVar()
    {
        RoomVariable varVal = myRoom.GetVariable("gameState");
        if (varVal != null)
        {
            ISFSObject sfso = varVal.GetSFSObjectValue();
            if (sfso == null)
                return;
            string stream = sfso.GetUtfString("video");
            Debug.Log("stream " + stream);
            if (stream == "publish")
            {
                onVideoPublish();
                videoPublished = true;
            }
            else if (stream == "done")
            {
                videoPublished = false;
                onVideoEnd();
            }

        }
    }
    /// <summary>
    /// Status 1 marks the reference point as set and reads its coordinates. Any other status clears
    /// isRefPointSet but keeps the last coordinates.
    /// </summary>
    void RefPoint()
    {
        Debug.Log("ref Point");
        RoomVariable varVal = myRoom.GetVariable("refpoint");
        if (varVal != null)
        {
            ISFSObject sfso = varVal.GetSFSObjectValue();
            isRefPointSet = sfso.GetInt("status") == 1;
            if (isRefPointSet)
            {
                refLongitude = sfso.GetDouble("lng");
                refLatitude = sfso.GetDouble("lat");
                Debug.Log("lng "+ refLongitude+" lat "+ refLatitude);
                
            }
        }
    }

    /// <summary>
    /// A missing variable counts as 0. For example, levelId 2 with missionId 5 sends
    /// $Unity.msetready for this room, while levelId 2 with missionId 0 raises OnReactivateMset
    /// instead.
    /// </summary>
    void CheckMsetReady()
    {
        RoomVariable varValLevelid = myRoom.GetVariable("levelId");
        RoomVariable varValMissionid = myRoom.GetVariable("missionId");
        int levelid = 0;
        int missionid = 0;
        if (varValMissionid != null)
        {
            missionid = varValMissionid.GetIntValue();
        }
        if (varValLevelid != null)
        {
            levelid = varValLevelid.GetIntValue();
        }

        if (levelid > 0 && missionid > 0)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutInt("rId", DroneSettings.roomID);
            SendExtentionResponce("$Unity.msetready", sfso, false);
            Debug.Log("msetready sending");
        }
        else
        {
            Debug.Log("mset reactivate");
            OnReactivateMset();

        }
    }

    void onRoomVarsUpdate(BaseEvent evt)
	{
        // Updates before a room is joined are dropped. OnRoomJoin reads the initial values itself.
        if (myRoom == null)
            return;

        // The Network singletons see every update before the handlers here run.
        Network.NetworkVariables.Instance.ProcessVars(evt);
        Network.NetworkManager.Instance.ProcessVars(evt);
        ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
        // Each changed name runs its dictionary handler if one exists. Names without a handler are
        // only logged.
        foreach (string i in changedVars)
        {
            if (roomVarsDic.ContainsKey(i))
            {
                roomVarsDic[i]();
            }
            Debug.Log(" changed room var " + i);
        }

        // hstream_res and isFullCommands are handled outside the dictionary.
        if (changedVars.Contains("hstream_res"))
        {
            ReadStreamRes();
        }
        if (changedVars.Contains("isFullCommands"))
        {
            RoomVariable varVal = myRoom.GetVariable("isFullCommands");
            if (varVal != null)
            {
                isFullCommands = varVal.GetIntValue() == 1;
                // Here onFullCommands fires on every change, whatever the value. OnRoomJoin
                // instead raises onControlStatus only when the value is 1.
                if (onFullCommands != null)
                {
                    onFullCommands();
                }
            }

        }
    }
    /// <summary>
    /// Only the left-seat client applies the left-seat type, and it reads the variable through
    /// NetworkManager rather than myRoom. UpdateRightSeatPilotType does the same for the right
    /// seat.
    /// </summary>
    void UpdateLeftSeatPilotType()
    {
        if (DroneSettings.seatPlace == SeatPlace.LEFT)
        {
            RoomVariable varVal = Network.NetworkManager.Instance.GetRoomVariable("left_seat_pilot_type");
            if (varVal != null)
            {
                string type = varVal.GetStringValue();
                SetPilotType(type);
                Debug.Log("left pilot type " + type);
            }
        }
    }
    void UpdateRightSeatPilotType()
    {
        if (DroneSettings.seatPlace == SeatPlace.RIGHT)
        {
            RoomVariable varVal = Network.NetworkManager.Instance.GetRoomVariable("right_seat_pilot_type");
            if (varVal != null)
            {
                string type = varVal.GetStringValue();
                SetPilotType(type);
                Debug.Log("right pilot type " + type);
            }
        }
    }
    /// <summary>
    /// Maps a seat type string onto DroneSettings flags. "pilot" also makes this client main pilot
    /// with control and moves it to the left seat; "copilot" moves it to the right seat; "camera"
    /// and "observer" only set the type and observer flag. Unknown strings change nothing.
    /// </summary>
    void SetPilotType(string type)
    {
        Debug.Log("pilot type " + type);
        switch (type)
        {
            case "pilot":
                DroneSettings.userType = UserType.PILOT;
                DroneSettings.isMainPilot = true;
                DroneSettings.canControl = true;
                DroneSettings.isObserver = false;
                DroneSettings.seatPlace = SeatPlace.LEFT;
                break;
            case "copilot":
                DroneSettings.userType = UserType.COPILOT;
                DroneSettings.isObserver = false;
                DroneSettings.seatPlace = SeatPlace.RIGHT;
                break;
            case "camera":
                DroneSettings.userType = UserType.CAMERA_OBSERVER;
                DroneSettings.isObserver = false;
                break;
            case "observer":
                DroneSettings.userType = UserType.OBSERVER;
                DroneSettings.isObserver = true;
                break;
        }
    }
    /// <summary>
    /// Reads the stream width and height into DroneSettings. A missing variable leaves the previous
    /// size.
    /// </summary>
    void ReadStreamRes()
    {
        ISFSObject sfso = myRoom.GetVariable("hstream_res")?.GetSFSObjectValue();
        if (sfso != null)
        {
            DroneSettings.videoWidth = sfso.GetInt("w");
            DroneSettings.videoHeight = sfso.GetInt("h");
            Debug.Log("ReadStreamRes "+DroneSettings.videoWidth+"  "+DroneSettings.videoHeight);
        }
    }
    /// <summary>
    /// The event is raised before DroneSettings.publicObserverCount is updated, so a listener that
    /// reads the setting sees the previous count.
    /// </summary>
    void ProcessPilot_observer_count()
    {
        RoomVariable varVal = myRoom.GetVariable("pilot_observer_count");
        if (varVal != null)
        {
            int count = varVal.GetIntValue();
            UpdatePublicObserverCount(count);
            DroneSettings.publicObserverCount=count;
        }
    }
    /// <summary>
    /// Applies the same publish/done rules as GameStatusVar, but to a plain string room variable.
    /// </summary>
    void ProcessctrRtmpUrl()
    {
        RoomVariable varVal = myRoom.GetVariable("ctrRtmpUrl");
        if (varVal != null)
        {
            string stream = varVal.GetStringValue();
            Debug.Log("stream " + stream);
            if (stream == "publish")
            {
                onVideoPublish();
                videoPublished = true;
            }
            else if (stream == "done")
            {
                videoPublished = false;
                onVideoEnd();
            }

        }
    }

    /// <summary>
    /// Only the main pilot may set control. leftControl true writes 0 (left seat controls) and
    /// false writes 1. OnRoomJoin passes DroneSettings.canControl here.
    /// </summary>
    public void ChangeUserControl(bool leftControl)
    {
        if (DroneSettings.isMainPilot)
        {
            DroneSettings.userControl = leftControl ? 0 : 1;
            RoomVariable stateObject = new SFSRoomVariable("control", DroneSettings.userControl);
            sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { stateObject }));
        }

    }
    /// <summary>
    /// Seat presence flags. OnRoomJoin sets the seat to 1 and OnApplicationQuit sets it back to 0.
    /// </summary>
    public void SetLeftUserStatus(int value)
    {
        RoomVariable stateObject = new SFSRoomVariable("leftpilotstatus", value);
        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { stateObject }));
    }
    public void SetRighttUserStatus(int value)
    {
        RoomVariable stateObject = new SFSRoomVariable("rightpilotstatus", value);
        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { stateObject }));
    }
    /// <summary>
    /// Control value 0 belongs to the left seat and 1 to the right. For example, value 1 on a
    /// RIGHT-seat client sets canControl true, and on a LEFT-seat client false. If the variable is
    /// missing, the last userControl is reused. The controlling client also reports whether a
    /// headset is present.
    /// </summary>
    public void UpdateUserControl()
    {
        RoomVariable varVal = myRoom.GetVariable("control");
        if (varVal != null)
        {
            DroneSettings.userControl = varVal.GetIntValue();
        }
        DroneSettings.canControl = false;
        if (DroneSettings.userControl == 0 && DroneSettings.seatPlace == SeatPlace.LEFT)
        {
            DroneSettings.canControl = true;
        }
        if (DroneSettings.userControl == 1 && DroneSettings.seatPlace == SeatPlace.RIGHT)
        {
            DroneSettings.canControl = true;
        }
        onControlChanged(DroneSettings.userControl);
        if (DroneSettings.canControl)
        {
            RoomVariable stateObject = new SFSRoomVariable("headSet", OVRTemp.isHmdPresent);
            NetworkManager.Instance.SendRoomVariable(stateObject);
        }
    }

    /// <summary>
    /// Reads isCockpit as a bool whenever that variable changes.
    /// </summary>
    void UpdateCockpit()
    {
        RoomVariable varVal = myRoom.GetVariable("isCockpit");
        IsCockpit = varVal.GetBoolValue();
        Debug.Log("UpdateCockpit IsCockpit" + IsCockpit);
    }
    /// <summary>
    /// Sends the state of bool when a pilot enters cockpit.
    /// </summary>
    /// <param name="isCockPit">If set to <c>true</c> is cock pit.</param>
    public void SendCockpitState(bool isCockPit)
    {
        Debug.Log("send  IsCockpit " + isCockPit);
        sfs.MySelf.PrivilegeId = 2;
        // Endsession calls this with false when a sim_end message arrives.
        SFSRoomVariable stateObject = new SFSRoomVariable("isCockpit", isCockPit);
        stateObject.IsPersistent = true;
        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { stateObject }));
    }

    void onUserVarsUpdate(BaseEvent evt)
    {
    }

    /// <summary>
    /// Drops the connection on a login error and logs every key in the event. No retry is started
    /// here.
    /// </summary>
    void OnLoginError(BaseEvent evt)
	{
		sfs.Disconnect ();
		Debug.Log ("OnLoginError " + (string)evt.Params ["errorMessage"]);
		foreach (string key in evt.Params.Keys) {
			Debug.Log ("key " + key);
		}
    }
    #endregion


    #region HapticsMessages

    /// <summary>
    /// Sends a right-hand sghaptics message with five zero values for both force feedback and buzz,
    /// each lasting 1.0. The sghaptics branch of OnPublicMessage decodes this format.
    /// </summary>
    public void SendHaptic()
    {
        ISFSObject sfso = new SFSObject();
        sfso.PutBool("isLeftHand", false);
        ISFSArray ffb = new SFSArray();
        for (int i = 0; i < 5; i++) ffb.AddInt(0);
        sfso.PutSFSArray("ffb", ffb);
        sfso.PutDouble("ffbDuration", 1.0);
        ISFSArray buzz = new SFSArray();
        for (int i = 0; i < 5; i++) buzz.AddInt(0);
        sfso.PutSFSArray("buzz", buzz);
        sfso.PutDouble("buzzDuration", 1.0);
        instance.SendPublicMessage("sghaptics", sfso);

    }
    #endregion

    #region Unityfu

    /// <summary>
    /// Runs the watchdog, pumps queued SmartFox events and advances roomJoinTime.
    /// </summary>
    void Update()
	{
        if (serverPingTest)
        {
            // After PINGs have started, 15 seconds without one counts as a lost server. The first
            // three such windows trigger a relogin; the fourth calls ResetAll.
            if (isRoomJoined && Time.time - lastServerPing > 15)
            {
                reconnectCount++;

                // For example, the fourth stale window raises the count to 4, which is above 3, so
                // the session is reset instead of relogging.
                if (reconnectCount > 3)
                {
                    reconnectCount = 0;
                    ResetAll();
                }
                else
                {
                    // Resetting lastServerPing gives the relogin another 15 seconds before the
                    // next count.
                    lastServerPing = Time.time;
                    Debug.Log("dissconnect detect");
                    onSFSDisconnect();
                    if (sfs != null && sfs.IsConnected)
                    {
                        Debug.Log("dissconnect login");
                    }
                    else
                    {
                        Debug.Log("dissconnect connect");
                    }
                    if (sfs != null)
                    {
                        sfs.Disconnect();
                    }
                    Relogin();
                }

            }
            else
            {
                waitingTime = 0;
            }
        }
        if (sfs != null)
        {
            // This is the only place queued events are dispatched. Without it, no handler in this
            // class would run.
            sfs.ProcessEvents();
        }

        if (myRoom == null)
        {
            return;
        }
        roomJoinTime += Time.deltaTime;
    }
	/// <summary>
	/// If ResetAll or CloseAPP has already marked connections closed and a client still exists, it
	/// clears this seat's status, disconnects and sets shuttingDown so the lost-connection handler
	/// stays quiet. Any remaining client is disconnected at the end.
	/// </summary>
	void OnApplicationQuit()
    {
        Debug.Log("OnApplication Quit smartfox");
        if (isAllConnectionCloded)
        {
            if (sfs != null)
            {
                if (!DroneSettings.isObserver)
                {
                    if (DroneSettings.seatPlace == SeatPlace.LEFT)
                    {
                        SetLeftUserStatus(0);
                    }
                    else if (DroneSettings.seatPlace == SeatPlace.RIGHT)
                    {
                        SetRighttUserStatus(0);
                    }
                }
                sfs.Disconnect();
                sfs = null;
            }
            shuttingDown = true;
            Debug.Log("Smartfox dissconnect");
        }
        if (sfs!=null)
        {
            sfs.Disconnect();
        }
    }
	#endregion

	#region  Drone commands
	/// <summary>
	/// Compass is truncated to an int, so 12.7 is sent as 12. Other clients apply these values in
	/// compass_lag.
	/// </summary>
	public void SendSetting (float compass, float videoLag,int altitude){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutDouble ("video_lag", (double)videoLag);
			sfso.PutInt ("compass", (int)compass);
            sfso.PutInt("arAlt",altitude);
            sfso.PutBool("units", DroneSettings.isMetricUnits);
            
            sfs.Send (new PublicMessageRequest ("compass_lag", sfso));
		}
	}
	/// <summary>
	/// A vertical tilt always carries pan 0. Receivers pass pt_vset to VoiceCommandsManager through
	/// Tilt.
	/// </summary>
	public void SendTilt(int value){

		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt("tilt",value);
            sfso.PutInt("pan", 0);
            sfs.Send (new PublicMessageRequest ("pt_vset", sfso));
		}
	}
	public void SendTiltH(int value){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt("pan",value);
			sfs.Send (new PublicMessageRequest ("pt_hset", sfso));
		}
	}
public void SendTiltReset(){
		if (myRoom != null) {
			sfs.Send (new PublicMessageRequest ("pt_reset"));
		}
}
	public void SendZoomReset(){
		if (myRoom != null) {
			sfs.Send (new PublicMessageRequest ("reset_zoom"));
		}
	}
  /// <summary>
  /// Zoom steps travel in "s". These and most senders below return silently while no room is
  /// joined.
  /// </summary>
  public void SendZoomIn1(int value){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt("s",value);
			sfs.Send (new PublicMessageRequest ("ZOOM_IN",sfso));
		}
  }
  public void SendZoomOut1(int value){
      if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt("s",value);
			sfs.Send (new PublicMessageRequest ("ZOOM_OUT",sfso));
		}
  }
	/// <summary>
	/// Other clients route this to ButtonManager in the "button" branch of OnPublicMessage.
	/// </summary>
	public void SendButttonStatus(int buttonId, int option)
	{
		ISFSObject sfso = new SFSObject();
		sfso.PutInt("id", buttonId);
		sfso.PutInt("op", option);
		sfs.Send(new PublicMessageRequest("button", sfso));
	}
	/// <summary>
	/// Sends the command as a bare public message name with no parameters.
	/// </summary>
	public void SendCommand(string command){
		if (myRoom != null) {
			sfs.Send (new PublicMessageRequest (command));
		}
	}
    /// <summary>
    /// Clamps joystick values to the range -100 to 100. For example, 150 becomes 100, -250 becomes
    /// -100, and 42 is unchanged.
    /// </summary>
    private int BoundValue(int val)
    {
        if (val < -100)
            return -100;
        if (val > 100)
            return 100;
        return val;
    }
    /// <summary>
    /// Packs the four stick values into a "multi" message after clamping each one.
    /// </summary>
    public void SendCommandMulti(int yaw,int move, int moveSide , int up)
	{
        // Camera observers may only yaw and move forward or back, so sideways and vertical input
        // are zeroed before sending.
        if (DroneSettings.userType == UserType.CAMERA_OBSERVER)
        {
            moveSide = 0;
            up = 0;
        }
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
            sfso.PutInt("yaw",BoundValue(yaw));
			// moveSide goes out as "pitch" and the negated move as "roll". For example, move 40
			// and moveSide -10 send roll -40 and pitch -10.
			sfso.PutInt("pitch",BoundValue(moveSide));
	        sfso.PutInt("roll",BoundValue(-move));
			sfso.PutInt("gaz",BoundValue(up));
            sfso.PutInt("ut", (int)DroneSettings.userType);
            // Goes through SendPublicMessage, which also checks the connection. Receivers handle
            // it in DroneCommandsMulti.
            SendPublicMessage("multi", sfso);
		}
	}
	/// <summary>
	/// Notifies the server extension first and then sends audienceStart, which other clients turn
	/// into OnTourismAudineceStart.
	/// </summary>
	public void SendAudienceStart(int roomid,int requestID){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
            sfso.PutInt("rId", roomid);
			sfso.PutInt("id",requestID);
			SendExtentionResponce ("$Unity.start_audience_feedback", sfso,false);

			sfs.Send (new PublicMessageRequest ("audienceStart"));
		}
	}
	/// <summary>
	/// These four send a public message that a matching branch of OnPublicMessage turns into an
	/// event on other clients. Each branch ignores this client's own copy, except that tmap still
	/// applies in replay rooms.
	/// </summary>
	public void SendTourismMapClick(int buttonId){
        if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt ("bId",buttonId);
			sfs.Send (new PublicMessageRequest ("tmap",sfso));
		}
	}
	public void SendPlaceDetailClose(){
		if (myRoom != null) {
			sfs.Send (new PublicMessageRequest ("placeClose"));
		}
	}
	public void SendHelpState(int active){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt ("active",active);
			sfs.Send (new PublicMessageRequest ("help",sfso));
		}
	}
	public void SendSoundLevel(int level){
		if (myRoom != null) {
			ISFSObject sfso = new SFSObject ();
			sfso.PutInt ("level",level);
			sfs.Send (new PublicMessageRequest ("sound",sfso));
		}
	}

	/// <summary>
	/// Encodes the value into the message name. For example, ("zoom", 3) sends "zoom:3".
	/// </summary>
	public void SendCommand(string command, int value){
		sfs.Send (new PublicMessageRequest (command+":"+value.ToString()));
	}
	public void PUNRoomCreated(){
		sfs.Send (new PublicMessageRequest ("AudioReset"));
	}

	/// <summary>
	/// Receivers, this client included, handle "t0" by clearing isTakeOff and calling
	/// InputCotrol.OnLand.
	/// </summary>
	public void SendLandCommand(){
		Debug.Log ("landing ");
		sfs.Send (new PublicMessageRequest ("t0"));
	}
    public void SendHomeCommand()
    {
        Debug.Log("landing ");
        sfs.Send(new PublicMessageRequest("nh_start"));
    }
    public void SendRecordCommand()
    {
        Debug.Log("record ");
        sfs.Send(new PublicMessageRequest("record"));
    }
    public void SendStopRecordCommand()
    {
        Debug.Log("stoprecord ");
        sfs.Send(new PublicMessageRequest("stoprecord"));
    }

	public void OnLogoutButtonClick()
	{
		if (sfs != null)
		{
			sfs.Disconnect();
		}
	}

	void OnDestroy()
	{
		Debug.Log("Destroy");
		
	}
	/// <summary>
	/// Returns "name" from the user's "us" variable, or an empty string when no room is joined, the
	/// user is not in it, or the variable is missing.
	/// </summary>
	public string GetUserName(int sfsId){
		if(myRoom!=null)
		{
			UserVariable userVar=myRoom.GetUserById(sfsId)?.GetVariable("us");
			if(userVar!=null)
			{
				return userVar.GetSFSObjectValue().GetUtfString("name");
			}
		}
		return "";
	}
	private void printUserMessage(User user, String message)
	{
	}
	/// <summary>
	/// Ignored while shutting down or quitting. Otherwise onSFSDisconnect is raised, and only a
	/// kick resets the whole session; other reasons start no reconnection here.
	/// </summary>
	void OnConnectionLost(BaseEvent evt)
	{
		Debug.Log("OnConnectionLost");
        if (shuttingDown  || isQuiting)
        {
            return;
        } 
        onSFSDisconnect();
        string reason = (string)evt.Params["reason"];
        Debug.Log("OnConnectionLost reason " + reason);
        if (reason == ClientDisconnectionReason.KICK)
        {
            ResetAll();
        }
	}
	/// <summary>
	/// StartCoroutine runs this up to the first yield straight away, so these handlers load their
	/// initial values in the same frame as the join. Only ctrRtmpUrl is read three seconds later.
	/// </summary>
	IEnumerator CheckRoomVariable()
	{
		GameStatusVar();
		storagedetails();
        boundary_settings();
        extra_settings();
        leftpilotavatarDummy();
        PilotSettings();
        UpdateLeftSeatPilotType();
        UpdateRightSeatPilotType();
        yield return new WaitForSeconds(3.0f);
        ProcessctrRtmpUrl();
    }
    /// <summary>
    /// Tells the replay service which flight to start. The response is not inspected, and the using
    /// block disposes the request once it completes.
    /// </summary>
    IEnumerator ReplayRoomVideoStart()
    {
        Debug.Log("Replay video Start:" + Time.time);
        using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("ReplayStart",DroneSettings.replayFlightId+"")))
        {
            // Request and wait for the desired page.
            yield return uwr.SendWebRequest();
        }
    }

    /// <summary>
    /// Wraps one event object in a one-element "events" array, the shape the "events" public
    /// message carries.
    /// </summary>
    public void SendSingleEvent(ISFSObject sfso)
    {
        ISFSObject sfoEvents = new SFSObject();
        ISFSArray data = new SFSArray();
        data.AddSFSObject(sfso);
        sfoEvents.PutSFSArray("events", data);
        instance.SendPublicMessage("events", sfoEvents);
    }
    /// <summary>
    /// Completes the join: it stores the room, requests server-side state, announces this seat,
    /// runs every room-variable handler once for the values already set, reads the users already
    /// present, asks for settings and finally signals a reconnect if this is not the first join.
    /// </summary>
    void OnRoomJoin(BaseEvent evt)
	{
        Debug.Log("OnRoomjoin");

        // Resetting the ping time here stops the watchdog from firing right after a rejoin.
        // Clearing settingLoaded lets the next SVS response apply again.
        lastServerPing = Time.time;
        connectCount+=1;
        isRoomJoined = true;
        settingLoaded = false;
        Room room = (Room)evt.Params["room"];
        myRoom = room;
        List<RoomVariable> varList = room.GetVariables();

        RoomVariable varVal = room.GetVariable("isCockpit");
		if (varVal != null)
		{
            IsCockpit = varVal.GetBoolValue();
            Debug.Log("Room IsCockpit" + IsCockpit);
        }
        // Game state is requested only in cockpit or replay rooms. The reply comes back as the
        // gameState extension command and is handled in GameState.
        if (IsCockpit || DroneSettings.isReplayRoom)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutInt("rId", DroneSettings.roomID);
            SendExtentionResponce("$Unity.gamestate", sfso, false);
            Debug.Log("gamestate req sent");
        }
        else
        {
            Debug.Log("IsCockpit no value  " + varList.Count);
        }

        // Asks the other side for the current UI state with an empty state string.
        ISFSObject req = new SFSObject();
        req.PutUtfString("id", "get_ui_state");
        req.PutUtfString("type", "update");
        req.PutUtfString("state", "");        
        SendSingleEvent(req);


        ChangeUserControl(DroneSettings.canControl);
        if (DroneSettings.isSector)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutInt("rId", DroneSettings.roomID);
            SendExtentionResponce("$Unity.sectorpanellist", sfso, false);
        }
		// Non-observers mark their seat as occupied. OnApplicationQuit clears it again.
		if (!DroneSettings.isObserver) {
			if (DroneSettings.seatPlace == SeatPlace.LEFT) {
				SetLeftUserStatus(1);
			}
			else if (DroneSettings.seatPlace == SeatPlace.RIGHT) {
				SetRighttUserStatus(1);
			}
		}

		// ROOM_VARIABLES_UPDATE reports only changes, so these handlers are called directly to
		// pick up values set before this client arrived.
		ReadStreamRes();
		scan_settings();
		UpdateUserControl();
        dronefov();
        GroundAltitude();

        ProcessPilot_observer_count();
    
        RefPoint();
        ActiveStreamStereo();
        PreviewImages();
        alertsstatus();
        GimbalUpdate();
        StartCoroutine(CheckRoomVariable());
        // Unlike the update path, a stored isFullCommands of 1 raises onControlStatus with {"s":
        // 1} here; a value of 0 raises nothing.
        RoomVariable fullCommandsVar = myRoom.GetVariable("isFullCommands");
        if (fullCommandsVar != null)
        {
            ISFSObject data = new SFSObject();
            data.PutInt("s", fullCommandsVar.GetIntValue());
            isFullCommands = fullCommandsVar.GetIntValue() == 1;
            if(isFullCommands && onControlStatus!=null )
            {
                onControlStatus.Invoke(data);
            }
            Debug.Log(" Room full commadnds  " + fullCommandsVar.GetIntValue());
        }


        // A replay room asks for the recorded flight, loads both seat avatars, treats the drone as
        // already airborne and starts the replay video.
        if (DroneSettings.isReplayRoom)
        {
            
            ISFSObject sfso = new SFSObject();
            sfso.PutInt("flightID", DroneSettings.replayFlightId);
            sfs.Send(new PublicMessageRequest("replayFlight", sfso));
            Debug.Log("replayFlight");
            UpdateLeftUser();
            UpdateRightUser();
            isTakeOff = true;
            StartCoroutine(ReplayRoomVideoStart());
            ActiveStreamNormal();
        }

        Debug.Log(" my id " + sfs.MySelf.Id);

		Debug.Log(" room users list " );
		#region userlist
		// Reads every other user's "us" variable. A user named "admin" only sets the admin flag.
		// Other users who are not observers fill the left or right pilot name and avatar according
		// to isLeft.
		foreach (User user in myRoom.UserList) {
			if (!user.IsItMe) {
				
					UserVariable userVariable =user.GetVariable("us");
					if (userVariable != null) {
						ISFSObject data = userVariable.GetSFSObjectValue ();

						bool public_observer = data.GetBool ("ob");
						Vector3 pilotPosition = Vector3.zero;
						string name = data.GetUtfString ("name");
						Debug.Log (user.Id.ToString () + " userName " + name);
						Debug.Log (user.Id.ToString () + " sfso " + data.ToJson ());
						if (name == "admin") {
							adminUser = true;
							OnAdminUpate (true);
						}
						else {
							if (!public_observer) {
								int avatarId = data.GetInt ("avatarId");
								if (data.GetBool ("isLeft")) {
									DroneSettings.leftPilotName = data.GetUtfString ("name");
									DroneSettings.leftPilotAvatarId = avatarId;
									DroneSettings.leftPilotId = data.GetInt ("pilotId");
									pilotPosition = new Vector3(-1, 0, 0);
									if (onLeftUserUpdate != null) {
										onLeftUserUpdate (user.Id, DroneSettings.leftPilotName, avatarId);
									}
								} else {
									DroneSettings.rightpilotName = data.GetUtfString ("name");
									DroneSettings.rightPilotAvatarId = avatarId;
									pilotPosition = new Vector3(1, 0, 0);
									if (onRightUserUpdate != null) {
										onRightUserUpdate (user.Id, DroneSettings.rightpilotName, avatarId);
									}
								}
								if (onUpdateNames!=null)
								{
									onUpdateNames();
								}
							}
                        }
					}
			}
		}

        #endregion
        // Asks for settings once the room state is loaded, then lets NetworkVariables read its own
        // variables.
        sfs.Send(new PublicMessageRequest("settings_request"));
        Network.NetworkVariables.Instance.ReadVars();
        // From the second join on, listeners learn that the session came back.
        if (connectCount > 1)
        {
            onSFSConnect();
        }
        StartCoroutine(SendVideoServerNotification(1));
	}
    /// <summary>
    /// Reports a connection to the video-server endpoint: status 1 after a room join and 0 from
    /// CloseAndExitApp. Errors are only logged.
    /// </summary>
    IEnumerator SendVideoServerNotification(int status)
    {

        using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("ConnectionCount", DroneSettings.videoServer + "&type=1&status=" + status)))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Error");
            }
        }        
    }
    void OnRoomJoinError(BaseEvent evt)
	{
		Debug.Log("Room join failed: " + (string)evt.Params["errorMessage"]);
	}
	//When a user enter room there left/right players nname will update only if user is pilot not not a public observer
	void UpdateUser(ISFSObject sfso){
        // The user id comes from "sid" inside the object, unlike OnUserEnterRoom, which uses
        // User.Id.
        int avatarId = sfso.GetInt ("avatarId");
		if(sfso.GetBool ("isLeft")){
			DroneSettings.leftPilotName = sfso.GetUtfString ("name");
			DroneSettings.leftPilotAvatarId = avatarId;
            if (onLeftUserUpdate != null)
            {
                onLeftUserUpdate(sfso.GetInt("sid"),DroneSettings.leftPilotName,avatarId);
            }
		}else{
			DroneSettings.rightpilotName = sfso.GetUtfString ("name");
			DroneSettings.rightPilotAvatarId = avatarId;
            if (onRightUserUpdate != null)
            {
                onRightUserUpdate(sfso.GetInt("sid"),DroneSettings.rightpilotName, avatarId);
            }
		}
        if (onUpdateNames != null)
        {
            onUpdateNames();
        }
    }
    /// <summary>
    /// Voice packets sent with SendAudioPrivate arrive as "audiop" and go to the voice network
    /// before the self-check. Other private messages from other users reach an empty
    /// printUserMessage.
    /// </summary>
    void OnPrivateMessage(BaseEvent evt)
	{
		User sender = (User)evt.Params["sender"];

		string message = (string)evt.Params["message"];
        if (message == "audiop")
        {
            SFSObject sfso = (SFSObject)evt.Params["data"];
            ByteArray da = sfso.GetByteArray("da");
            int eventCode = sfso.GetInt("code");
            int sfsUserId = sfso.GetInt("sfsUserId");
            voipNetwork.OnReceiveEvent(eventCode, da.Bytes, sfsUserId);

        }

        // Ignore messages sent by self
        if (sender.Id == sfs.MySelf.Id)
            return;

        printUserMessage(sender, message);
	}

	#endregion
	/// <summary>
	/// Commands found here end OnExtensionResponse processing, so they skip every branch below it.
	/// </summary>
	void InitExtensionDic()
	{
		extensionDic = new Dictionary<string,ExtensionDelegate>();
		extensionDic["mapready"] = MapReady;
		extensionDic["gameState"] = GameState;
        extensionDic["sectorPanel"] = sectorPanel;
    }
  public static ISFSObject sectorSFSO;
  /// <summary>
  /// Caches the sector panel list sent in reply to $Unity.sectorpanellist for other classes to
  /// read.
  /// </summary>
  void sectorPanel(BaseEvent evt)
	{
        sectorSFSO = (SFSObject)evt.Params["params"];
    }
	void MapReady(BaseEvent evt)
	{
		OnMapReady.Invoke();
	}
    /// <summary>
    /// Restores mission progress from the server's gameState reply.
    /// </summary>
    void GameState(BaseEvent evt)
    {
        gameState = (SFSObject)evt.Params["params"];
        if (gameState != null)
        {
            DroneMissionState droneMissionState = GameStateManager.instace.droneMissionState;
            if (gameState.ContainsKey("sm"))
            {
                MissionSelection.selectedObject = gameState.GetSFSObject("sm");
            }
            droneMissionState.RingsCollected = gameState.GetInt("rc");
            // The next ring is one past those collected. For example, rc 3 makes nextRingId 4.
            DroneSettings.nextRingId = droneMissionState.RingsCollected + 1;
            droneMissionState.shieldFrontValue = gameState.GetFloat("fs");
            droneMissionState.shieldBackValue = gameState.GetFloat("bs");
            droneMissionState.shieldLeftValue = gameState.GetFloat("ls");
            droneMissionState.shieldRightValue = gameState.GetFloat("rs");
            isControlsEnabled = gameState.GetBool("cmds");
            isTakeOff = gameState.GetBool("tf");
            // Destroyed AR object ids are appended, not replacing earlier entries, so a second
            // reply adds to the list again.
            int[] removedorobjs = gameState.GetIntArray("obsd");
            if (removedorobjs != null)
            {
                droneMissionState.arObjectDestroyed.AddRange(removedorobjs);
            }
            ISFSArray shots = gameState.GetSFSArray("ARS");
            // Shot records are read only once at least one ring has been collected.
            if (shots != null && droneMissionState.RingsCollected != 0)
            {
                for (int i = 0; i < shots.Size(); i++)
                {
                    ISFSObject data = shots.GetSFSObject(i);
                    droneMissionState.arObjects.Add(data.GetInt("aOID"), data.GetInt("aOSt"));
                }
            }

        }
    }

    public void SendPushToTalk()
    {
        SendPublicMessage("pushtotalk");
    }
    /// <summary>
    /// Returns while not in a room or not connected. The simulator targets myRoom explicitly;
    /// otherwise the request is left to the API's default room.
    /// </summary>
    public void SendPublicMessage(string msg)
    {
        if (myRoom == null || !sfs.IsConnected)
            return;
        if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            sfs.Send(new PublicMessageRequest(msg, null, myRoom));
        }
        else
        {
            sfs.Send(new PublicMessageRequest(msg));
        }
    }
    public void SendPublicMessage(string msg, ISFSObject sfso)
    {
        if (myRoom == null || !sfs.IsConnected)
            return;
        if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            sfs.Send(new PublicMessageRequest(msg, sfso, myRoom));
        }
        else
        {
            sfs.Send(new PublicMessageRequest(msg, sfso));
        }
    }

    /// <summary>
    /// In the simulator the request names myRoom; otherwise the room is null. useUdp true sends it
    /// over the UDP channel set up in OnLogin.
    /// </summary>
    public void SendExtentionResponce(string msg, ISFSObject sfso, bool useUdp)
    {
        if(DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            instance.sfs.Send(new ExtensionRequest(msg, sfso, myRoom, useUdp));
        }
        else
        {
            instance.sfs.Send(new ExtensionRequest(msg, sfso, null, useUdp));
        }
        
    }
    /// <summary>
    /// Handles server extension responses: heartbeat first, then the registered commands, then
    /// early-return commands, and then two separate if-else chains.
    /// </summary>
    void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];

        // PINGs are answered before the room check, so the heartbeat works even outside a room.
        // The first PING also switches on the watchdog in Update.
        if (cmd == "$Unity.PING")
        {
            ISFSObject data = new SFSObject();
            SendExtentionResponce("$Unity.PONG", data, false);
            serverPingTest = true;
            lastServerPing = Time.time;
            return;
        }
        else if (cmd == "$Udp.PING")
        {
            ISFSObject data = new SFSObject();
            SendExtentionResponce("$Udp.PONG", data, true);
            return;
        }

        // Any other command that arrives before a room is joined is logged as an error and
        // dropped.
        if (myRoom == null)
        {
            Debug.LogError("OnExtensionResponse" + cmd);
            return;
        }
        NetworkManager.Instance.ProcessExtension(evt);
        if (extensionDic.ContainsKey(cmd))
        {
            extensionDic[cmd](evt);
            return;
        }
        // Battery level for a room. If the data has no roomId, the current room is assumed.
        if (cmd == "bc" || cmd == "bc_hh")
        {
            ISFSObject sfso = (SFSObject)evt.Params["params"];
            int level = sfso.GetInt("p");
            int roomId = DroneSettings.roomID;
            if (sfso.ContainsKey("roomId"))
            {
                roomId = sfso.GetInt("roomId");
            }
            batteryLevel(level, roomId);
            return;
        }
        // Incoming voice: this client's own packets are skipped, and the first packet from each
        // other user sets up a voice player before the data is passed on.
        if (cmd == "$Udp.au")
        {
            ISFSObject sfso = (SFSObject)evt.Params["params"];
            ByteArray da = sfso.GetByteArray("da");
            int eventCode = sfso.GetInt("co");
            int sfsUserId = sfso.GetInt("uId");
            Vector3 pilotPosition = Vector3.zero;
            if (sfs.MySelf.Id == sfsUserId)
            {
                Debug.Log("au not required");
                return;
            }
            if (voipNetwork == null)
                return;
            if (!voiceUsers.Contains(sfsUserId))
            {
                UserVariable userVariable = myRoom.GetUserById(sfsUserId).GetVariable("us");
                if (userVariable != null)
                {
                    ISFSObject data = userVariable.GetSFSObjectValue();

                    bool public_observer = (data.GetBool("ob"));
                    // Admins and public observers are placed behind the listener at (0,0,-1),
                    // left-seat pilots at (-1,0,0) and right-seat pilots at (1,0,0). A user
                    // without "us" stays at the origin.
                    if ((data.GetUtfString("name") == "admin") || public_observer)
                    {
                        pilotPosition = new Vector3(0, 0, -1);
                    }
                    else
                    {
                        if (data.GetBool("isLeft"))
                        {
                            pilotPosition = new Vector3(-1, 0, 0);
                        }
                        else
                        {
                            pilotPosition = new Vector3(1, 0, 0);
                        }
                    }
                }
                // The codec comes from the sender's "c" byte, or 1 if absent. Frame size and
                // sample rate are copied from the local voice settings.
                int codec = 1;
                if (sfso.ContainsKey("c"))
                {
                    codec = sfso.GetByte("c");
                }
                CodecSettings codecSettings = new CodecSettings((Codec)codec, voipNetwork.CodecSettings.FrameSize, voipNetwork.CodecSettings.SampleRate);

                voipNetwork.ConnectPlayer(sfsUserId + "", codecSettings, pilotPosition);
                // Recording the id means ConnectPlayer is not called again on later packets from
                // this user.
                voiceUsers.Add(sfsUserId);
            }
            voipNetwork.OnReceiveEvent(eventCode, da.Bytes, sfsUserId);
            return;
        }
        // Avatar packets are forwarded to the peer manager when one exists; otherwise they are
        // dropped.
        if (cmd == "$Udp.av")
        {
            ISFSObject sfso = (SFSObject)evt.Params["params"];
            if (AvatarDataSender.Instance.p2pManager != null)
            {
                AvatarDataSender.Instance.p2pManager.GetRemotePackets(sfso);
            }

            return;
        }
        if (cmd == "daUID")
        {
            ISFSObject sfso = (SFSObject)evt.Params["params"];
            int appUserId = sfso.GetInt("droneAppUserId");
            droneAppID = appUserId;
            Debug.Log(" daUID " + appUserId);
            return;
        }
        // First chain: every branch reads "params". CMT and RET are also handled as public
        // messages further down.
        if (cmd == "CMT")
        {
            Debug.Log("ex CMT");
            SFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintLiveMessage(data.GetUtfString("from"), data.GetUtfString("message"));
            }
        }
        else if (cmd == "TRET")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            if (twitchPowerUp != null)
            {
                twitchPowerUp(data);
            }
        }
        else if (cmd == "TFB")
        {
            SFSObject data = (SFSObject)evt.Params["params"];

        }
        else if (cmd == "AUDFB")
        {
            Debug.Log("AUDFB facebook");
            SFSObject data = (SFSObject)evt.Params["params"];
            if (onAudienceResponce!=null)
            {
                onAudienceResponce(data);
            }

        }
        else if (cmd == "tourcocktimer")
        {
            SFSObject data = (SFSObject)evt.Params["params"];

            Debug.Log("tourcocktimer");
            if (TourismCocktimer != null)
            {
                TourismCocktimer(data);
            }

        }
        else if (cmd == "RET")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintReaction(data);
            }
            Debug.Log(" angry  " + data.GetInt("reactions_angry"));
        }
        else if (cmd == "xy")
        {
            SFSObject xydata = (SFSObject)evt.Params["params"];
            current_longitude = xydata.GetDouble("lng");
            current_latitude = xydata.GetDouble("lat");
            double alt = xydata.GetDouble("alt");
            int roomId = xydata.GetInt("rId");
            // A NaN coordinate stops the update before altitude and events, though the NaN has
            // already been stored in current_longitude or current_latitude.
            if (double.IsNaN(current_longitude) || double.IsNaN(current_latitude))
            {
                return;
            }
            // 3.28084 is feet per metre, so an altitude of 100 becomes about 328.08.
            current_altitude = (float)alt * 3.28084f;
            if (updateMapPosition != null)
            {
                updateMapPosition(current_longitude, current_latitude, current_altitude, roomId);
            }
            // Altitude listeners are skipped in discovery mode; map listeners are not.
            if (!GameStateManager.IsDiscoveryMode && droneAltitude != null)
            {
                droneAltitude(current_altitude);
            }

        }
        else if (cmd == "p_xy")
        {
            // Raises onRemoteDroneUpdate once for each entry in pilot_xy.
            SFSObject data = (SFSObject)evt.Params["params"];
            ISFSArray pilots = data.GetSFSArray("pilot_xy");
            if (onRemoteDroneUpdate != null)
            {
                for (int i = 0; i < pilots.Size(); i++)
                {
                    onRemoteDroneUpdate(pilots.GetSFSObject(i));
                }
            }
        }
        else if (cmd == "s_xyz")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            float speed = (float)data.GetDouble("sD");
            int roomId = DroneSettings.roomID;
            if (data.ContainsKey("roomId"))
            {
                roomId = data.GetInt("roomId");
            }
            if (droneSpeed != null)
            {
                droneSpeed(speed, roomId);
            }
        }

        // Second chain: commands handled by the first chain also reach this point but match none
        // of these names.
        if (cmd == "timer")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            int timeInSec = data.GetInt("seconds");
            // Negative timers are shown as zero. For example, -5 is reported as 0.
            if (timeInSec <= 0)
            {
                timeInSec = 0;
            }
            if (updateTime != null)
            {
                updateTime(timeInSec);
            }
        }
        else if ((cmd == "SVS") && (!settingLoaded))
        {
            settingLoaded = true;
            Debug.Log("SVS  ");
            SFSObject data = (SFSObject)evt.Params["params"];
            roomSettings = data;
            
            Debug.Log("AR Light: " + roomSettings.GetDouble("brightness_level") +"    "+ roomSettings.GetDouble("angle_above_horizon") + "   "+roomSettings.GetDouble("angle_from_north"));
            // video_lag_time is read after vlt, so it wins when both are present. Either value has
            // a floor of 0.1; for example, 0.04 becomes 0.1.
            if (data.ContainsKey("vlt"))
            {
                DroneSettings.videoLag = (float)data.GetDouble("vlt");
                if (DroneSettings.videoLag < 0.1f)
                {
                    DroneSettings.videoLag = 0.1f;
                }
            }
            if (data.ContainsKey("video_lag_time"))
            {
                DroneSettings.videoLag = (float)data.GetDouble("video_lag_time");
                if (DroneSettings.videoLag < 0.1f)
                {
                    DroneSettings.videoLag = 0.1f;
                }
            }
            if (data.ContainsKey("stream_delay"))
            {
                DroneSettings.stream_delay = data.GetInt("stream_delay");
            }
            if (data.ContainsKey("auto_repair_shields_seconds"))
            {
                DroneSettings.auto_repair_shields_seconds = (float)data.GetDouble("auto_repair_shields_seconds");
                Debug.Log("auto_repair_shields_seconds " + DroneSettings.auto_repair_shields_seconds);

            }
            if (data.ContainsKey("attack_cooldown_time"))
            {
                DroneSettings.attack_cooldown_time = (float)data.GetDouble("attack_cooldown_time");
                Debug.Log("attack_cooldown_time " + DroneSettings.attack_cooldown_time);
            }
            if (data.ContainsKey("FPZoomLevel"))
            {
                DroneSettings.FPZoomLevel = (float)data.GetDouble("FPZoomLevel");
                Debug.Log("FPZoomLevel " + DroneSettings.FPZoomLevel);
            }

        }
        else if (cmd == "NOTREADY")
        {
            readyStatus = false;
            OnReactivateMset();
        }
        else if (cmd == "READY")
        {
            readyStatus = true;
            Debug.Log("ready now");
            CheckAutoTakeOff();
            if (onStartMission != null)
            {
                onStartMission();
            }
        }

    }

    /// <summary>
    /// Maps public message names to handlers. Several names share one handler: endsession and
    /// sessionend, pt_cur and pt_cur_hh, bc and bc_hh. OnPublicMessage dispatches through this
    /// table before its own if-else chain, so a name found in both places runs both.
    /// </summary>
    void InitPulicDic()
    {
        publicDic = new Dictionary<string, PublicMessageDelegate>();
        publicDic["endsession"] = sessionend;
        publicDic["sessionstart"] = sessionstart;
        publicDic["sessionend"] = sessionend;
        publicDic["chatchannel"] = chatchannel;
        publicDic["emission"] = emission;
        publicDic["mixer_chat"] = MixerChat;
        publicDic["ring_pass"] = ring_pass;
        publicDic["multi"] = DroneCommandsMulti;
        publicDic["compass_lag"] = compass_lag;
        publicDic["follower_compass"] = follower_compass;
        publicDic["presetTab"] = PresetTab;
        publicDic["pt_cur"] = pt_cur;
        publicDic["pt_cur_hh"] = pt_cur;
        publicDic["bc"] = battery;
        publicDic["bc_hh"] = battery;
        publicDic["pt_vset"] = Tilt;
        publicDic["pt_hset"] = TiltH;

        publicDic["AddMarker"] = sfsPublicMessages.OnAddObject;
        publicDic["RemoveMarker"] = sfsPublicMessages.OnRemoveObject;
        publicDic["AddMarkerRequest"] = sfsPublicMessages.OnAddRequest;
        publicDic["RemoveMarkerRequest"] = sfsPublicMessages.OnRemoveRequest;
        publicDic["MarkerSelect"] = sfsPublicMessages.OnARMarkerSelected;
        publicDic["dest_reached"] = sfsPublicMessages.AutoFlyDestinationReached;        
        publicDic["dest_points"] = sfsPublicMessages.OnAutoFlyOnStart;
        publicDic["dest_cancel"] = sfsPublicMessages.OnAutoFlyCancel;
        publicDic["AllMarkers"] = sfsPublicMessages.OnAllMarkers;
        publicDic["recording_status"] = sfsPublicMessages.OnRecordVideoStatus;
        publicDic["startscan"] = sfsPublicMessages.OnStartScan;
        publicDic["stopscan"] = sfsPublicMessages.OnStopScan;
        publicDic["shoot_photo"] = sfsPublicMessages.OnShootPhoto;
        publicDic["camera_interval"] = sfsPublicMessages.OnShootPhotoMulti;
        publicDic["media_card"] = sfsPublicMessages.media_card;
        publicDic["refPoint"] = sfsPublicMessages.OnRefPointSet;
        publicDic["refPointRemoved"] = sfsPublicMessages.OnRefPointRemoved;
        publicDic["missionload"] = sfsPublicMessages.OnMissionLoad;
        publicDic["gps_lla_hh"] = OnGimbalGPS;
        publicDic["circle_radius"] = sfsPublicMessages.RecevieRadiusUpdate;
        publicDic["locAdres"] = sfsPublicMessages.ScreenAdress;
        publicDic["ScreenLock"] = sfsPublicMessages.ScreenLock;
        publicDic["scansetsync"] = sfsPublicMessages.ScanSettingsSync;
        publicDic["settsubsyc"] = sfsPublicMessages.SettingSubTabSync;
        publicDic["capture_count"] = sfsPublicMessages.CaptureCount;
        publicDic["scanmission"] = sfsPublicMessages.ScanMission;
        publicDic["scanmissionsync"] = sfsPublicMessages.ScanMissionSync;
        publicDic["droneconnect"] = sfsPublicMessages.Droneconnect;
        publicDic["multi_dronestatus"] = sfsPublicMessages.MultiDronestatus;
        publicDic["multi_missionstatus"] = sfsPublicMessages.MultiMissionstatus;
        publicDic["multi_autopilot"] = sfsPublicMessages.MultiAutopilot;
        publicDic["media_preview"] = sfsPublicMessages.MediaPreview;
        publicDic["windwarning"] = sfsPublicMessages.WindWarning;
        publicDic["media_stop"] = sfsPublicMessages.MediaDownloadStop;
        publicDic["media_request_sync"] = sfsPublicMessages.MeadiaRequestSync;
        publicDic["TCHAT"] = sfsPublicMessages.TCHAT;
        publicDic["WeatherReport"] = sfsPublicMessages.WeatherReport;
        publicDic["confirm_landing"] = sfsPublicMessages.CofirmLanding;
        publicDic["returnhome"] = sfsPublicMessages.ReturnHome;
        publicDic["boundarysettingsSync"] = sfsPublicMessages.BoundarySettingsSync;
        publicDic["extrasettingsSync"] = sfsPublicMessages.ExtraSettingsSync;
        publicDic["CrewReady"] = sfsPublicMessages.CrewReady;
        publicDic["t1"] = TakeoffCommand;
        publicDic["sim_position"] = SimlationPosition;
        publicDic["sim_end"] = Endsession;
    }
    /// <summary>
    /// Field initializers run before Awake, so this object exists when InitPulicDic stores its
    /// methods.
    /// </summary>
    public SmartfoxPublicMessages sfsPublicMessages = new SmartfoxPublicMessages();
    /// <summary>
    /// Passes the GPS altitude on unchanged, with no metre-to-feet conversion, unlike the xy
    /// extension path.
    /// </summary>
    public void OnGimbalGPS(BaseEvent evt)
    {
        var receivedData = (SFSObject)evt.Params["data"];
        double altitude = receivedData.GetDouble("alt");
        if (droneAltitude != null)
        {
            droneAltitude((float)altitude);
        }

    }
    /// <summary>
    /// Raises the batttery status event.
    /// </summary>
    /// <param name="evt">Evt.</param>
    void battery(BaseEvent evt)
    {
        // Same rules as the bc extension branch: if no roomId is given, the current room is
        // assumed.
        var receivedData = (SFSObject)evt.Params["data"];
        int battery = receivedData.GetInt("p");
        int roomId = DroneSettings.roomID;
        if (receivedData.ContainsKey("roomId"))
        {
            roomId = receivedData.GetInt("roomId");
        }
        batteryLevel(battery, roomId);
    }
    /// <summary>
    /// Lookup tables filled in Awake. A missing key means the message falls through to the if-else
    /// chains.
    /// </summary>
    Dictionary<string, RoomVarsDelegate> roomVarsDic;
    public delegate void RoomVarsDelegate();
    Dictionary<string, ExtensionDelegate> extensionDic;
    public delegate void ExtensionDelegate(BaseEvent evt);
    Dictionary<string, PublicMessageDelegate> publicDic;
    public delegate void PublicMessageDelegate(BaseEvent evt);
    public delegate void DroneAltitude(float altitude);
    public delegate void DroneDelegate();
    public delegate void DroneIntDelegate(int val);
    public delegate void DroneRotation(float x, float y, float z);
    public delegate void SFSDelegate(ISFSObject sfso);
    public delegate void UpdateMapPosition(double lon, double lat, double alt, int roomId);
    public delegate void UpdateTime(int timeInSec);
    #region cameramovements
    /// <summary>
    /// The last unwrapped angles. pt_cur updates them only when a message carries head_translation.
    /// </summary>
    float prev_tilt = 0;
    float prev_actualpan = 0;
    float prev_roll = 0;
    public delegate void TwitchPowerUp(ISFSObject sfso);

    Vector3 prev_angles;
    /// <summary>
    /// Reads orientation from the drone or head tracker, applies the compass declination and, when
    /// head translation is present, forwards a remapped position.
    /// </summary>
    void pt_cur(BaseEvent evt)
    {
        var msgData = (SFSObject)evt.Params["data"];
        float actualpan = 0;
        float tilt = (float)msgData.GetDouble("p");
        float roll = (float)msgData.GetDouble("t");
        float yaw = (float)msgData.GetDouble("r");
        int roomId = DroneSettings.roomID;
        if (msgData.ContainsKey("roomId"))
        {
            roomId = msgData.GetInt("roomId");
        }
        // The declination is added to the second angle. For example, a "p" of 90 with declination
        // 5 is sent as 95.
        screenAngle(roll, tilt + DroneSettings.magnetic_declination, yaw, roomId);
        droneRotation?.Invoke(roll, tilt + DroneSettings.magnetic_declination, yaw);
        // Pan is forwarded only when "y" is present; otherwise actualpan stays 0 for the
        // unwrapping below.
        if (msgData.ContainsKey("y"))
        {
            actualpan = (float)msgData.GetDouble("y");
            tiltPan(roll, actualpan, yaw);
        }

        // Each angle is unwrapped against its stored previous value, so a jump across 0/360
        // becomes a small step.
        actualpan = UnwrapAngle(prev_actualpan, actualpan);
        roll = UnwrapAngle(prev_tilt, roll);
        yaw = UnwrapAngle(prev_roll, yaw);

        Vector3 currentAngle = new Vector3(roll, actualpan, yaw);
        Vector3 velocity = currentAngle - prev_angles;

        if (msgData.ContainsKey("head_translation"))
        {         
            ISFSArray positionData = msgData.GetSFSArray("head_translation");
            float x = getFloatValue(positionData, 0);
            float y = getFloatValue(positionData, 1);
            float z = getFloatValue(positionData, 2);
            
            // Axes are remapped so that tracker (x, y, z) becomes screenPosition(-y, z, x). For
            // example, (1, 2, 3) is sent as (-2, 3, 1).
            float newX = -y;
            float newY = x;
            screenPosition(newX, z, newY);
                        prev_tilt = roll;
                        prev_actualpan = actualpan;
                        prev_roll = yaw;
                        prev_angles = new Vector3(roll, actualpan, yaw);

        }
    }

    /// <summary>
    /// Tilt and pan messages are only passed to voice command playback, and only when
    /// VoiceCommandsManager exists.
    /// </summary>
    void Tilt(BaseEvent evt)
    {
        var msgData = (SFSObject)evt.Params["data"];
        if(VoiceCommandsManager.instance!=null)
        {
            VoiceCommandsManager.instance.PlayTiltCommands(msgData);
        }
    }
    void TiltH(BaseEvent evt)
    {
        var msgData = (SFSObject)evt.Params["data"];
        if (VoiceCommandsManager.instance != null)
        {
            VoiceCommandsManager.instance.PlayPanCommands(msgData);
        }
    }
    #endregion

    // PUBLIC MESSAGES MANAGER
    #region public
    float UnwrapAngle(float prev_angle, float angle)
    {
        // A jump of more than 270 degrees is treated as a wrap. For example, prev 350 and angle 5
        // give a difference of -345, so the result is 365. Prev 5 and angle 355 give 350, so the
        // result is -5. Smaller jumps return the angle unchanged.
        float abs = angle - prev_angle;
        float unwraped = angle;
        if (Mathf.Abs(abs) > 270)
        {
            if (abs > 0)
            {
                unwraped -= 360;
            }
            else
            {
                unwraped += 360;
            }
        }
        return unwraped;
    }

    /// <summary>
    /// A "t1" message starts takeoff only on the main pilot's client, and only when a simulation
    /// manager exists.
    /// </summary>
    void TakeoffCommand(BaseEvent evt)
    {
        if (DroneSettings.isMainPilot&&CockpitLoader.simulationManager != null)
        {
            CockpitLoader.simulationManager.TakeOffCommand();
        }

    }

    /// <summary>
    /// Simulated position: the map gets the raw altitude, while altitude listeners get it
    /// multiplied by 3.28084. For example, 10 becomes 32.8084.
    /// </summary>
    void SimlationPosition(BaseEvent evt)
    {
        var receivedData = (SFSObject)evt.Params["data"];
        double longitude = receivedData.GetDouble("lng");
        double latitude = receivedData.GetDouble("lat");
        float altitude = receivedData.GetFloat("alt");
        float yaw = receivedData.GetFloat("yaw");
        float tilt = receivedData.GetFloat("tilt");
        if (updateMapPosition != null)
        {
            updateMapPosition(longitude, latitude, altitude, DroneSettings.roomID);
        }
        if (droneAltitude != null)
        {
            droneAltitude((float)altitude * 3.28084f);
        }
        screenAngle(tilt, yaw, 0, DroneSettings.roomID);
    }
    /// <summary>
    /// Preset state from others is applied; this client's own copy is applied only in replay rooms.
    /// </summary>
    void PresetTab(BaseEvent evt)
    {
        var sender = (User)evt.Params["sender"];
        if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
        {
            var receivedData = (SFSObject)evt.Params["data"];
            OnPresetState(receivedData);
        }
    }

    void follower_compass(BaseEvent evt)
    {
        var receivedData = (SFSObject)evt.Params["data"];
        DroneSettings.magnetic_declination_follower = receivedData.GetInt("follower_compass");
    }

    /// <summary>Raises OnUnitsChanged for a units switch made on this client.</summary>
    public static void UnitsChanged()
    {
        OnUnitsChanged();
    }

    /// <summary>
    /// Applies the video lag, compass and AR altitude values another client sent with SendSetting;
    /// this client's own copy is ignored. OnUnitsChanged fires only when the unit system actually
    /// changes, while OnCompassLag fires every time.
    /// </summary>
    void compass_lag(BaseEvent evt)
    {
        var sender = (User)evt.Params["sender"];
        if (sender.Id == sfs.MySelf.Id)
        {
            return;
        }
        var receivedData = (SFSObject)evt.Params["data"];
        DroneSettings.videoLag = (float)receivedData.GetDouble("video_lag");
        DroneSettings.magnetic_declination = receivedData.GetInt("compass");
        DroneSettings.arAltitude = receivedData.GetInt("arAlt");
        var units = receivedData.GetBool("units");
        if (DroneSettings.isMetricUnits != units)
        {
            DroneSettings.isMetricUnits = units;
            OnUnitsChanged();
        }
        OnCompassLag();
    }
    /// <summary>
    /// Animates the sender's joysticks on the side given by isLeft in their "us" variable,
    /// defaulting to the left when it is missing. Outside discovery mode, the same data also drives
    /// drone sound.
    /// </summary>
    void DroneCommandsMulti(BaseEvent evt)
    {
        var sender = (User)evt.Params["sender"];
        var receivedData = (SFSObject)evt.Params["data"];

        if (DroneModelManager.instance != null)
        {
            var userVar = sender.GetVariable("us");
            bool IsLeft = true;
            if (userVar != null)
            {
                IsLeft = userVar.GetSFSObjectValue().GetBool("isLeft");
            }

            DroneModelManager.instance.AnimateRemoteUserJoystics(receivedData, IsLeft);
        }
        if (GameStateManager.gameMode != GameStateManager.DiscoveryMode)
        {
            if (DroneSoundManager.instace != null)
            {
                DroneSoundManager.instace.UpdateSound(receivedData);
            }
        }

    }
    void MixerChat(BaseEvent evt)
    {
        SFSObject receivedData = (SFSObject)evt.Params["data"];
        OnMixerChat(receivedData);
    }
    /// <summary>
    /// Other clients' ring passes raise OnRingPassed with the ring number; in replay rooms this
    /// client's own passes do too.
    /// </summary>
    void ring_pass(BaseEvent evt)
    {
        var sender = (User)evt.Params["sender"];
        if (DroneSettings.isReplayRoom || sender.Id != sfs.MySelf.Id)
        {
            var receivedData = (SFSObject)evt.Params["data"];
            OnRingPassed(receivedData.GetInt("rNum"));
            Debug.Log("ring pass");
        }
    }
    void sessionstart(BaseEvent evt)
    {
    }

    /// <summary>
    /// In the simulator, this client's own emission ends the local simulated mission and stops
    /// there. Otherwise the remote result goes to RacingController, and replay rooms are reset.
    /// </summary>
    void emission(BaseEvent evt)
    {
        Debug.Log("emission");
        var sender = (User)evt.Params["sender"];
        if (sender.Id == sfs.MySelf.Id && DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            CockpitLoader.simulationManager.EndMission();
            return;
        }
        var receivedData = (SFSObject)evt.Params["data"];
        int status = receivedData.GetInt("status");
        if (RacingController.instance != null)
        {
            RacingController.instance.MissionCompleteRemote(receivedData);
        }
        if (DroneSettings.isReplayRoom)
        {
            ResetAll();
        }

    }
    void sessionend(BaseEvent evt)
    {
        Debug.Log("sessionend");
        ResetAll();
    }
    /// <summary>
    /// Returns the app to code entry and clears the session: it drops the video player, disconnects
    /// and forgets the client and room, clears role flags and remote avatars, and in race mode
    /// replaces mission state. Relogin must run before anything can be sent again.
    /// </summary>
    void ResetAll()
    {
        DroneSettings.isReplayRoom = false;
        GameStateManager.instace.ChangeToCodeEntry();
        if (DroneSettings.videoPlayer != null)
        {
            Destroy(DroneSettings.videoPlayer.gameObject);
            DroneSettings.videoPlayer = null;
        }
        // Setting this flag allows the next quit request to go through at once and makes
        // OnApplicationQuit take its seat-clearing path.
        isAllConnectionCloded = true;

        if (sfs != null)
        {
            sfs.Disconnect();
        }
        sfs = null;
        myRoom = null;
        isTakeOff = false;
        isControlsEnabled = false;
        DroneSettings.userType = UserType.NONE;
        DroneSettings.isObserver3d = false;
        DroneSettings.isObserver = false;
        DroneSettings.isCrew = false;
        serverPingTest = false;
        DroneSettings.isNormalVideo = false;
        AvatarManager.Instance.RemoveAllRemoteUsers();
        if (GameStateManager.IsRaceMode)
        {
            GameStateManager.instace.droneMissionState = new DroneMissionState();
        }
        DroneSettings.rightpilotName = "";
        if (CockpitLoader.instance != null)
        {
            CockpitLoader.instance.isVideoLoaded = false;
        }
        ConfigLoader.isConfigLoaded = false;
    }
    private bool isQuiting = false;
    bool isAllConnectionCloded = false;

    /// <summary>
    /// Unity cancels a quit while this returns false. The first request starts CloseAndExitApp and
    /// returns false; CloseAPP later sets the flag and calls Application.Quit again. On that second
    /// call isQuiting is already set, so it returns true and the app exits.
    /// </summary>
    private bool WantsToQuit()
    {
        Debug.Log("Player prevented from quitting.");

        if (!isQuiting)
        {
            CloseAndExitApp();
        }
        if (sfs != null)
        {
            sfs.Disconnect();
        }
        return isAllConnectionCloded;
    }
    /// <summary>
    /// Shows the exit screen, reports status 0 to the video server and starts the close sequence.
    /// exitScreen must be assigned in the inspector.
    /// </summary>
    public void CloseAndExitApp()
    {
        isQuiting = true;
        exitScreen.SetActive(true);
        StartCoroutine(SendVideoServerNotification(0));
        StartCoroutine(CloseAPP());
    }
    /// <summary>
    /// Waits frame by frame until the video player has unloaded, then marks connections closed and
    /// quits.
    /// </summary>
    IEnumerator CloseAPP()
    {
        if (DroneSettings.videoPlayer != null)
        {
            DroneSettings.videoPlayer.UnloadVideo();
            while (DroneSettings.videoPlayer.isUnloading)
            {
                yield return null;
            }
        }
        yield return null;
        Debug.Log("Video Player Closed.");
        isAllConnectionCloded = true;
        sfs = null;
        myRoom = null;
        Application.Quit();
    }
    /// <summary>
    /// Joins the chat channel named in the message through GameStateManager.
    /// </summary>
    void chatchannel(BaseEvent evt)
    {
        var receivedData = (SFSObject)evt.Params["data"];
        string twitchName = receivedData.GetUtfString("twitchchannelname");
        GameStateManager.instace.JoinTwitchChannel(twitchName);
    }
    void Endsession(BaseEvent evt)
    {
        Debug.Log("End session");
        SendCockpitState(false);
    }
    /// <summary>
    /// Handles room public messages, including this client's own echoes: haptics first, then the
    /// Network singletons, then the publicDic table, then a long if-else chain.
    /// </summary>
    void OnPublicMessage(BaseEvent evt)
	{
        // Messages that arrive before a room is joined, or before MySelf exists, are dropped.
        if (myRoom == null || sfs.MySelf == null)
            return;
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        if (message == "UPING")
        {
            return;
        }
        
        if (message == "haptics")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            onHaptics(data);
        }
        // Force feedback and buzz are independent parts; either may be absent. Each duration
        // defaults to 1.0, and isLeftHand chooses the left or right event.
        if (message == "sghaptics")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            if(data.ContainsKey("ffb"))
            {
                ISFSArray ffb = data.GetSFSArray("ffb");
                float ffbDuration = 1.0f;
                if (data.ContainsKey("ffbDuration"))
                {
                    ffbDuration = Util.GetFloatValue(data, "ffbDuration");
                }
                if (data.GetBool("isLeftHand"))
                {
                    leftHandHaptics(ffb, ffbDuration);
                }
                else
                {
                    rightHandHaptics(ffb, ffbDuration);
                }
            }
            if (data.ContainsKey("buzz"))
            {
                ISFSArray buzz = data.GetSFSArray("buzz");
                float buzzDuration = 1.0f;
                if (data.ContainsKey("buzzDuration"))
                {
                    buzzDuration = Util.GetFloatValue(data, "buzzDuration");
                }
                if (data.GetBool("isLeftHand"))
                {
                    leftHandHapticsBuzz(buzz, buzzDuration);
                }
                else
                {
                    rightHandHapticsBuzz(buzz, buzzDuration);
                }
            }
        }
        NetworkMessages.Instance.ProcessMessage(evt);
        NetworkManager.Instance.ProcessMessage(evt);
        if (publicDic.ContainsKey(message))
        {
            publicDic[message](evt);
        }
        if (message == "lla_fr")
        {
            SFSObject data = (SFSObject)evt.Params["data"];

            double lat = data.GetDouble("lat");
            double lng = data.GetDouble("lng");
            double alt = data.GetDouble("alt");
            double yaw = data.GetDouble("pan");
        }
        if (message == "pt_cur_fr")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            var tilt = data.GetDouble("t");
            var pan = data.GetDouble("p");
            var roll = data.GetDouble("r");

        }
        // Either name returns the game to mission state and stops takeoff, controls and music;
        // replay rooms are also reset.
        if (message == "dronelanded" || message == "endmission")
        {
            Debug.Log("End mission");
            GameStateManager.instace.ChangeToMission();
            isTakeOff = false;
            isControlsEnabled = false;
            SoundManager.instance.StopMusic();
            if (DroneSettings.isReplayRoom)
            {
                ResetAll();
            }
        }
        else if (message == "changeMap")
        {
            var receivedData = (SFSObject)evt.Params["data"];
            // The usual pattern below: another client's message raises the event, and this
            // client's own echo is applied only in replay rooms.
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (onChangeMap != null)
                {
                    onChangeMap(receivedData);
                }
            }

        }
        else if (message == "changeMapSize")
        {
            var receivedData = (SFSObject)evt.Params["data"];
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (onChangeMapSize != null)
                {
                    onChangeMapSize(receivedData);
                }
            }
        }
        else if (message == "focal_len")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            if (zoomLevel != null)
            {
                zoomLevel(data.GetInt("val"));
            }
        }
        else if (message == "audienceStart")
        {
            Debug.Log("audienceStart ");
            if ((sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom) && OnTourismAudineceStart != null)
            {
                OnTourismAudineceStart();
            }
        }
        else if (message == "tmap")
        {
            var receivedData = (SFSObject)evt.Params["data"];
            if ((sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom) && mapTourismButtonClick != null)
            {
                mapTourismButtonClick(receivedData.GetInt("bId"));
            }
        }
        else if (message == "help")
        {
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            if (sender.Id != sfs.MySelf.Id)
            {
                onHelpUpdate(receivedData.GetInt("active"));
            }
        }
        else if (message == "sound")
        {
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            if (sender.Id != sfs.MySelf.Id)
            {
                onSoundLevel(receivedData.GetInt("level"));
            }
        }
        else if (message == "placeClose")
        {
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            if (sender.Id != sfs.MySelf.Id && onPlaceDetailClose != null)
            {
                onPlaceDetailClose();
            }
        }
        else if (message == "LeaderState")
        {
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            if (sender.Id != sfs.MySelf.Id && onLeaderBoardStatus != null)
            {
                onLeaderBoardStatus(receivedData);
            }
        }
        else if (message == "shieldsrestore")
        {
            if (RacingController.instance != null)
            {
                RacingController.instance.RestoreShields();
            }
        }
        else if (message == "warningzone")
        {
            if (GameStateManager.instace.gameState == DroneGameState.Cockpit)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.BoundaryWarning);
            }
        }
        else if (message == "outofbox")
        {
            if (GameStateManager.instace.gameState == DroneGameState.Cockpit)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.BoundaryCrossed);
            }
        }
        else if (message == "moveintobox")
        {
            if (GameStateManager.instace.gameState == DroneGameState.Cockpit)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.MoveintoBox);
            }
        }
        else if (message == "cmdstatus")
        {
            // Command status s 1 enables controls and s 0 disables them. Control is recomputed or
            // cleared only when onControlStatus has subscribers.
            Debug.Log(sender.Id + " public  " + message);
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            int status = receivedData.GetInt("s");
            isControlsEnabled = (status == 1);
            if (onControlStatus != null)
            {
                onControlStatus(receivedData);
                if (isControlsEnabled)
                {
                    UpdateUserControl();
                }
                else
                {
                    DroneSettings.canControl = false;
                    onControlChanged(DroneSettings.userControl);
                }
            }

        }
        else if (message == "takeoffstatus")
        {
            
            // Takeoff succeeds only when s is non-zero and t is 1; for example, s 1 with t -1
            // raises onTakeOffFailed. Negative t values are logged as specific reasons.
            SFSObject takeOffData = (SFSObject)evt.Params["data"];
            Debug.Log("takeoff status");
            int status = takeOffData.GetInt("s");
            int mode = takeOffData.GetInt("t");
            if (status != 0 && mode == 1)
            {
                isTakeOff = true;
                if (onTakeOff != null)
                {
                    onTakeOff();
                }                
            }
            else
            {
                Debug.Log("takeoff not enabled ");
                if (onTakeOffFailed != null)
                {
                    onTakeOffFailed();
                }
            }

            if (mode == -2)
            {
                Debug.Log("takeoff not enabled ");
            }
            else if (mode == -1)
            {
                Debug.Log("out of initial distance ");
            }
            else if (mode == -3)
            {
                Debug.Log("take off Error ");
            }
        }
        else if (message == "sendNext")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (nextClick != null)
                {
                    nextClick();
                }
            }
        }
        else if (message == "DroneState")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (updateDroneState != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    updateDroneState(sfso);
                }
            }
        }
        else if (message == "inputDisk")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (inputDiskUpdate != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    inputDiskUpdate(sfso);
                }
            }
        }
        else if (message == "mouse")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (onMouseUpdate != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    onMouseUpdate(sfso);
                }
            }
        }
        else if (message == "crosshair")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (onCrosshairUpdate != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    onCrosshairUpdate(sfso);
                }
            }
        }
        else if (message == "crosshair2d")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (onCrosshairUpdate2d != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    onCrosshairUpdate2d(sfso);
                }
            }
        }
        else if (message == "move")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (moveSliderUpdate != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    moveSliderUpdate(sfso);
                }
            }
        }
        else if (message == "preset_change")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (presetChange != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    presetChange(sfso);
                }
            }
        }
        else if (message == "SelectedWeapon")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (updateSelectedWeapon != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    updateSelectedWeapon(sfso);
                }
            }
        }
        else if (message == "ARHealth")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (updateARHealth != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    updateARHealth(sfso);
                }
            }
        }
        else if (message == "energyBall")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (energyBallUpdate != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    energyBallUpdate(sfso);
                }
            }
        }
        else if (message == "shoot")
        {
            Debug.Log("shoot");
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                if (updateShoot != null)
                {
                    var sfso = (SFSObject)evt.Params["data"];
                    updateShoot(sfso);
                }
            }
        }
        else if (message == "$Admin.clientStatus")
        {
            // Answers an admin status query with this client's role, seat, cockpit and video
            // state. audioStatus is always 0, and videoStatus is included only when a
            // CockpitLoader exists.
            bool audioStatus = false;
            ISFSObject sfso = new SFSObject();
            sfso.PutInt("clienttype", DroneSettings.isObserver ? 1 : 0);
            sfso.PutInt("isleftseat", DroneSettings.isMainPilot ? 1 : 0);
            sfso.PutInt("status", DroneSettings.isInCockpit ? 1 : 0);
            sfso.PutInt("audioStatus", audioStatus ? 1 : 0);
            if (CockpitLoader.instance != null)
            {
                sfso.PutInt("videoStatus", CockpitLoader.instance.isVideoLoaded ? 1 : 0);
            }
            sfso.PutInt("passcode", DroneSettings.passcode);
            sfs.Send(new PublicMessageRequest("clientStatusResponse", sfso));
        }
        else if (message == "audio")
        {
            // Voice data sent as a public message is handed to the voice network under the
            // sender's id.
            SFSObject receivedData = (SFSObject)evt.Params["data"];
            ByteArray da = receivedData.GetByteArray("da");
            int eventCode = receivedData.GetInt("code");
            voipNetwork.OnReceiveEvent(eventCode, da.Bytes, sender.Id);


        }
        else if (message == "rssi")
        {
            // Wi-Fi strength for a room. If no roomId is given, the current room is assumed.
            SFSObject sfso = (SFSObject)evt.Params["data"];
            int value = sfso.GetInt("v");
            int roomId = DroneSettings.roomID;
            if (sfso.ContainsKey("roomId"))
            {
                roomId = sfso.GetInt("roomId");
            }
            wifiStrength(value, roomId);
            Debug.Log("rssi wifi " + value);
        }
        else if (message == "button")
        {
            if (sender.Id != sfs.MySelf.Id || DroneSettings.isReplayRoom)
            {
                var receivedData = (SFSObject)evt.Params["data"];
                int id = receivedData.GetInt("id");
                int option = receivedData.GetInt("op");
                ButtonManager.instance.ReceiveButtonClick(id, option);
            }
        }
        else if (message == "fc")
        {
            if (DroneModelManager.instance != null)
            {
                DroneModelManager.instance.SetEndMessage();
            }
        }
        else if (message == "CMT")
        {
            var receivedData = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintLiveMessage(receivedData.GetUtfString("from"), receivedData.GetUtfString("message"));
            }
        }
        else if (message == "RET")
        {
            var receivedData = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintReaction(receivedData);
            }
        }
        else if (message == "t0")
        {
            // Applies to every sender, this client included, so a local "t0" also lands here.
            isTakeOff = false;
            InputCotrol.instance.OnLand();
        }
        else if (message == "aguc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = true;
            }
            inControl = true;
        }
        else if (message == "atc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = false;
            }
            inControl = false;
        }
    }
    #endregion
    public void OnExit()
    {
        Application.Quit();
    }
    /// <summary>
    /// OnUserEnter is raised for every user, this client included. For other users, "us" decides
    /// whether they are an admin, an observer or a pilot on the left or right seat.
    /// </summary>
    void OnUserEnterRoom(BaseEvent evt)
    {

        User user = (User)evt.Params["user"];
        OnUserEnter(user);
        if (!user.IsItMe)
        {

            UserVariable userVariable = user.GetVariable("us");
            if (userVariable != null)
            {
                ISFSObject data = userVariable.GetSFSObjectValue();

                bool public_observer = data.GetBool("ob");
                Debug.Log(user.Id.ToString() + " enter " + data.ToJson());
                Vector3 pilotPosition = Vector3.zero;
                if (data.GetUtfString("name") == "admin")
                {
                    adminUser = true;
                    OnAdminUpate(true);
                }
                else
                {
                    if (!public_observer)
                    {
                        int avatarId = data.GetInt("avatarId");
                        if (data.GetBool("isLeft"))
                        {
                            DroneSettings.leftPilotName = data.GetUtfString("name");
                            DroneSettings.leftPilotAvatarId = avatarId;
                            DroneSettings.leftPilotId = data.GetInt("pilotId");
                            pilotPosition = new Vector3(-1, 0, 0);
                            if (onLeftUserUpdate != null)
                            {
                                onLeftUserUpdate(user.Id, DroneSettings.leftPilotName, avatarId);
                            }
                        }
                        else
                        {
                            DroneSettings.rightpilotName = data.GetUtfString("name");
                            DroneSettings.rightPilotAvatarId = avatarId;
                            pilotPosition = new Vector3(1, 0, 0);
                            if (onRightUserUpdate != null)
                            {
                                onRightUserUpdate(user.Id, DroneSettings.rightpilotName, avatarId);
                            }
                        }
                        if (onUpdateNames != null)
                        {
                            onUpdateNames();
                        }
                    }
                    // Codec settings are built from the advertised values in the entering user's
                    // "us" variable.
                    byte codec = data.GetByte("Codec");
                    int frameSize = data.GetInt("FrameSize");
                    int sampleRate = data.GetInt("SampleRate");                 
                    var codecSettings = new CodecSettings((Codec)codec, (uint)frameSize, sampleRate);

                }
            }

        }
        // In free flight mode all markers are sent again on every entry, so a newcomer receives
        // the current set.
        if (GameStateManager.IsFreeFlightMode)
        {
            sfsPublicMessages.sendAllMakers();
        }
        Debug.Log("User " + user.Name + " entered the room");
    }
    /// <summary>
    /// Raises the user exit room event.
    /// </summary>
    /// <param name="evt">Evt.</param>
    void OnUserExitRoom(BaseEvent evt)
    {
        // OnUserExit is raised before any cleanup.
        User user = (User)evt.Params["user"];
        OnUserExit(user);
        Debug.Log(user.Id+"User " + user.Name + " left the room");

        // Another user leaving removes their avatar and clears their seat name; this client
        // leaving forgets the room.
        if (user != sfs.MySelf)
        {
            AvatarManager.Instance.RemoveRemoteUser(user.Id);

            UserVariable userVariable = user.GetVariable("us");
            if (userVariable != null)
            {
                ISFSObject data = userVariable.GetSFSObjectValue();
                bool public_observer = data.GetBool("ob");
                if (data.GetUtfString("name") == "admin")
                {
                    OnAdminUpate(false);
                    // Returning here for an admin also skips the voice cleanup at the end.
                    return;
                }
                Vector3 pilotPosition = Vector3.zero;
                // Update name of pilot in room
                if (!public_observer)
                {
                    if (data.GetBool("isLeft"))
                    {
                        DroneSettings.leftPilotName = "";
                        if (onLeftUserUpdate != null)
                        {
                            onLeftUserUpdate(user.Id, "",0);
                        }
                        // A left-seat pilot leaving also removes every AR marker.
                        ARMarkerManager.Instance.RemoveAllmarkers();
                    }
                    else
                    {
                        DroneSettings.rightpilotName = "";
                        if (onRightUserUpdate != null)
                        {
                            onRightUserUpdate(user.Id, "", 0);
                        }
                    }
                }
            }
        }
        else
        {
            myRoom = null;
        }
        // Only users set up by the $Udp.au handler have a voice player to disconnect.
        if (voiceUsers.Contains(user.Id))
        {
            voipNetwork.DissconectPlayer(user.Id + "");
        }
    }
    /// <summary>
    /// Reports the ring time to the extension and, with the same object, to the room. The time is
    /// truncated, so 12.9 seconds is sent as 12.
    /// </summary>
    public void sendRingPassTime(float time, int sequence)
    {
        if (myRoom == null || sfs.MySelf == null)
            return;
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("rId", DroneSettings.roomID);
        sfso.PutInt("rNum", sequence);
        sfso.PutInt("tm",(int)time);
        SendExtentionResponce("$Unity.ring_pass_time", sfso, false);       
        sfs.Send(new PublicMessageRequest("ring_pass", sfso));
    }
    /// <summary>
    /// Sends a voice packet to the extension, with this client's id and codec. The $Udp.au handler
    /// decodes the keys da, co, uId and c.
    /// </summary>
    public void SendAudioData(int eventCode, byte[] sendBuffer, bool isReliable)
    {
        if (myRoom == null || sfs.MySelf == null)
        {
            return;
        }
        // Audio is held back during the first second after joining.
        if (roomJoinTime < 1)
        {
            return;
        }

        ISFSObject sfso = new SFSObject();
        ByteArray bytes = new ByteArray(sendBuffer);
        sfso.PutByteArray("da", bytes);
        sfso.PutInt("co", eventCode);
        sfso.PutInt("uId", sfs.MySelf.Id);
        sfso.PutInt("ut", 1);
        sfso.PutByte("c", (byte)voipNetwork.CodecSettings.Codec);
        // Unreliable packets go over UDP and reliable ones over TCP.
        SendExtentionResponce("$Udp.au", sfso, !isReliable);
    }
    /// <summary>
    /// Sends a voice packet straight to one user as the "audiop" private message, using the keys
    /// that OnPrivateMessage decodes.
    /// </summary>
    public void SendAudioPrivate(int userId,int eventCode, byte[] sendBuffer, bool isReliable)
    {
        ISFSObject sfso = new SFSObject();
        ByteArray bytes = new ByteArray(sendBuffer);
        sfso.PutByteArray("da", bytes);
        sfso.PutInt("code", eventCode);
        sfso.PutInt("sfsUserId", sfs.MySelf.Id);

        sfs.Send(new PrivateMessageRequest("audiop", userId, sfso));
    }
    /// <summary>
    /// These four forward externally computed position or rotation to the leader or follower
    /// events. The rotation forms tag it with the current room id.
    /// </summary>
    public void DispatchPositon(Vector3 pos, int roomId)
    {
        if (updateMapPosition != null)
        {
            updateMapPosition(pos.x, pos.y, pos.z, roomId);
        }
    }
    public void DispatchRotation(Vector3 rotation)
    {
        if (screenAngle != null)
        {
            screenAngle(rotation.x, rotation.y, rotation.z, DroneSettings.roomID);
        }
    }
    public void DispatchPositonFR( Vector3 pos, int roomId)
    {
        if (updateMapPositionFollower != null)
        {
            updateMapPositionFollower(pos.x, pos.y, pos.z, roomId);
        }

    }
    public void DispatchRotationFR(Vector3 rotation)
    {
        if (screenAngleFollower != null)
        {
            screenAngleFollower(rotation.x, rotation.y, rotation.z, DroneSettings.roomID);
        }
    }
    /// <summary>
    /// Reads an array element as float, whatever numeric type was stored. A failed float cast falls
    /// back to double and then to int. For example, a stored double 2.5 returns 2.5f and an int 7
    /// returns 7f. If the int read also fails, its exception propagates.
    /// </summary>
    public static float getFloatValue(ISFSArray array, int index)
	{
		float parsedValue = 0;
		bool wasFloatCast = true;
		bool wasDoubleCast = true;
		try
		{
			parsedValue = array.GetFloat(index);
		}
		catch (InvalidCastException)
		{
			wasFloatCast = false;
		}
		if (wasFloatCast == false)
		{
			try
			{
				parsedValue = (float)array.GetDouble(index);
				wasDoubleCast = true;
			}
			catch (InvalidCastException)
			{
				wasDoubleCast = false;
			}
			if (wasDoubleCast == false)
			{
				parsedValue = (float)array.GetInt(index);
			}
		}
		return parsedValue;
	}
	/// <summary>
	/// The same float, then double, then int fallback, applied to a key in an object.
	/// </summary>
	public static float getFloatValue(ISFSObject sfso, string key)
	{
			float parsedValue = 0;
			bool wasFloatCast = true;
			bool wasDoubleCast = true;
			try
			{
				parsedValue = sfso.GetFloat(key);
			}
			catch (InvalidCastException)
			{
				wasFloatCast = false;
			}
			if(wasFloatCast==false)
			{
				try
				{
					parsedValue = (float)sfso.GetDouble(key);
					wasDoubleCast = true;
				}
				catch (InvalidCastException)
				{
					wasDoubleCast = false;
				}
				if (wasDoubleCast == false)
				{
				parsedValue = (float)sfso.GetInt(key);
				}
			}
			return parsedValue;
	}
}
