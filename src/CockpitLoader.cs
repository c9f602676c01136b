/*
 * Sets up the pilot's view from the shared DroneSettings values: the video source, the screen that
 * shows it and the cockpit model. Load is the entry point; for a live or recorded drone it calls
 * initVideo, which picks a player, gives it a stream URL from GetStreamUrl and wires LoadVideo and
 * VideoLoadError so isVideoLoaded and isVideoLoadError report progress. Load then places a flat or
 * 360 screen and instantiates the cockpit from Resources. An optional ground-camera player runs
 * beside the drone player, and the Switch methods show one camera and hide the other.
 * ReleaseObjects tears down what Load and the ground camera created.
 */
using UnityEngine;
using MapboxAccounts;
using UnityEngine.Video;
using UnityEngine.Rendering.Universal;

public class CockpitLoader : MonoBehaviour
{
    [SerializeField]
    private bool DisableEditorVideo;
    
    [SerializeField]
    private int cockpitSeleted = 0;
    public GameObject virtualOrigin;
    public GameObject virtualCamera;
    public GameObject virtualCameraRight;

    [SerializeField]
    private GameObject screen360Prefab;
    [SerializeField]
    private GameObject screenFlatPrefab;
    [SerializeField]
    private GameObject screenFlat2dPrefab;
    
    [SerializeField]
    private GameObject screenMobilePrefab;
    [SerializeField]
    private GameObject cockpit2dCrewPrefab;
    
    [SerializeField]
    private GameObject cockpit2dCrewMobilePrefab;
    
    GameObject virtual360;

    public GameObject videoObject;
    public GameObject videoStereo;

    public GameObject localVideoObject;
    public GameObject simulatorPrefab;

    public bool isVideoLoaded;
    public bool isVideoLoadError;
    public static GunnerData gunnerData; 
    
    GameObject currentCockpit;
    public static CockpitData currentCockpitData;
    public static GameObject pilotcockPit;
    public static SimulationManager simulationManager;

    /// <summary>
    /// Set in Awake; the last CockpitLoader to wake is the one other code reaches through this
    /// field.
    /// </summary>
    public static CockpitLoader instance;

    void Awake()
    {
        instance = this;
        isVideoLoaded = false;
        // Subscribed in Awake so cockpit toggles reach this loader; the handler uses
        // currentCockpit, which is only assigned by Load.
        CockpitChangeButton.onCockpitChange += CockpitChanged;
    }

    void CockpitChanged(bool isCockpit3D)
    {
        currentCockpit.SetActive(isCockpit3D);
    }

    /// <summary>
    /// Destroys the pilot screen, cockpit and ground camera and clears their references so a later
    /// Load or LoadGroundCameraPlayer starts fresh; the drone player in DroneSettings and
    /// isVideoLoaded are left as they are.
    /// </summary>
    public void ReleaseObjects()
    {
        Debug.Log("ReleaseObjects " + currentCockpit);
        if(pilotcockPit != null)
            Destroy(pilotcockPit);
            
        pilotcockPit = null;
        
        if(currentCockpit != null)
            Destroy(currentCockpit);
        currentCockpit = null;
        if(groundCameraPlayer !=null)
        {
            Destroy(groundCameraPlayer.gameObject);
            groundCameraPlayer = null;
        }
        
        isVideoLoadError = false;
    }

    public void UnloadGroundCamera()
    {
        if(groundCameraPlayer !=null)
        {
            Destroy(groundCameraPlayer.gameObject);
            groundCameraPlayer = null;
        }
    }

    public MediaPlayerCtrl.MEDIAPLAYER_ERROR videoErrorCode;
    public MediaPlayerCtrl groundCameraPlayer;
    /// <summary>
    /// Creates the ground-camera player for url, or keeps the current one when it already plays the
    /// same url; a different url destroys the old player first.
    /// </summary>
    public void LoadGroundCameraPlayer(string url)
    {
        if(groundCameraPlayer !=null)
        {
            if(groundCameraPlayer.m_strFileName.Equals(url))
                return;

            Destroy(groundCameraPlayer.gameObject);
            groundCameraPlayer = null;
        }

        GameObject gcamera = Instantiate(videoObject);
        groundCameraPlayer = gcamera.GetComponent<MediaPlayerCtrl>();
        
        groundCameraPlayer.m_strFileName = url;

        // Only one camera stays visible: with the ground camera switch on, the drone player's
        // camera is hidden, otherwise the new ground player's camera is; the first branch needs
        // DroneSettings.videoPlayer to exist.
        if(GroundCameraSwitchButton.isEnable)
        {
            DroneSettings.videoPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
        }
        else
        {
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
        }
        
    }

    public void SwitchToGroundCamera()
    {
        if(groundCameraPlayer != null)
        {
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(true);
        }
        DroneSettings.videoPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
    }

    public void SwitchToDroneCamera()
    {
        if(groundCameraPlayer != null)
        {
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
        }
        DroneSettings.videoPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(true);
    }

    /// <summary>
    /// Order matters: old objects are destroyed, the video source is chosen, then the screen, then
    /// the cockpit, because the gunner path parents the cockpit and camera under the 360 screen
    /// made in the screen step.
    /// </summary>
    public void Load()
    {

        if(pilotcockPit != null)
            Destroy(pilotcockPit.gameObject);

        if(currentCockpit != null)
            Destroy(currentCockpit);


        cockpitSeleted = DroneSettings.cockpitModelId;

        if(DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            // No video stream is opened for the simulator, so loading counts as done at once and
            // the virtual camera clears to a solid colour.
            simulationManager = Instantiate(simulatorPrefab, transform.parent).GetComponent<SimulationManager>();
            isVideoLoaded = true;
            virtualCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
        }
        else if(DroneSettings.isGunner)
        {
            
            // A gunner always gets cockpit 1 and screen mode 1, which makes the 360 branch below
            // run and set virtual360 and gunnerData before they are used for parenting.
            DroneSettings.cockpitModelId = cockpitSeleted = 1;
            DroneSettings.screenMode = 1;
            // Adds layers 8 and 9 to the main camera's culling mask by bit: 1 << 8 is 256 and 1 <<
            // 9 is 512, so a mask of 1 becomes 769.
            Camera.main.cullingMask |= (1 << 8);
            Camera.main.cullingMask |= (1 << 9);
            virtualCamera.SetActive(false);
            virtualOrigin.transform.position = new Vector3(0, -2.0f, 0);
            
        }
        else
        {
            initVideo();
        }

        if(DroneSettings.screenMode == 0 )
        {
            // Flat screen mode places the screen at a fixed pose turned 180 degrees about the
            // vertical axis, then lets its CockpitObjectLoader finish setting it up.
            pilotcockPit = Instantiate(screenFlatPrefab, new Vector3(0.354f, 0.165f, -0.197f), Quaternion.Euler(0,-180,0));
            pilotcockPit.GetComponentInChildren<CockpitObjectLoader>().Load();
        }
        else
        {
            GameObject virtual360Local = Instantiate(screen360Prefab, Vector3.zero, Quaternion.identity);
            virtual360Local.transform.localPosition = Vector3.zero;
            gunnerData = virtual360Local.GetComponent<GunnerData>();
            virtual360 = virtual360Local;
            
            // The 360 screen's own player becomes the shared DroneSettings.videoPlayer, replacing
            // any reference initVideo set, and it is marked loaded without waiting for a first
            // frame.
            DroneSettings.videoPlayer = virtual360Local.GetComponent<MediaPlayerCtrl>();
            DroneSettings.videoPlayer.m_strFileName = DroneSettings.video360Url;
            isVideoLoaded = true;
        }

        if(currentCockpit != null)
            Destroy(currentCockpit);

        // The prefab path is built from the model id, e.g. id 1 loads "Cockpits/cockpit1".
        currentCockpit = Instantiate((GameObject)Resources.Load("Cockpits/cockpit" + cockpitSeleted.ToString()), Vector3.zero, Quaternion.identity);

        currentCockpitData = currentCockpit.GetComponent<CockpitData>();
        PerformenceTest.cockpit = currentCockpit;
        PerformenceTest.cockpitSeat = currentCockpitData.seatObject;
        
        if(DroneSettings.isGunner)
        {
            // For a gunner the cockpit, camera target and avatar all move under the 360 screen so
            // they follow it; passing false keeps their local poses rather than their world poses.
            currentCockpit.transform.SetParent(virtual360.transform, false);

            
            Transform cameraTargetGunner = CameraController.Instance.transform;
            cameraTargetGunner.SetParent(virtual360.transform, false);
            cameraTargetGunner.localPosition = Vector3.zero;
            

            AvatarBase.Instance.transform.SetParent(gunnerData.avatarBase360, false);
        }

       // A "startmode" of "fpv" in the config hides the cockpit right after it is built;
       // CockpitChanged can show it again.
       if(ConfigLoader.configData.HasField("startmode") && ConfigLoader.configData["startmode"].str == "fpv")
       {
           currentCockpit.SetActive(false);
       }
        
    }

    /// <summary>
    /// Picks the stream URL by the saved quality: 0 high, 1 medium, 2 low; any other value leaves
    /// the URL empty.
    /// </summary>
    string GetStreamUrl(JSONObject stream)
    {
        string streamUrl = "";

        switch (LocalDataStore.Instance.videoQuality)
        {
            case 0:
                streamUrl = stream["high"].str;
                break;
            case 1:
                streamUrl = stream["medium"].str;
                break;
            case 2:
                streamUrl = stream["low"].str;
                break;
        }

        // The default video host is swapped for a configured server, e.g.
        // "video.ralvelix.example/x" becomes "<videoServer>/x".
        if(!string.IsNullOrEmpty(DroneSettings.videoServer))
        {
            streamUrl = streamUrl.Replace("video.ralvelix.example", DroneSettings.videoServer);
        }

        return streamUrl;
    }


    /// <summary>
    /// Prepares the drone video player for the session kind: replay room, recorded stream, live
    /// stereo or live normal. Every branch except the replay room reuses an existing
    /// DroneSettings.videoPlayer.
    /// </summary>
    private void initVideo()
    {
        if(DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            return;
        }
        Debug.Log("load video ");
        GameObject videoPrefab = null;
        
        if(DroneSettings.isReplayRoom)
        {
            if(DroneSettings.videoPlayer != null)
                Destroy(DroneSettings.videoPlayer.gameObject);
            // The replay room always builds a new player and stacks the virtual camera on the
            // player's camera so the cockpit renders over the video; isVideoLoaded then waits for
            // LoadVideo unless debug is on.
            DroneSettings.videoPlayer = Instantiate(videoObject).GetComponent<MediaPlayerCtrl>();
            DroneSettings.videoPlayer.OnVideoFirstFrameReady = LoadVideo;
            Camera videoMainCamera = DroneSettings.videoPlayer.GetComponentInChildren<Camera>();
            UniversalAdditionalCameraData universalCameraData = videoMainCamera.GetUniversalAdditionalCameraData();
            universalCameraData.cameraStack.Add(virtualCamera.GetComponent<Camera>());

            DroneSettings.videoPlayer.m_strFileName = GetStreamUrl(DroneSettings.streams["normal"]);
        }
        else if(DroneSettings.isRecordedVideoStream)
        {
            Debug.Log("recoded stream ");
            // Only "normal_", "stereo_" and "360_" prefixes choose a prefab; any other prefix leaves
            // videoPrefab null, which Instantiate cannot take if no player exists yet.
            if(DroneSettings.recordedVideoStreamType.StartsWith("normal_"))//localnormal
            {
                Debug.Log("normal stream ");
                videoPrefab = videoObject;
            }
            else if(DroneSettings.recordedVideoStreamType.StartsWith("stereo_")) //localstereo
            {
                videoPrefab = videoStereo;
                DroneSettings.isStereoVideo = true;
                virtualCameraRight.SetActive(true);
            }
            else if(DroneSettings.recordedVideoStreamType.StartsWith("360_")) //local360
            {
                videoPrefab = screen360Prefab;
            }

            // The prefab chosen above is only used when no player exists yet; an existing player
            // is kept whatever its kind.
            if(DroneSettings.videoPlayer == null)
            {
                DroneSettings.videoPlayer = Instantiate(videoPrefab).GetComponent<MediaPlayerCtrl>();
            }

            MediaPlayerCtrl mediaPlayer = DroneSettings.videoPlayer;

            mediaPlayer.OnVideoFirstFrameReady = LoadVideo;
            mediaPlayer.OnVideoError = VideoLoadError;
            mediaPlayer.m_strFileName = GetRecordedStreamUrl();
        }
        else if(DroneSettings.isStereoVideo)
        {
            if(DroneSettings.videoPlayer == null)
            {
                DroneSettings.videoPlayer = Instantiate(videoStereo).GetComponent<MediaPlayerCtrl>();
            }
            MediaPlayerCtrl mediaPlayer = DroneSettings.videoPlayer;

            mediaPlayer.OnVideoFirstFrameReady = LoadVideo;
            mediaPlayer.OnVideoError = VideoLoadError;
            mediaPlayer.m_strFileName = GetStreamUrl(DroneSettings.streams["stereo"]);
            
            // Stereo renders twice: the left video camera stacks the virtual camera and the right
            // one stacks virtualCameraRight.
            virtualCameraRight.SetActive(true);
            UniversalAdditionalCameraData leftCameraData = mediaPlayer.GetComponent<LiveVideoScreens>().leftCamera.GetUniversalAdditionalCameraData();
            UniversalAdditionalCameraData rightCameraData = mediaPlayer.GetComponent<LiveVideoScreens>().rightCamera.GetUniversalAdditionalCameraData();
            leftCameraData.cameraStack.Add(virtualCamera.GetComponent<Camera>());
            rightCameraData.cameraStack.Add(virtualCameraRight.GetComponent<Camera>());
        }
        else
        {
            initVideoNormal();
        }

        if(DroneSettings.debug)
        {
            isVideoLoaded = true;
        }
        
    }

    /// <summary>
    /// Maps the recorded stream prefix to the "normal", "stereo" or "360" stream entry; an
    /// unmatched prefix or a non-recorded session yields an empty string.
    /// </summary>
    string GetRecordedStreamUrl()
    {
        
        if(DroneSettings.isRecordedVideoStream)
        {
            Debug.Log("recoded stream ");
            if(DroneSettings.recordedVideoStreamType.StartsWith("normal_"))//localnormal
            {
                return GetStreamUrl(DroneSettings.streams["normal"]);
            }
            else if(DroneSettings.recordedVideoStreamType.StartsWith("stereo_")) //localstereo
            {
                return GetStreamUrl(DroneSettings.streams["stereo"]);
            }
            else if(DroneSettings.recordedVideoStreamType.StartsWith("360_")) //local360
            {
                return GetStreamUrl(DroneSettings.streams["360"]);
            }
        }

        return "";

    }

    /// <summary>
    /// Live mono video: reuses or creates the default player, stacks the virtual camera over its
    /// camera, sets the normal stream URL and hooks the load callbacks.
    /// </summary>
    void initVideoNormal()
    {
        if(DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
        {
            // In the simulator only a local video object is created, and only when
            // LocalVideoControl has no instance yet.
            if(LocalVideoControl.instace == null)
            {
                Instantiate(localVideoObject);
            }
            return;
        }

        if(DroneSettings.videoPlayer == null)
        {
            DroneSettings.videoPlayer = Instantiate(videoObject).GetComponent<MediaPlayerCtrl>();
        }
        MediaPlayerCtrl mediaPlayer = DroneSettings.videoPlayer;
        Camera videoMainCamera = mediaPlayer.GetComponentInChildren<Camera>();
        UniversalAdditionalCameraData universalCameraData = videoMainCamera.GetUniversalAdditionalCameraData();
        universalCameraData.cameraStack.Add(virtualCamera.GetComponent<Camera>());

        if(DroneSettings.userType == UserType.PUBLIC_OBSERVER)
        {
            mediaPlayer.m_strFileName = GetStreamUrl(DroneSettings.streams["normal"]);
        }
        else
        {
            mediaPlayer.m_strFileName = GetStreamUrl(DroneSettings.streams["normal"]);
        }
        
        mediaPlayer.OnVideoFirstFrameReady = LoadVideo;
        mediaPlayer.OnVideoError = VideoLoadError;

        // A replay room marks the video loaded straight away rather than waiting for LoadVideo.
        if(DroneSettings.isReplayRoom)
        {
            isVideoLoaded = true;
        }
        
    }
    /// <summary>
    /// Called by the player when its first frame is ready; this is the usual way isVideoLoaded
    /// turns true.
    /// </summary>
    public void LoadVideo()
    {
        Debug.Log("Replay video loaded" + Time.time);
        isVideoLoaded = true;
    }

    /// <summary>
    /// Called by the player on failure; keeps the latest error code and leaves isVideoLoadError set
    /// until ReleaseObjects clears it.
    /// </summary>
    public void VideoLoadError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        isVideoLoadError = true;
        videoErrorCode = errorCode;
        Debug.Log(" Problem with video connection, please contact flight coordinator. Error code " + errorCode);
    }
}
