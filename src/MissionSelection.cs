/*
 * Loads the room's scan missions from a web endpoint, lists them under four scan-mode tabs, and
 * keeps the chosen tab, row and mission in step with other clients through SmartfoxPublicMessages.
 * LoadMissions fills data and, unless a mission was opened directly through selectedObject, builds
 * one clickable row per mission. Clicks and tab changes update missionSelectedIndex, which holds
 * one remembered row per mode, and send sync messages. SelectMission or a remote ScanMission
 * confirmation then sets the static missionData and raises OnmissionSelect and a cockpit title
 * event. SelectMission also loads AR markers and a ground camera list for the main pilot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using Sfs2X.Entities.Data;
using System.Globalization;

public class MissionSelection : MonoBehaviour
{
    /// <summary>
    /// LoadMissions compares this with each parsed missionId to preselect a mission while building
    /// the list.
    /// </summary>
    public static int selectedMissionId;
    [SerializeField] private GameObject missionItemPrefab;
    [SerializeField] private GameObject missionItemNonePrefab;
    [SerializeField] private Button selectButton;

    public Transform circleParent;
    public Transform panoParent;
    public Transform waypointParent;
    public Transform areaParent;

    public Transform groundCamerasParent;
    public GameObject groundCameraTab;

    public TabControl tabControlScanMode;

    /// <summary>
    /// Remembered row for each scan mode, indexed like scanModes. Each entry is 0 until a row is
    /// picked, so the first row counts as selected.
    /// </summary>
    private int[] missionSelectedIndex = new int[4];
    /// <summary>
    /// Tab ids, the keys of data["info"] and the keys of missions all follow this order: 0 CIRCLE,
    /// 1 PANORAMA, 2 WAYPOINT, 3 AREA.
    /// </summary>
    public string[] scanModes = new string[4] { "CIRCLE", "PANORAMA", "WAYPOINT", "AREA" };
    private JSONObject data;
    public static JSONObject missionData;
    public static JSONObject groundCameraData;
    private Transform[] parents;
    /// <summary>
    /// List rows per mode, keyed by row index; this is filled only when LoadMissions builds the
    /// list.
    /// </summary>
    private Dictionary<string, Dictionary<int,MissionItem>> missions = new Dictionary<string, Dictionary<int, MissionItem>>
    {
        { "CIRCLE", new Dictionary<int, MissionItem>()}, 
        { "PANORAMA" , new Dictionary<int, MissionItem>()}, 
        { "WAYPOINT" , new Dictionary<int, MissionItem>()}, 
        { "AREA" , new Dictionary<int, MissionItem>()}, 
    };
    /// <summary>
    /// Raised with the scan-mode index and the row index; the empty default body lets it be invoked
    /// with no subscribers.
    /// </summary>
    public static event Action<int, int> OnmissionSelect = (a, b) => { };
    public static event Action groundCameraUpdated = () => { };
    private MissionItem[] groundCameraItems;
    /// <summary>
    /// The cameraInfo of the mission whose camera list is shown, which a remote confirmation
    /// does not replace.
    /// </summary>
    private JSONObject groundCameraInfo;
    /// <summary>
    /// When this is set before Start, LoadMissions opens the mission it names by "scanMode" and
    /// "mId" instead of building the list.
    /// </summary>
    public static ISFSObject selectedObject = null;
    /// <summary>
    /// Index into groundCameraItems of the highlighted camera; it is reset to 0 whenever the camera
    /// list is rebuilt.
    /// </summary>
    private int cameraSelectedId = 0;

    #region Initializaton
    private void Start()
    {
        missionSelectedIndex = new int[4];
        // Uses the same order as scanModes, so parents[i] receives the rows for scanModes[i].
        parents = new Transform[] { circleParent, panoParent, waypointParent, areaParent };

        StartCoroutine(LoadMissions());
        // Stays disabled until MissionItemClicked enables it.
        selectButton.interactable = false;

        tabControlScanMode.OnTabSelect += TabChanged;

        SmartfoxPublicMessages.OnScanMissionSync += ScanMissionSync;
        SmartfoxPublicMessages.OnScanMission += ScanMission;
    }

    private void OnDestroy()
    {
        tabControlScanMode.OnTabSelect -= TabChanged;
        SmartfoxPublicMessages.OnScanMissionSync -= ScanMissionSync;
        SmartfoxPublicMessages.OnScanMission -= ScanMission;
    }

    public void TabChanged(int id)
    {
        Debug.Log("Tab changed " + id);
        // Observers follow tab changes but never send them.
        if (!DroneSettings.isObserver)
        {
            SmartfoxManager.instance.sfsPublicMessages.SendScanMissionSync(
            id ,
            missionSelectedIndex[id]
            );
        }
    }

    /// <summary>
    /// Applies a remote tab and row choice locally without sending it back. The row needs the list
    /// items for that mode to exist.
    /// </summary>
    private void ScanMissionSync(int scanMode , int missionIndex)
    {
        Debug.Log("scan mission "+scanMode+" "+missionIndex);
        tabControlScanMode.SetTabSelected(scanMode);
        // The row is left alone while that mode's list has no such row: an empty mode, a list
        // still loading, or a mission opened directly, which builds none.
        if (!missions[scanModes[scanMode]].ContainsKey(missionIndex)) { return; }
        missions[scanModes[scanMode]][missionIndex].GetComponent<Button>().Select();

        // The old highlight is cleared before the new one is set, so repeating the current row
        // leaves it highlighted. The old row exists, because missionSelectedIndex only holds built
        // rows or 0, and this mode has at least one row.
        missions[scanModes[scanMode]][missionSelectedIndex[scanMode]].SetItemSelected(false);
        missions[scanModes[scanMode]][missionIndex].SetItemSelected(true);

        missionSelectedIndex[scanMode] = missionIndex;
    }

    private void ScanMission(string scanMode , int missionId , int roomId)
    {
        // A confirmation that arrives before LoadMissions stores data is dropped.
        if (data == null) { return; }
        
        // An unknown id falls back to row 0 and an unknown mode to index 0, because both lookups
        // return 0 when nothing matches.
        int missionIndex = GetMissionIndex(scanMode , missionId.ToString());
        int scanModeIndex = GetScanModeIndex(scanMode);

        // Unlike SelectMission, a remote confirmation loads no markers or camera list.
        missionData = data["info"][scanMode][missionIndex];
            
        OnmissionSelect(scanModeIndex, missionIndex);
        EventManager.Instance.Dispatch<CockpitTitleChangeEvent>(new CockpitTitleChangeEvent() { title = missionData["mission_name"].str });

    }

    private int GetMissionIndex( string scanMode, string mIdStr)
    {
        // Linear scan comparing the missionId strings; the first match wins.
        for (int i = 0; i < data["info"][scanMode].Count; i++)
        {
            if (mIdStr == data["info"][scanMode][i]["missionId"].str)
            {
                return i;
            }
        }
        return 0;
    }


    private int GetScanModeIndex(string modeStr)
    {
        for (int i = 0; i < scanModes.Length; i++)
        {
            if (modeStr == scanModes[i])
            {
                return i;
            }
        }
        return 0;
    }

    IEnumerator LoadMissions()
    {
        string loadUrl = DroneSettings.GetUrl("ScanMissions",DroneSettings.roomID.ToString());
        Debug.Log("selected mission id "+selectedMissionId);
        using (UnityWebRequest uwr = UnityWebRequest.Get(loadUrl))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("load mission Error");
            }
            else
            {
                JSONObject reply = new JSONObject(uwr.downloadHandler.text);
                // A reply whose "success" is not 1 leaves data null, so later ScanMission calls
                // return early.
                if ((int)reply["success"].n == 1)
                {
                    data = reply;
                    string scanMode = "";
                    int scanModeIndex = 0;
                    int missionIndex = 0;

                    // For a mission opened directly, its row is resolved and announced but no list
                    // rows are built, so ScanMissionSync later finds no rows to select.
                    if (selectedObject != null)
                    {
                        scanMode = selectedObject.GetUtfString("scanMode");
                        int missionID = selectedObject.GetInt("mId");
                        scanModeIndex = GetScanModeIndex(scanMode);
                        missionIndex = GetMissionIndex(scanMode, missionID.ToString());

                        missionData = data["info"][scanMode][missionIndex];
            
                        OnmissionSelect(scanModeIndex, missionIndex);
                        LoadMarkers(scanMode, missionIndex);
                        EventManager.Instance.Dispatch<CockpitTitleChangeEvent>(new CockpitTitleChangeEvent() { title = missionData["mission_name"].str });
                    
                    }
                    else
                    {
                        for (int i = 0; i < scanModes.Length; i++)
                        {
                            string sceneMode = scanModes[i];
                            for (int j = 0; j < data["info"][sceneMode].Count; j++)
                            {
                                // These are copies of j and i for the click lambda. The loop
                                // variables keep changing, so capturing them directly would give
                                // every row the values they hold after the loop ends.
                                int missionIndexTemp = j;
                                int scanModeIndexTemp = i;
                                MissionItem missionItem = Instantiate(missionItemPrefab, parents[i]).GetComponent<MissionItem>();

                                // Add button Click Callback
                                string mIdStr = data["info"][sceneMode][j]["missionId"].str;
                                int mId = -2;
                                int.TryParse(mIdStr, out mId);

                                missionItem.missionIdText.text = data["info"][sceneMode][j]["missionId"].str;
                                missionItem.missionNameText.text = data["info"][sceneMode][j]["mission_name"].str;
                                // Rows are keyed by their index in data["info"][mode], the same
                                // index that MissionItemClicked and the sync messages use.
                                missions[scanModes[i]].Add(j, missionItem);
                                missionItem.GetComponent<Button>()
                                    .onClick
                                    .AddListener(
                                        () =>
                                        {
                                            MissionItemClicked(scanModeIndexTemp, missionIndexTemp);
                                        }
                                    );

                                // Each row whose id matches is announced as it is built. With
                                // duplicate ids, the last match decides missionData and the
                                // markers.
                                if (selectedMissionId == mId)
                                {
                                    missionIndex = j;
                                    scanMode = scanModes[i];
                                    scanModeIndex = i;
                                    missionData = data["info"][scanMode][missionIndex];
            
                                    OnmissionSelect(scanModeIndex, missionIndex);
                                    LoadMarkers(scanMode, missionIndex);
                                    EventManager.Instance.Dispatch<CockpitTitleChangeEvent>(new CockpitTitleChangeEvent() { title = missionData["mission_name"].str });
                                }

                            }
                        }
                    }                    
                }
            }
        }
    }

    void MissionItemClicked(int scanModeIndex , int missionIndex)
    {
        // The previous highlight in this mode is cleared first, so clicking the current row keeps
        // it highlighted.
        missions
            [scanModes[scanModeIndex]]
            [missionSelectedIndex[scanModeIndex]]
            .SetItemSelected(false);

        missions
            [scanModes[scanModeIndex]]
            [missionIndex]
            .SetItemSelected(true);

        selectButton.interactable = true;
        missionSelectedIndex[scanModeIndex] = missionIndex;


        // Sends the visible tab together with the row; unlike TabChanged, this call does not check
        // isObserver.
        SmartfoxManager.instance.sfsPublicMessages.SendScanMissionSync(
            tabControlScanMode.TabSelectedId,
            missionSelectedIndex[scanModeIndex]
        );
    }
    #endregion


    #region Select
    public void SelectMission()
    {
        int mId = 0;
        // The selection comes from the visible tab and that tab's remembered row.
        string scanMode = scanModes[tabControlScanMode.TabSelectedId];
        
        // An empty mode sends nothing and leaves missionData as it was.
        if (data["info"][scanMode].Count > 0)
        {
            // A missionId that is not an integer leaves mId at 0 after TryParse.
            int.TryParse(data["info"][scanMode][missionSelectedIndex[tabControlScanMode.TabSelectedId]]["missionId"].str, out mId);
            SmartfoxManager.instance.sfsPublicMessages.SendScanMission(
                scanModes[tabControlScanMode.TabSelectedId],
                mId
            );

            missionData = data["info"][scanMode][missionSelectedIndex[tabControlScanMode.TabSelectedId]] ;
            
            OnmissionSelect(tabControlScanMode.TabSelectedId , missionSelectedIndex[tabControlScanMode.TabSelectedId]);
            EventManager.Instance.Dispatch<CockpitTitleChangeEvent>(new CockpitTitleChangeEvent() { title = missionData["mission_name"].str });

            // Only the main pilot loads markers and ground cameras; LoadMarkers checks this again
            // for its other callers.
            if (DroneSettings.isMainPilot)
            {
                int missionIndex = missionSelectedIndex[tabControlScanMode.TabSelectedId];
                LoadMarkers(scanMode, missionIndex);
                LoadGroudCameraTab(scanMode, missionIndex);
            }
        }
    }

    private void LoadGroudCameraTab(string scaneMode , int missionIndex)
    {
        // For example, a mission with three cameraInfo entries gets rows 0, 1 and 2, each labelled
        // with its index and named by its camerea_name.
        int cameraCount = data["info"][scaneMode][missionIndex]["cameraInfo"].Count;
        
        if (cameraCount > 0)
        {
            // Rows from the previously shown mission are destroyed before the array is replaced.
            if (groundCameraItems != null)
            {
                for (int i = 0; i < groundCameraItems.Length; i++)
                {
                    Destroy(groundCameraItems[i].gameObject);
                }
            }

            groundCameraItems = new MissionItem[cameraCount];
            groundCameraInfo = data["info"][scaneMode][missionIndex]["cameraInfo"];
            for (int i = 0; i < cameraCount; i++)
            {
                int index = i;
                MissionItem missionItem = Instantiate(missionItemPrefab, groundCamerasParent).GetComponent<MissionItem>();
                missionItem.missionIdText.text = index.ToString();
                missionItem.missionNameText.text = data["info"][scaneMode][missionIndex]["cameraInfo"][i]["camerea_name"].str;
                missionItem.GetComponent<Button>().onClick.AddListener(()=> { CameraSelected( index ); });
                groundCameraItems[i] = missionItem;
            }
            groundCameraTab.SetActive(true);
            // A new list starts with row 0 as the one CameraSelected will unhighlight. Any playing
            // ground camera is unloaded until a camera is chosen.
            cameraSelectedId = 0;
            CockpitLoader.instance.UnloadGroundCamera();
        }
        else
        {
            // A mission without cameras hides the tab and clears groundCameraData.
            groundCameraTab.SetActive(false);
            CockpitLoader.instance.UnloadGroundCamera();
            groundCameraData = null;
        }

    }

    /// <summary>
    /// These fields are static, so the marker ids and the loaded-mission key outlive this
    /// component, and a new MissionSelection still removes markers added by an earlier one.
    /// </summary>
    static List<int> markersAdded = new List<int>();
    static string markersLoadedFormission = "";
    private Coroutine addingMarkers;
    private void LoadMarkers(string scaneMode, int missionIndex)
    {
        if (!DroneSettings.isMainPilot)
        {
            return;
        }

        // The key is the mode name plus the row index; for example, AREA and 2 give "AREA2".
        // Asking again for the loaded mission leaves its markers in place.
        if(markersLoadedFormission == scaneMode + missionIndex)
        {
            return;
        }
        // The key is stored even when the mission has no markers, so a repeated request stays a
        // no-op.
        markersLoadedFormission = scaneMode + missionIndex;

        // Markers from the previous mission are removed, and those still to come stopped, before
        // new ones are added.
        if (addingMarkers != null)
        {
            StopCoroutine(addingMarkers);
        }
        foreach (int id in markersAdded)
        {
            ARMarkerManager.Instance.RemoveMarker(id);
        }

        markersAdded.Clear();
        if (data["info"][scaneMode][missionIndex]["markers"].Count > 0)
        {
            addingMarkers = StartCoroutine(AddMarkers(scaneMode, missionIndex ));
        }

    }

    IEnumerator AddMarkers(string scaneMode, int missionIndex)
    {
        // Adds one marker every 0.5 s. Each id is recorded so the next LoadMarkers can remove it,
        // even if this coroutine is stopped partway.
        for (int i = 0; i < data["info"][scaneMode][missionIndex]["markers"].Count; i++)
        {
            double lat = 0;
            double lon = 0;

            // The invariant culture reads "47.5" the same way whatever the device locale, and a
            // failed parse leaves 0.
            double.TryParse(data["info"][scaneMode][missionIndex]["markers"][i]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
            double.TryParse(data["info"][scaneMode][missionIndex]["markers"][i]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);

            string name = data["info"][scaneMode][missionIndex]["markers"][i]["short_name"].str;

            // Longitude is passed before latitude.
            int id = ARMarkerManager.AddMaker(lon, lat , name);
            markersAdded.Add(id);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Plays the chosen camera's publish_url and stores its data, from the mission whose camera
    /// list was built.
    /// </summary>
    public void CameraSelected(int id)
    {
        CockpitLoader.instance.LoadGroundCameraPlayer(groundCameraInfo[id]["publish_url"].str);
        
        groundCameraData = groundCameraInfo[id];
        int hFOV = 75;
        int vFOV = 42;

        // Text that int.TryParse rejects, such as "75.5", falls back to 75 horizontal and 42
        // vertical.
        if (!int.TryParse(groundCameraData["hfov"].str, out hFOV)) hFOV = 75;
        if (!int.TryParse(groundCameraData["vfov"].str, out vFOV)) vFOV = 42;

        DroneSettings.groundCamera_hFOV = hFOV;
        DroneSettings.groundCamera_vFOV = vFOV;

        // Unhighlights the previous camera before highlighting this one, then raises
        // groundCameraUpdated, by which point DroneSettings already holds the new FOV values.
        groundCameraItems[cameraSelectedId].SetItemSelected(false);
        groundCameraItems[id].SetItemSelected(true);
        groundCameraUpdated();
        cameraSelectedId = id;
    }
    #endregion
}
