/*
 * Keeps a race ranking of the local drone and the remote drones received over the SmartFox
 * connection, and shows a marker for each one under this transform. OnEnable rebuilds the list
 * with a fresh local entry. Update feeds that entry the local GPS position and, once the player is
 * in the cockpit, adds the drones from the server's game state. DroneUpdate adds or refreshes
 * remote entries from live messages. Ring collections and remote sequence changes call
 * UpdatePositions, which sorts dronesList, writes each pos, raises PositionUpdate and announces
 * overtakes.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DroneManager : MonoBehaviour
{
    /// <summary>
    /// Raised for each new remote entry, from both CreateDrone and AddDrone; the empty default
    /// handler lets it be invoked with no subscribers.
    /// </summary>
    public static event Action<RemoteDroneData> onDroneDataCreate = (a) => { };
    /// <summary>
    /// Carries the local drone's rank and the total entry count, for example (2, 5) for second of
    /// five.
    /// </summary>
    public static event Action<int,int> PositionUpdate = (a,b) => { };
    public GameObject dronePrefab;
    public GameObject droneLocalPrefab;
    /// <summary>
    /// Read in OnEnable and Update; when false, no local marker is created and the local position
    /// is not fed from GPS.
    /// </summary>
    public static bool droneLabelEnabled = true;
    [SerializeField]
    AudioClip Clip1stPlace;
    [SerializeField]
    AudioClip Clip2ndPlace;
    [SerializeField]
    AudioClip Clip3rdPlace;
    [SerializeField]
    AudioClip Clip4thPlace;
    [SerializeField]
    AudioClip Clip5thPlace;

    /// <summary>
    /// Remote drones keyed by user id. The local drone is only in dronesList, so the stale check in
    /// UpdatePositions never touches it.
    /// </summary>
    public Dictionary<int, RemoteDroneData> drones = new Dictionary<int, RemoteDroneData>();
    /// <summary>
    /// Holds every entry including the local one. UpdatePositions reorders it in place, so index k
    /// holds the drone at pos k + 1.
    /// </summary>
    public List<RemoteDroneData> dronesList = new List<RemoteDroneData>();

    private RemoteDroneData localDrone;
    /// <summary>
    /// Static copies of the local rank and the entry count, for code that reads them without a
    /// reference to this component.
    /// </summary>
    public static int dronePos;
    public static int totalDrones;
    // Start is called before the first frame update
    void Start()
    {
        // Both camera buttons route to SetDeviceCam, which ignores its flag and re-checks the
        // label from the static isEnable values.
        DeviceCameraSwitchButton.SetDeviceCamera += SetDeviceCam;
        GroundCameraSwitchButton.SetGroundCamera += SetDeviceCam;
        SmartfoxManager.instance.onTakeOff += OntakeOff;
        GameStateManager.onMissionEnd += OnMissionEnd;
    }

    private void OnDestroy()
    {
        DeviceCameraSwitchButton.SetDeviceCamera -= SetDeviceCam;
        SmartfoxManager.instance.onTakeOff -= OntakeOff;
        GameStateManager.onMissionEnd -= OnMissionEnd;
        GroundCameraSwitchButton.SetGroundCamera -= SetDeviceCam;
    }

    private void OnMissionEnd()
    {
        loacalDroneLable(false);
    }

    private void OntakeOff()
    {
        TryEnableLocalLable();
    }

    void SetDeviceCam(bool enabled)
    {
        TryEnableLocalLable();
    }

    private void TryEnableLocalLable()
    {
        // The local marker is shown only after takeoff and while the device or the ground camera
        // view is on; every other case hides it.
        if (SmartfoxManager.instance.isTakeOff)
        {
            if(DeviceCameraSwitchButton.isEnable|| GroundCameraSwitchButton.isEnable)
            {
                loacalDroneLable(true);
                return;
            }
           
        }
        loacalDroneLable(false);
    }

    private void loacalDroneLable(bool enable)
    {
        // Does nothing before OnEnable has run, or when droneLabelEnabled was false, since then
        // there is no marker.
        if (localDrone != null && localDrone.virtualDrone != null)
        {
            localDrone.virtualDrone.gameObject.SetActive(enable);
        }
    }

    void OnRingCollection(Collectable c)
    {
        // The sequence is the index of the next ring to collect; when GetRing finds none, the
        // local race is over.
        localDrone.sequence = c.sequence;
        Collectable refRing = ClientARObjectManager.instance.GetRing(localDrone.sequence);
        if (refRing != null)
        {
            // Local distance is measured from the world position of the virtual camera.
            localDrone.ditanceToNextRing = Vector3.Distance(CockpitLoader.instance.virtualCamera.transform.position, refRing.transform.position);
        }
        else
        {
            localDrone.isRaceCompleted = true;
        }
        UpdatePositions();
    }

    private void UpdatePositions()
    {
        // Read before the early return and the sort, so the comparison below sees the rank from
        // the previous call.
        int lastPos = localDrone.pos;
        int countD = dronesList.Count;

        // With a single entry (the local drone alone), its pos is left unchanged and no event
        // fires.
        if(countD < 2)
        {
            return;
        }

        foreach(var dronei in drones.Keys)
        {
            // A remote drone silent for more than 3 s has its sequence raised to the total ring
            // count, so the sort ranks it with drones past every ring.
            if ((Time.time - drones[dronei].timeStamp) > 3f)
            {
                drones[dronei].sequence = ClientARObjectManager.instance.totalRingCount;
            }
        }

        // This is a bubble sort; an entry whose race is completed is never swapped forward from
        // slot j.
        for (int i = 0; i < countD - 1; i++)
        {
            // Sorts by sequence, highest first, and breaks ties with the smaller distance to the
            // next ring. For example, sequences 3, 5 (distance 10) and 5 (distance 4) end as the
            // five at 4, the five at 10, then the three.
            for (int j = 0; j < countD - i - 1; j++)
            {
                if(!dronesList[j].isRaceCompleted)
                {
                    if (dronesList[j].sequence < dronesList[j + 1].sequence)
                    {

                        var temp = dronesList[j];
                        dronesList[j] = dronesList[j + 1];
                        dronesList[j + 1] = temp;
                    }

                    // Checked after the possible swap above, so it compares the pair as it now
                    // stands.
                    if (dronesList[j].sequence == dronesList[j + 1].sequence)
                    {
                        if (dronesList[j].ditanceToNextRing > dronesList[j + 1].ditanceToNextRing)
                        {
                            var temp = dronesList[j];
                            dronesList[j] = dronesList[j + 1];
                            dronesList[j + 1] = temp;
                        }

                    }
                }
            }
        }

        // Positions are written once the sort is done; for example, with 4 drones the last one
        // gets pos 4.
        for (int k = 0; k < countD - 1; k++)
        {
            dronesList[k].pos = k + 1;
        }
        dronesList[(dronesList.Count - 1)].pos = dronesList.Count;

        PositionUpdate?.Invoke(localDrone.pos,dronesList.Count);

        dronePos = localDrone.pos;
        // A smaller number is a better rank. Moving up from 3 to 2 puts the local drone at index
        // 1, so index 2, which equals dronePos, holds the drone just passed. The bound check skips
        // the message when the local drone is last.
        if (dronePos < lastPos)
        {
            PlayPositionAudio();
            if (dronePos < dronesList.Count)
            {
                WarningMessages.Instance.AddMessage(" You Passed " + dronesList[dronePos].name, MessageBoxType.GREEN);
            }
        }
        else if (dronePos > lastPos)
        {
            PlayPositionAudio();
            // Moving down, for example from 2 to 3, puts the drone now just ahead at index
            // dronePos - 2, here index 1.
            if ((dronePos - 2) >= 0)
            {
                WarningMessages.Instance.AddMessage(dronesList[(dronePos - 2)].name + " Passed You", MessageBoxType.RED);
            }
        }
    }

    private void PlayPositionAudio()
    {
        // Only ranks 1 to 5 have a clip; any other rank plays nothing.
        switch (dronePos)
        {
            case 1:
                SoundManager.instance.PlaySingle(Clip1stPlace,true);
                break;
            case 2:
                SoundManager.instance.PlaySingle(Clip2ndPlace, true);
                break;
            case 3:
                SoundManager.instance.PlaySingle(Clip3rdPlace, true);
                break;
            case 4:
                SoundManager.instance.PlaySingle(Clip4thPlace, true);
                break;
            case 5:
                SoundManager.instance.PlaySingle(Clip5thPlace, true);
                break;
            default:
                break;
        }
    }

    private void OnEnable()
    {
        // Each enable starts from scratch: old markers are destroyed and both collections emptied
        // before the local entry is recreated.
        for (int i = 0; i < dronesList.Count; i++)
        {
            if (dronesList[i].virtualDrone != null)
            {
                Destroy(dronesList[i].virtualDrone.gameObject);
            }

        }
        Debug.Log("clear all drones" + dronesList.Count);
        drones.Clear();
        dronesList.Clear();

        localDrone = new RemoteDroneData(DroneSettings.leftPilotName, 0, 0, 0, 0);
        // Resumes from the rings the mission state already counts as collected.
        localDrone.sequence = GameStateManager.instace.droneMissionState.RingsCollected;
        
        dronesList.Add(localDrone);

        // Makes Update read the server's drone list again the next time it finds the player in the
        // cockpit.
        loadDrones = false;
        if (droneLabelEnabled) {
            GameObject newRemoteDrone;
            // Mission mode uses the same prefab as the remote drones; other modes use the local
            // prefab.
            if(GameStateManager.gameMode==GameStateManager.MissionMode)
            {
                newRemoteDrone = Instantiate(dronePrefab, transform, false);
            }
            else
            {
                newRemoteDrone = Instantiate(droneLocalPrefab, transform, false);
            }
           
            var vdc = newRemoteDrone.GetComponent<VirtualDroneControl>();
            localDrone.virtualDrone = vdc;
            vdc.droneNameText.text = DroneSettings.leftPilotName;
            vdc.droneData = localDrone;
            // The marker starts hidden; TryEnableLocalLable then shows it if takeoff and camera
            // state allow.
            newRemoteDrone.SetActive(false);
            TryEnableLocalLable();

            // Here and in OnDisable, this subscription depends on droneLabelEnabled, so the pair
            // only matches while that static flag keeps its value.
            SmartfoxManager.onLeftUserUpdate += LeftUserUpdate;
        }
        totalDrones = dronesList.Count;
        SmartfoxManager.onRemoteDroneUpdate += DroneUpdate;
        Collectable.OnCollect += OnRingCollection;
        
    }

    private void OnDisable()
    {
        
        if (droneLabelEnabled)
        {
            SmartfoxManager.onLeftUserUpdate -= LeftUserUpdate;
        }
        SmartfoxManager.onRemoteDroneUpdate -= DroneUpdate;
        Collectable.OnCollect -= OnRingCollection;
    }

    public void LeftUserUpdate(int userId, string name, int avatarId)
    {
        if (localDrone != null)
        {
            // This handler is only subscribed while droneLabelEnabled is true, which is when
            // localDrone has a marker.
            localDrone.name = name;
            localDrone.virtualDrone.droneNameText.text = name;
            
        }
    }
    float followResetTimer = 0;
    private void Update()
    {
        if (droneLabelEnabled)
        {
            // Once more than 1 s has passed, the local marker gets a new target from the server's
            // GPS values.
            followResetTimer += Time.deltaTime;
            if (followResetTimer > 1f)
            {
                //40075560/360= 111291   (1/111291)/0.0000274895 = 0.3640002491
                //40008550/360= 111134    (1/111134)/0.0000274895  = 0.36468222453
                float lonScale = Mathf.Cos((float)(DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad));
                // The longitude difference is shrunk by the cosine of the map centre latitude.
                // Both differences are then scaled by the same factor 364173 into local X and Z,
                // and altitude becomes Y unchanged.
                float newX = (float)((SmartfoxManager.instance.current_longitude - DroneSettings.mapData.centerLongitude) * lonScale) * 364173;
                float newZ = (float)(SmartfoxManager.instance.current_latitude - DroneSettings.mapData.centerLatitude) * 364173;
                followResetTimer = 0;
                // The old target becomes the start and lerpTime restarts at 0, so
                // VirtualDroneControl glides between the two over about one second.
                localDrone.StartPos = localDrone.TargetPos;
                localDrone.TargetPos = new Vector3(newX, SmartfoxManager.instance.current_altitude, newZ);
                localDrone.timeStamp = Time.time;
                localDrone.lerpTime = 0f;
            }
           
        }
        
        // Runs every frame: while a next ring exists, the local distance is refreshed and the
        // ranking redone.
        Collectable refRing = ClientARObjectManager.instance.GetRing(localDrone.sequence);
        if (refRing != null)
        {
            localDrone.ditanceToNextRing = Vector3.Distance(CockpitLoader.instance.virtualCamera.transform.position, refRing.transform.position);
            UpdatePositions();
        }
        if (!loadDrones)
        {
            if (DroneSettings.isInCockpit)
            {
                // Set before the gameState check, so a missing game state is not retried until the
                // next OnEnable.
                loadDrones = true;
                if (SmartfoxManager.instance.gameState != null)
                {
                    // Each element carries id, seq and nn; AddDrone skips ids already present.
                    var droneArray = SmartfoxManager.instance.gameState.GetSFSArray("drones");
                    if (droneArray != null)
                    {
                        for (int i = 0; i < droneArray.Size(); i++)
                        {

                            var remote_drone_sfso = droneArray.GetSFSObject(i);

                            int id = remote_drone_sfso.GetInt("id");
                            int seq = remote_drone_sfso.GetInt("seq");
                            string name = remote_drone_sfso.GetUtfString("nn");

                            AddDrone(id, seq, name);
                        }
                    }
                    UpdatePositions();
                }
            }
        }
       

    }

    private bool loadDrones;
    public void DroneUpdate(ISFSObject sfso)
    {
        // Messages that arrive outside the cockpit are dropped; the first one after entering
        // creates the entry.
        if (DroneSettings.isInCockpit)
        {
           
            string name = sfso.GetUtfString("nn");
            int id = sfso.GetInt("id");
            if (drones.ContainsKey(id))
            {
                ReadDroneData(drones[id], sfso);
            }
            else
            {
                CreateDrone(sfso);
            }
        }
       
    }

    void ReadDroneData(RemoteDroneData data,ISFSObject sfso)
    {
        double lon = sfso.GetDouble("lng");
        double lat = sfso.GetDouble("lat");
        float alt = (float)sfso.GetDouble("alt");
        float rot = (float)sfso.GetDouble("rot");
        int seq = sfso.GetInt("seq");
        // A raised sequence means the drone passed ring seq - 1, so the collect effect plays on
        // that ring and on the marker.
        if (data.sequence < seq)
        {
            Collectable lastRing = ClientARObjectManager.instance.GetRing(seq - 1);
            if (lastRing != null)
            {
                lastRing.UpdateCollect();
                data.virtualDrone.UpdateCollect();
            }
            Collectable refRing = ClientARObjectManager.instance.GetRing(seq);
            if (refRing != null)
            {
                // data.TargetPos still holds the position from before UpdateData below.
                data.ditanceToNextRing = Vector3.Distance(data.TargetPos, refRing.transform.localPosition);
            }
            else
            {
                data.isRaceCompleted = true;
            }
        }
        data.UpdateData(lon, lat, alt, rot, seq);
        UpdatePositions();
    }

    void CreateDrone(ISFSObject sfso)
    {
        string name = sfso.GetUtfString("nn");
        int userId = sfso.GetInt("id");
        // drones.Add throws for an id already present; DroneUpdate only calls this after
        // ContainsKey has failed.
        GameObject newRemoteDrone = Instantiate(dronePrefab, transform, false);
        VirtualDroneControl vdc = newRemoteDrone.GetComponent<VirtualDroneControl>();
       
        vdc.droneNameText.text = name;
        float lon = (float)sfso.GetDouble("lng");
        float lat = (float)sfso.GetDouble("lat");
        float alt = (float)sfso.GetDouble("alt");
        float rot = (float)sfso.GetDouble("rot");
        
        RemoteDroneData data = new RemoteDroneData(name, lon, lat, alt, rot);
        data.id = userId;
        data.virtualDrone = vdc;
        drones.Add(userId, data);

        vdc.droneData = data;
        dronesList.Add(data);
        onDroneDataCreate?.Invoke(data);
        totalDrones = dronesList.Count;
        Debug.Log(" create drone count" + totalDrones);
    }

   public void AddDrone(int id, int seq ,string name)
   {
        // Returns early for an id already created, whether by an earlier AddDrone or by
        // DroneUpdate.
        if (drones.ContainsKey(id))
            return;
        GameObject newRemoteDrone = Instantiate(dronePrefab, transform, false);
        VirtualDroneControl vdc = newRemoteDrone.GetComponent<VirtualDroneControl>();

        vdc.droneNameText.text = name;
        // Position starts at zero and the sequence comes from the game state until live updates
        // arrive.
        RemoteDroneData data = new RemoteDroneData(name, 0, 0,0, 0);
        data.id = id;
        data.sequence = seq;
        data.virtualDrone = vdc;
        drones.Add(id, data);

        vdc.droneData = data;
        dronesList.Add(data);
        onDroneDataCreate?.Invoke(data);
        totalDrones = dronesList.Count;
        Debug.Log("add drone count" + totalDrones);
    }
}

/// <summary>
/// Holds the samples that RecordData collects, each stamped with its time; the fr lists are filled
/// from the follower events.
/// </summary>
[System.Serializable]
public class DroneData : ScriptableObject {
    public List<DroneVector> dronePositions = new List<DroneVector>();
    public List<DroneVector> droneRotations = new List<DroneVector>();
    public List<DroneVector> dronePositionsfr = new List<DroneVector>();
    public List<DroneVector> droneRotationsfr = new List<DroneVector>();
    public float takeOffTime;
}
