/*
 * Holds session state as static fields that other scripts read and assign directly, plus a table
 * of server endpoint paths and GetUrl, which joins baseUrl, a path, caller arguments and
 * session_api_key. droneType is compared with the three DRONE_ constants by IsFly, IsDrive and
 * IsSimulatorMode. No instance is needed; values persist for the whole run.
 */
using System.Collections.Generic;
using UnityEngine;


public class DroneSettings
{

    /// <summary>
    /// Values for droneType tested by the Is* helpers below.
    /// </summary>
    public const int DRONE_FLY = 1;
    public const int DRONE_DRIVE = 2;
    public const int DRONE_SIMULATOR = 3;

    public static JSONObject settingsData = null;

    public static MapData mapData = null;
    public static Texture mapTexture = null;

    public static string passcodeStr;
    public static int passcode;

    public static int roomID;
    public static string roomName;

    public static SeatPlace seatPlace;

    /// <summary>
    /// Full frame and part sizes are both 16:9, with the part two-thirds of the full frame on each
    /// axis (1280/1920, 720/1080).
    /// </summary>
    public static int videoWidth = 1920;
    public static int videoHeight = 1080;

    public static int videoPartWidth = 1280;
    public static int videoPartHeight = 720;

    public static string videourl_observer;
    public static string videoPCUrl_observer;

    public static string videourl;
    public static string videoPCUrl;
    public static string video360Url;

    public static string transcoded_url;
    public static string stereo_stream_url;
    public static string stereo_stream_small_url;

    public static string follower_pc_rtmp_url;

    public static string roomJoinAccessKey = "";

    public static JSONObject streams;


    public static string teamName;
    public static int droneType;
    public static bool isSector;
    public static bool voiceCommands = true;
    public static string twichChannel;
    public static bool debug = true;

    public static bool engineSound = true;
    /// <summary>
    /// When twoseat is false, DroneModelManager skips its command timeout and in Start puts the
    /// local user in drone1Seat1; isMainPilot decides whether local video choices go to the left or
    /// right screen.
    /// </summary>
    public static bool twoseat = true;
    public static bool twoseatForServer = true;
    public static bool isMainPilot = false;
    public static bool basicMode = false;

    public static bool isReplayRoom = false;
    public static int replayFlightId = 0;

    

    public static bool isGimbal = false;
    public static bool isInCockpit = false;
    public static bool canControl;
    public static int userControl;

    /// <summary>
    /// videoStremParts counts the video slices, and a part index equal to it means the comments
    /// panel; localUserVideoPart cycles from 0 to videoStremParts, and remoteUserVideoPart stores
    /// the other user's last choice.
    /// </summary>
    public static int videoStremParts = 1;
    public static int localUserVideoPart = 0;
    public static int remoteUserVideoPart = 0;
    public static int publicObserverCount = 0;

    public static bool isSimulatorEnabled = false;
    public static UserType userType;



    /// <summary>
    /// isGunner also ends DroneModelManager.Update before its command timeout.
    /// </summary>
    public static bool isGunner = false;
    public static bool isCrew = false;
    public static bool isObserver = false;

    public static bool canSpeak = true;
    public static string version = "1.0";

    public static bool isMetricUnits = false;




    public static int pilotId = 0;
    public static string pilotName = "";
    public static string leftPilotName = "";
    public static string rightpilotName = "";
    public static int leftSeatPilotId = 0;
    public static int rightSeatPilotId = 0;

    public static int leftPilotId = 0;


    public static int leftPilotAvatarId = 0;
    public static int rightPilotAvatarId = 0;


    public static float joystickThresoldFacter = .2f;
    public static int joystickThresold = 2;


    public static bool pointerActive = false;

    public static bool DisableVideoCheck = true;

    public static float hFOV = 75;
    public static float vFOV = 42;



    /// <summary>
    /// The zoom field of view is 0.7 times the normal one on both axes: 75 × 0.7 = 52.5 and 42 ×
    /// 0.7 = 29.4.
    /// </summary>
    public static float hFOVZoom = 52.5f;
    public static float vFOVZoom = 29.4f;


    public static float groundCamera_hFOV = 75;
    public static float groundCamera_vFOV = 42;

    public static bool isRecordedVideoStream = false;
    public static string recordedVideoStreamType;
    public static bool isStereoVideo = false;
    public static bool isNormalVideo = false;
    public static bool is360Video = false;

    public static string ip = "";
    public static float latitude = 0;
    public static float longitude = 0;


    /// <summary>
    /// Shared scene references; DroneModelManager.DisableWaitMessage destroys videoPlayer's
    /// GameObject when it is set.
    /// </summary>
    public static MediaPlayerCtrl videoPlayer;
    public static DroneSeat drone2Seat1;
    public static DroneSeat drone2Seat2;

    public static int cockpitModelId = 0;
    public static int AvatarId = 0;

    public static float videoLag = 1;

    public static int arAltitude = 150;
    public static int stream_delay = 5;
    public static float auto_repair_shields_seconds = 1;
    public static float attack_cooldown_time = 1;

    public static float FPZoomLevel = .5f;
    public static float objectScaleMultiplider = 1;

    public static int screenMode = 0;

    public static MisiionData missionData = null;

    public static JSONObject modeData;

    public static float audienceCountDown = 30;


    public static bool arPercent = false;

    public static float magnetic_declination = 0;
    public static float magnetic_declination_follower = 0;

    public static float ar_visible_altitude = 30;

    public static bool freeFlight;

    public static float droneAltitude = 0;

    public static int zoomLevel = 0;

    public  static int groundLevel =-2;

    public static int nextRingId = 1;

    public static bool isRightHandControl = true;
    public static int videoQuality = 1;
    public static bool micEnabled = false;



    public static bool isShareLocation = false;

    public static bool isPushToTalk = false;

    public static bool isObserver3d = false;
    public static bool is2d = false;



    /// <summary>
    /// Appended by GetUrl to every built URL, after the caller's arguments; a null key adds
    /// nothing, since string concatenation treats null as empty.
    /// </summary>
    public static string session_api_key;
    public static bool useSessionKey = true;
    public static string videoServer = "";

    /// <summary>
    /// Endpoint paths relative to baseUrl, keyed by name; most end with '=' or '&amp;' so GetUrl's
    /// args follow as the parameter value, e.g. GetUrl("Map", "12") puts 12 right after sfsRoomId=.
    /// Keys are case-sensitive.
    /// </summary>
    public static Dictionary<string, string> urls = new Dictionary<string, string> {

        { "Passcode","admin/apisessions.php?action=checkpasscode&code="},
        { "VersionCheck","admin/apisessions.php?action=clientversion&clientType="},
        { "Joincrew","admin/apisessions.php?action=join_crew"},

        { "StartSimulator","admin/apisessions.php?action=start_simulator"},
        { "SimulatorCode","admin/apisessions.php?action=simulator_code&missionId="},
        { "SimulatorCopilotCode","admin/apisessions.php?action=get_right_simulator_code&leftCodeRId="},

        { "LastRace","admin/apisessions.php?action=getleftpilotslastrace&code="},
        { "Map","admin/apisessions.php?action=getmaps&sfsRoomId="},
        { "FlightPath","admin/apisessions.php?action=getFlightPositionRecords&sfsRoomId="},
        { "WeaponSettings","admin/apisessions.php?action=weaponslevelsettings"},
        { "Presets","admin/apisessions.php?action=getpilotpresets&code="},
        { "PresetsDefaults","admin/apisessions.php?action=getdefaultpresets"},

        { "LeaderboardPilot","admin/apisessions.php?action=getleftpilotsracehistory&code="},
        { "Leaderboard","admin/apisessions.php?action=getleftpilotsraceleaderboard&missionId="},
        { "PresetSave","admin/apisessions.php?action=clientupdateallpilotpresets"},
        { "Calibration","admin/apisessions.php?action=updateComposeVideoLag&compose="},

        { "MarkersLoad","admin/apisessions.php?action=getPilotIdMarkerLocations&pilotId="},
        { "LocationAddress","admin/apisessions.php?action=getLatLngAddress&"},

        { "ActiveMissions","admin/apisessions.php?action=getSectorActiveMissionList&sfsRoomId="},
        { "ScheduleLoader","admin/apisessions.php?action=getPublicFlightsSchedule"},
        { "ScanMissions","admin/apisessions.php?action=getScanMissionList&sfsRoomId="},


        {"Replaycode","admin/apisessions.php?action=watchReplay" },
        {"ReplayStart","admin/apisessions.php?action=replayVideoStart&flightId=" },

        {"WeatherReport","admin/apisessions.php?action=getWeather&sfsRoomId=" },

        {"ImageCategory","admin/apisessions.php?action=getPilotCategories&pilotId=" },
        {"ImageCatUpload","admin/apisessions.php?action=setCategoryForImage&pilotId=" },

        {"VideoStreams","admin/apisessions.php?action=getRTMPURLS&sfsRoomId=" },


        { "AutoFlight","admin/apisessions.php?action=getScanMissionGroupAndStepsInfo&scan_mission_id=" },

        { "ConnectionCount","admin/apisessions.php?action=updateServerConnectionCount&ip=" },

    };


    /// <summary>
    /// baseUrl ends in '/' because the paths above start without one. The full URLs below are not
    /// entries in urls, so GetUrl never returns them and never appends session_api_key to them.
    /// </summary>
    public static string baseUrl = "https://admin.skypilot.example/";
    public static string host = "game.skypilot.example";
    public static string urlLastRace = "https://admin.skypilot.example/admin/api.php?action=getleftpilotslastrace&code=";
    public static string urlversionCheck = "https://admin.skypilot.example/admin/api.php?action=clientversion&clientType=";
    public static string urlPasscode = "https://admin.skypilot.example/admin/api.php?action=checkpasscode&code=";

    public static string urlLocationServer = "https://admin.skypilot.example/admin/apisessions.php?action=getServersLocation";

    public static string urlAutoServer = "http://video.skypilot.example/getipaddress.php?key=YOUR_API_KEY";



    /// <summary>
    /// True only when droneType equals DRONE_FLY; droneType starts at 0 here, so all three checks
    /// are false until it is assigned.
    /// </summary>
    public static bool IsFly()
    {
        return droneType == DRONE_FLY;
    }

    public static bool IsDrive()
    {
        return droneType == DRONE_DRIVE;
    }

    public static bool IsSimulatorMode()
    {
        return droneType == DRONE_SIMULATOR;
    }

    /// <summary>
    /// Builds baseUrl + urls[key] + args + session_api_key. An unknown key is logged first, and the
    /// dictionary indexer then throws KeyNotFoundException.
    /// </summary>
    public static string GetUrl(string key,string args = "")
	{
        if (!urls.ContainsKey(key))
		{
            Debug.LogError("url key not defined " + key);
        }
        return baseUrl + urls[key] + args + session_api_key;
    }

}
