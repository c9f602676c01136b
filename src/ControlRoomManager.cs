/*
 * Builds and drives the control room screen. On Start it centres the Mapbox map from static sector
 * fields, subscribes to Smartfox events and fills a list with one row per camera from
 * CameraListInfo and one per drone or gimbal room. Each row gets a running serial number that keys
 * the items table, while drones are kept by room id and cameras by serial number, so selection
 * goes from a row to its DroneInfo through ControlListItem.roomId. Telemetry handlers look up the
 * room, ignore unknown ids, update the stored DroneInfo, the row icons and both markers, and raise
 * OnDroneItemSelectedUpdate only for the selected drone. A scan mission event clears the old route
 * and starts a coroutine that fetches the mission over HTTP and draws it as a map line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Utils;
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// Only CAMERA rows are resolved through the cameras table when selected; the other kinds resolve
/// through drones by room id.
/// </summary>
public enum ItemType {
    DRONE,
    CAMERA,
    GIMBAL
}

/// <summary>
/// Wraps one raw entry of CameraListInfo, passed unchanged to OnCameraItemSelected listeners.
/// </summary>
public class CameraInfo
{
    public JSONObject data;    
}

/// <summary>
/// Per-room state stored in the drones table under roomID and handed to selection listeners; it
/// links the room to its list row, 2D marker, 3D marker and mission line.
/// </summary>
public class DroneInfo
{
    /// <summary>
    /// Same value as the row's key in items; removal compares it with prevSelected.
    /// </summary>
    public int SN;
    public int roomID;
    public string roomName;
    public string streamurl;
    public int leftcode;
    public int observerCode;
    public int uid;
    public float droneAltitude;
    public ItemType type;

    /// <summary>
    /// Copied from the connect message; rooms are created only when it is 1.
    /// </summary>
    public int s;
    public bool missionLoaded;
    public int currentMission;

    /// <summary>
    /// These four values are overwritten by the telemetry handlers; wifiSingal starts at 100 when
    /// the room connects.
    /// </summary>
    public int batteryLevel;
    public float speed;
    public int wifiSingal;
    public float angle;


    public ControlListItem item;
    public DroneMarker marker;

    /// <summary>
    /// Null until a mission with at least one sequence point loads, and set back to null when a new
    /// scan starts.
    /// </summary>
    public MapLine missionLine;
    public JSONObject missionData;

    public DroneMarker3D marker3D;
}

public class ControlRoomManager : MonoBehaviour
{
    public static ControlRoomManager instance;

    /// <summary>
    /// Each event starts with an empty delegate so it can be raised without a null check when
    /// nobody subscribes.
    /// </summary>
    public static event Action<DroneInfo> OnDroneItemSelected = delegate(DroneInfo a) { };
    public static event Action<DroneInfo> OnDroneItemSelectedUpdate = delegate(DroneInfo a) { };
    public static event Action<CameraInfo> OnCameraItemSelected = delegate(CameraInfo a) { };
    
    public static event Action OnSelectedMissionUpdate = delegate() {};

    public Dictionary<int, DroneInfo> Drones
    {
        get
        {
            return drones;
        }
        set
        {
            drones = value;
        }
    }

    /// <summary>
    /// Static sector values must be set before this scene starts; Start and OnResetMapClicked read
    /// the centre and zoom.
    /// </summary>
    public static string sectorName;
    public static double centerLat;
    public static double centerLon,
        topleftLat ,topleftLon ,bottomrightLat ,bottomrightLon;
    public static int zoomLevel;

    /// <summary>
    /// Array of camera entries read by index for camerea_name, camera_lat, camera_lng,
    /// camera_degrees and camera_type; LoadCameraList reads its Count, so it must be assigned
    /// before Start.
    /// </summary>
    public static JSONObject CameraListInfo;

    [SerializeField]
    private AbstractMap _mapManager;

    [SerializeField]
    private Transform controlListRoot;
    [SerializeField]
    private GameObject listItemPrefab;

    [SerializeField]
    private MapMarkersMapbox markerManager;

    [SerializeField]
    private Sprite droneInFlight, droneInWaiting, droneOnGround, flag, takeOver,cameraIcon2d, cameraIcon360;



    [SerializeField]
    private TMP_Text sectorNameText;

    /// <summary>
    /// Serial number of the highlighted row, or -1 when none, so the old highlight can be cleared.
    /// </summary>
    private int prevSelected = -1;
    /// <summary>
    /// One counter for cameras and drones alike: the first row gets 1, every later row the next
    /// number, and numbers are not reused after a removal.
    /// </summary>
    private int serialNumber = 0;
    /// <summary>
    /// drones is keyed by room id, while cameras and items are keyed by serial number.
    /// </summary>
    private Dictionary<int, DroneInfo> drones = new Dictionary<int, DroneInfo>();
    private Dictionary<int, CameraInfo> cameras = new Dictionary<int, CameraInfo>();
    private Dictionary<int, ControlListItem> items = new Dictionary<int, ControlListItem>();

    /// <summary>
    /// Room id of the selected drone or gimbal, or -1 when a camera or nothing is selected; static
    /// so other components can read it.
    /// </summary>
    public static int selectedDrone = -1;

    /// <summary>
    /// Setting instance in Awake makes it available to other components during their Start.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// The map is centred and MapData is handed to DroneSettings, handlers are attached, then
    /// LoadCameraList adds camera rows before replaying drones cached in
    /// SmartfoxManager.sectorSFSO, so cameras take the lowest serial numbers.
    /// </summary>
    void Start()
    {
        MapData mapData = new MapData();
        DroneSettings.mapData = mapData;
        mapData.centerLatitude = centerLat;
        mapData.centerLongitude = centerLon;
        Vector2d mapbox = new Vector2d(centerLat, centerLon);
        _mapManager.UpdateMap(mapbox, (float)zoomLevel);
        SmartfoxPublicMessages.OnDroneConnect += OnDroneConnect;

        SmartfoxManager.instance.updateMapPosition += UpdateDronePosition;

        SmartfoxPublicMessages.OnMultiDronestatus += MultiDronestatus;
        SmartfoxPublicMessages.OnMultiMissionstatus += MultiMissionstatus;
        SmartfoxPublicMessages.OnMultiAutopilot += MultiAutopilot;

        SmartfoxManager.batteryLevel += MultiBattery;
        SmartfoxManager.wifiStrength += WifiSignal;
        SmartfoxManager.droneSpeed += DroneSpeed;
        SmartfoxManager.screenAngle += ScreenAngle;

        SmartfoxPublicMessages.OnScanMission += ScanMission;

        LoadCameraList();
        sectorNameText.text = sectorName;
    }

    /// <summary>
    /// Detaches every handler added in Start so the static events stop calling into this destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        SmartfoxPublicMessages.OnDroneConnect -= OnDroneConnect;

        SmartfoxManager.instance.updateMapPosition -= UpdateDronePosition;

        SmartfoxPublicMessages.OnMultiDronestatus -= MultiDronestatus;
        SmartfoxPublicMessages.OnMultiMissionstatus -= MultiMissionstatus;
        SmartfoxPublicMessages.OnMultiAutopilot -= MultiAutopilot;

        SmartfoxManager.batteryLevel -= MultiBattery;
        SmartfoxManager.wifiStrength -= WifiSignal;
        SmartfoxManager.droneSpeed -= DroneSpeed;
        SmartfoxManager.screenAngle -= ScreenAngle;

        SmartfoxPublicMessages.OnScanMission -= ScanMission;
    }

    /// <summary>
    /// Restores the centre and zoom used in Start, undoing any pan or zoom.
    /// </summary>
    public void OnResetMapClicked()
    {
        Vector2d mapbox = new Vector2d(centerLat, centerLon);
        _mapManager.UpdateMap(mapbox, (float)zoomLevel);
    }
    /// <summary>
    /// Fetches the room's scan missions and, for each entry under info[scanMode] whose missionId
    /// string equals missionId, stores the entry as missionData and draws its sequence_points as a
    /// line. A network or HTTP error only logs, and a reply whose success isn't 1 changes nothing.
    /// </summary>
    IEnumerator LoadActiveMissions(string scanMode, int missionId, int roomId)
    {
        string url = DroneSettings.GetUrl("ScanMissions", roomId.ToString() ?? "");
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            // Request and wait for the desired page.
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("load mission Error");
            }
            else
            {
                string msgFromServer = uwr.downloadHandler.text;
                JSONObject j = new JSONObject(msgFromServer, -2, false, false);
                if ((int)j["success"].n == 1)
                {
                    for (int i = 0; i < j["info"][scanMode].Count; i++)
                    {
                        if (j["info"][scanMode][i]["missionId"].str == (missionId.ToString() ?? ""))
                        {
                            JSONObject info = j["info"][scanMode][i];

                            //load sequence_points
                            if (j["info"][scanMode][i]["sequence_points"].Count > 0)
                            {
                                Vector2d[] points = new Vector2d[info["sequence_points"].Count];
                                for (int m = 0; m < info["sequence_points"].Count; m++)
                                {

                                    // A value that fails to parse leaves 0 in that coordinate; x
                                    // holds latitude and y longitude, the order used for every
                                    // Vector2d here.
                                    System.Double.TryParse(info["sequence_points"][m]["latitude"].str, out points[m].x);
                                    System.Double.TryParse(info["sequence_points"][m]["longitude"].str, out points[m].y);
                                }
                                drones[roomId].missionLine = markerManager.AddLine(points);
                            }
                            drones[roomId].missionData = info;
                            // Listeners hear of the new mission only if the room is still the
                            // selected one when the request finishes.
                            if(roomId == selectedDrone)
                            {
                                OnSelectedMissionUpdate();
                            }

                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// Creates one list row, one click handler and one map marker per camera, storing each under
    /// the next serial number, then replays cached sector drones.
    /// </summary>
    void LoadCameraList()
    {
        Debug.Log("load list " + CameraListInfo.Count);
        for (int i = 0; i < CameraListInfo.Count; i++)
        {

            GameObject go_ = Instantiate(listItemPrefab, controlListRoot);
            var item = go_.GetComponent<ControlListItem>();
            item.itemName.text = CameraListInfo[i]["camerea_name"].str;
            serialNumber++;
            item.snText.text = serialNumber.ToString() ?? "";
            item.sn = serialNumber;
            item.type = ItemType.CAMERA;
            item.id.text = "";
            items.Add(serialNumber, item);



            // Fields that fail to parse stay 0; the coordinates use invariant culture, so the
            // decimal separator must be a dot.
            double latitude = 0;
            double longitude = 0;
            int angle = 0;
            int type = 0;

            double.TryParse(CameraListInfo[i]["camera_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude);
            double.TryParse(CameraListInfo[i]["camera_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
            int.TryParse(CameraListInfo[i]["camera_degrees"].str, out angle);
            int.TryParse(CameraListInfo[i]["camera_type"].str, out type);

            // camera_type 0 shows the 2D icon and any other value the 360 icon; a failed parse
            // yields 0 and so the 2D icon.
            item.status1.sprite = (type == 0) ? cameraIcon2d : cameraIcon360;
            item.status1.SetNativeSize();


            // A local copy gives each click listener its own row number instead of the shared
            // counter that later rows keep raising.
            int index = serialNumber;

            CameraInfo info = new CameraInfo();

            info.data = CameraListInfo[i];

            go_.GetComponent<Button>().onClick.AddListener(() => {
                OnItemSeleted(index);
            });

            CameraMarker camera = markerManager.AddCameraMarker(latitude, longitude);
            camera.markerName.text = CameraListInfo[i]["camerea_name"].str;
            camera.markerSN.text = serialNumber.ToString() ?? "";
            camera.InitMarker(angle, type);

            
            cameras.Add(serialNumber, info);
        }

        // Drones already listed in the sector object go through OnDroneConnect, so they appear
        // after all cameras.
        if(SmartfoxManager.sectorSFSO != null)
        {
            Debug.Log("sector objects " + SmartfoxManager.sectorSFSO.ToJson());

            ISFSArray list = SmartfoxManager.sectorSFSO.GetSFSArray("list");
            if(list != null)
            {
                for(int i = 0; i< list.Size(); i++)
                {
                    ISFSObject tmp = list.GetSFSObject(i);
                    OnDroneConnect(tmp);
                }
            }

        }
    }
    /// <summary>
    /// Moves the highlight to row id and raises the camera or drone selection event. Selecting a
    /// drone hides its own 3D marker and shows the previously selected drone's again; selecting a
    /// camera only shows the previous one and clears selectedDrone.
    /// </summary>
    void OnItemSeleted(int id)
    {

        if (prevSelected != -1)
        {
            items[prevSelected].SetSelected(false);
        }
        items[id].SetSelected(true);

        if (items[id].type == ItemType.CAMERA)
        {
            OnCameraItemSelected(cameras[id]);

            if (selectedDrone != -1)
            {
                drones[selectedDrone].marker3D.gameObject.SetActive(true);
            }
            selectedDrone = -1;

        }
        else
        {
            // The event fires before selectedDrone changes, so a listener reading selectedDrone
            // still sees the previous room.
            OnDroneItemSelected(drones[items[id].roomId]);
            if (selectedDrone != -1)
            {
                drones[selectedDrone].marker3D.gameObject.SetActive(true);
            }
            selectedDrone = items[id].roomId;
            // Raised on every drone selection, so listeners may find missionData still null.
            OnSelectedMissionUpdate();
            drones[selectedDrone].marker3D.gameObject.SetActive(false);
        }
        prevSelected = id;
    }

    /// <summary>
    /// Adds or removes a room depending on s, which defaults to 1 when absent. A known room with s
    /// 1 or an unknown room with s 0 is ignored, so duplicate connects create nothing. For example,
    /// with three cameras listed, the first drone gets serial 4, its row is items[4] and its info
    /// sits under its roomId.
    /// </summary>
    void OnDroneConnect(ISFSObject sfso)
    {
        int roomId = sfso.GetInt("roomId");

        Debug.Log("droneconnect roomid " + roomId.ToString());
        int s = 1;

        if (sfso.ContainsKey("s"))
        {
            s = sfso.GetInt("s");
        }

        if (!drones.ContainsKey(roomId) && s == 1)
        {
            string roomName = sfso.GetUtfString("roomName");
            string urlparam = sfso.GetUtfString("streamurl");
            int leftcode = sfso.GetInt("lcode");
            int observerCode = sfso.GetInt("ocode");
            int uid = sfso.GetInt("uId");
            int type = sfso.GetInt("t");
            GameObject go_ = Instantiate(listItemPrefab, controlListRoot);
            var item = go_.GetComponent<ControlListItem>();
            item.itemName.text = roomName;
            serialNumber++;
            item.snText.text = serialNumber.ToString() ?? "";
            item.sn = serialNumber;
            // A t value of 1 marks a gimbal room; it is stored in the drone table.
            item.type = type == 1 ? ItemType.GIMBAL : ItemType.DRONE;
            item.id.text = "";
            item.roomId = roomId;
            items.Add(serialNumber, item);
            int index = serialNumber;
            go_.GetComponent<Button>().onClick.AddListener(() => {
                OnItemSeleted(index);
            });


            DroneInfo info = new DroneInfo();
            info.SN = serialNumber;
            info.roomID = roomId;
            info.roomName = roomName;
            info.leftcode = leftcode;
            info.observerCode = observerCode;
            info.uid = uid;
            info.s = s;
            info.streamurl = urlparam;
            info.item = item;
            info.wifiSingal = 100;
            info.type = type == 1 ? ItemType.GIMBAL : ItemType.DRONE;
            drones.Add(roomId, info);


            //add to mapmarker
            DroneMarker marker = markerManager.AddDrone(centerLat, centerLon);
            marker.markerName.text = roomName;
            marker.markerSN.text = serialNumber.ToString() ?? "";
            marker.batteryText.text = "";
            marker.heightText.text = "";
            marker.speedText.text = "";
            info.marker = marker;

            marker.gameObject.SetActive(false);

            //add to 3d maker
            DroneMarker3D marker3D = ARSystem.instance.AddDroneMareker3D();
            marker3D.droneNameText.text = roomName;
            marker3D.dronePosText.text = serialNumber.ToString() ?? "";
            info.marker3D = marker3D;
        }

        else if (drones.ContainsKey(roomId) && s == 0)
        {
            // If this room's row is highlighted, listeners get null and both selection fields
            // reset before the row goes away.
            if (prevSelected == drones[roomId].SN)
            {
                OnDroneItemSelected(null);
                prevSelected = -1;
                selectedDrone = -1;
            }
            // The row, 2D marker, optional mission line and 3D marker are released before the
            // entry is dropped, since they are reached only through it.
            items.Remove(drones[roomId].SN);
            Destroy(drones[roomId].item.gameObject);


            markerManager.RemoveMarker(drones[roomId].marker);
            if (drones[roomId].missionLine != null)
            {
                markerManager.RemoveLine(drones[roomId].missionLine);
            }

            Destroy(drones[roomId].marker3D.gameObject);
            drones.Remove(roomId);
        }

    }

    /// <summary>
    /// Arguments arrive as longitude then latitude; Vector2d and SetTargetPosition take latitude
    /// first. Positions for rooms not yet connected are dropped.
    /// </summary>
    void UpdateDronePosition(double lon, double lat, double alt, int roomId)
    {
        if (!drones.ContainsKey(roomId))
        {
            return;
        }

        drones[roomId].marker.geoLoaction = new Vector2d(lat, lon);

        drones[roomId].marker3D.SetTargetPosition(lat, lon, alt);

        drones[roomId].droneAltitude = (float)alt;
        drones[roomId].marker.gameObject.SetActive(true);


        if (selectedDrone == roomId)
        {
            OnDroneItemSelectedUpdate(drones[roomId]);
        }
    }



    /// <summary>
    /// Status 0, 1 and 2 choose the droneInFlight, droneInWaiting and droneOnGround sprites; any
    /// other value keeps the current sprite but still resizes it.
    /// </summary>
    void MultiDronestatus(int s, int roomId)
    {
        Debug.Log("Multi drone Status " + s.ToString());
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        switch (s)
        {
            case 0:
                drones[roomId].item.status1.sprite = droneInFlight;
                
                break;
            case 1:
                drones[roomId].item.status1.sprite = droneInWaiting;
                break;
            case 2:
                drones[roomId].item.status1.sprite = droneOnGround;
                break;
        }
        drones[roomId].item.status1.SetNativeSize();

    }

    /// <summary>
    /// Codes 0, 1 and 2 show status2 in a fixed RGB colour, yellow or green; -2 hides it and other
    /// codes leave it as it was.
    /// </summary>
    void MultiMissionstatus(int s, int roomId)
    {
        Debug.Log("Multi mission Status " + s.ToString());
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        switch (s)
        {
            case 0:

                drones[roomId].item.status2.gameObject.SetActive(true);
                drones[roomId].item.status2.color = new Color(170f / 255f, 242f / 255f, 249f / 255f);
                break;
            case 1:

                drones[roomId].item.status2.gameObject.SetActive(true);
                drones[roomId].item.status2.color = Color.yellow;
                break;
            case 2:


                drones[roomId].item.status2.gameObject.SetActive(true);
                drones[roomId].item.status2.color = Color.green;
                break;
            case -2:
                drones[roomId].item.status2.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// status4 is visible only while s is 0.
    /// </summary>
    void MultiAutopilot(int s, int roomId)
    {
        Debug.Log("Multi auto Status " + s.ToString());
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        drones[roomId].item.status4.gameObject.SetActive(s == 0);
    }

    /// <summary>
    /// Levels above 70 show green, 31 to 70 yellow, and 30 or below red, on both the list row and
    /// the map marker; for example 70 is yellow and 71 green.
    /// </summary>
    void MultiBattery(int level, int roomId)
    {

        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        drones[roomId].batteryLevel = level;
        drones[roomId].item.status3.gameObject.SetActive(true);
        if (level > 70)
        {
            drones[roomId].item.status3.color = Color.green;
        }
        else if (level > 30)
        {
            drones[roomId].item.status3.color = Color.yellow;
        }
        else
        {
            drones[roomId].item.status3.color = Color.red;
        }

        if (drones[roomId].marker != null)
        {
            drones[roomId].marker.batteryText.text = level.ToString() + "%";


            if (level > 70)
            {
                drones[roomId].marker.batteryImage.color = Color.green;
            }
            else if (level > 30)
            {
                drones[roomId].marker.batteryImage.color = Color.yellow;
            }
            else
            {
                drones[roomId].marker.batteryImage.color = Color.red;
            }
        }


        if (selectedDrone == roomId)
        {
            OnDroneItemSelectedUpdate(drones[roomId]);
        }
    }

    /// <summary>
    /// Stores the level and refreshes selection listeners; the list row does not change.
    /// </summary>
    void WifiSignal(int level, int roomId)
    {
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        drones[roomId].wifiSingal = level;
        if (selectedDrone == roomId)
        {
            OnDroneItemSelectedUpdate(drones[roomId]);
        }
    }

    /// <summary>
    /// Stores the speed and refreshes selection listeners; the list row does not change.
    /// </summary>
    void DroneSpeed(float speed, int roomId)
    {
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        drones[roomId].speed = speed;
        if (selectedDrone == roomId)
        {
            OnDroneItemSelectedUpdate(drones[roomId]);
        }
    }


    /// <summary>
    /// Only pan is used: it turns the 2D icon about its z axis by -pan and sets the 3D marker's
    /// target heading.
    /// </summary>
    public void ScreenAngle(float tilt, float pan, float roll, int roomId)
    {
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        drones[roomId].angle = pan;
        drones[roomId].marker.droneTrans.localRotation = Quaternion.Euler(0.0f, 0.0f, -pan);
        drones[roomId].marker3D.SetTargetRotation(pan);

        if (selectedDrone == roomId)
        {
            OnDroneItemSelectedUpdate(drones[roomId]);
        }
    }


    /// <summary>
    /// Clears the old route and mission status icon, shows the mission id on the row, then loads
    /// the route asynchronously, so missionLine stays null until the request finishes.
    /// </summary>
    public void ScanMission(string scanMode, int missionId, int roomId)
    {
        if (!drones.ContainsKey(roomId))
        {
            return;
        }
        if (drones[roomId].missionLine != null)
        {
            markerManager.RemoveLine(drones[roomId].missionLine);
            drones[roomId].missionLine = null;
        }
        drones[roomId].item.status2.gameObject.SetActive(false);

        drones[roomId].currentMission = missionId;
        drones[roomId].item.id.text = missionId.ToString() ?? "";
        StartCoroutine(LoadActiveMissions(scanMode, missionId, roomId));
    }
    /// <summary>
    /// Application.Quit has no effect when running inside the Unity editor.
    /// </summary>
    public void OnExitClicked()
    {
        Application.Quit();
    }
}
