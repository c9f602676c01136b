/*
 * Builds and runs the AR scene for tourism and mission modes. Load picks the mode: tourism entries
 * become info items, while mission entries become bunkers, portals, defences, interceptor disks
 * and rings. These come either from serialized prefabs or from Addressables loaded in coroutines,
 * and all are placed under a freshly created arParent using latitude, longitude and altitude. Each
 * mission object passes through ProceesARObject, which registers ARObject instances by id,
 * restores health and destroyed state from the mission state, and keeps ringCollection sorted by
 * sequence. Weapon settings arrive from a web request and feed ReceiveShoot, which spawns shells
 * for shots relayed over SmartFox, while SmartFox health, energy-ball and ring events update the
 * scene.
 */
using Mapbox.Utils;
using PathCreation;
using PathCreation.Examples;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using System.Globalization;

public class ClientARObjectManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake overwrites it; ReceiveShoot itself reads weapon
    /// settings through it.
    /// </summary>
    public static ClientARObjectManager instance;
    /// <summary>
    /// Replaced by a new inactive object on every LoadObjects or LoadTourismObjects call, so a
    /// reference taken before a reload points at a destroyed object; Update decides each frame
    /// whether it is shown.
    /// </summary>
    public Transform arParent;
    [SerializeField] private GameObject tourismObjectPrefab;
    [SerializeField] private GameObject abundanceLogoPrefab;
    [SerializeField] private GameObject datacenterPrefab;
    [SerializeField] private GameObject bunkerPrefab;
    [SerializeField] private GameObject portalPrefab;
    [SerializeField] private GameObject defensePrefab;
    [SerializeField] private GameObject skyDefensePrefab;
    [SerializeField] private GameObject ringPrefab;
    [SerializeField] private GameObject diskPrefab;
    [SerializeField] private GameObject missilePrefab;
    [SerializeField] private GameObject laserPrefab;
    [SerializeField] private GameObject flarePrefab;
    [SerializeField] private GameObject energyBallPrefab;
    [SerializeField] private Transform emptyTarget;
    public AudioClip flareClip;
    public AudioClip laserClip;
    public AudioClip missileClip;
    private Dictionary<int, GameObject> weapons = new Dictionary<int, GameObject>();
    /// <summary>
    /// Registry of loaded ARObject components keyed by the id from the object data; filled by
    /// ProceesARObject and read by health updates, shot targeting and GetARObject.
    /// </summary>
    private Dictionary<int, ARObject> arObejcts = new Dictionary<int, ARObject>();
    /// <summary>
    /// Filled by LoadWeapons with one entry per recognised weapon name; empty until the request
    /// completes.
    /// </summary>
    private Dictionary<WeaponType, WeaponSettings> weaponSets = new Dictionary<WeaponType, WeaponSettings>();
    /// <summary>
    /// Energy balls spawned locally or from the network; RemoveEnergyBall takes them out again.
    /// </summary>
    public List<Weapon> enegyBalls = new List<Weapon>();
    /// <summary>
    /// Rings sorted by sequence, so list index r is the r-th ring to fly through; GetRing and the
    /// ring hiding both depend on this order.
    /// </summary>
    public List<Collectable> ringCollection = new List<Collectable>();
    /// <summary>
    /// These counters are reset in LoadObjects and incremented both during that call and later, as
    /// Addressable objects finish loading.
    /// </summary>
    public int totalRingCount;
    public int totalDiskCount;
    public int totalDefenceCount;
    public Color[] colors;
    /// <summary>
    /// Copied from the Missile and Flare weapon settings in LoadWeapons before
    /// WeaponSelection.LoadSalvo is called.
    /// </summary>
    public int flareSalvo;
    public int flareLoadingTime;
    public int missileSalvo;
    public int missileLoadingTime;
    /// <summary>
    /// Reset to zero in Load and incremented for every ARObject.OnDestroyed event, whatever the
    /// object's type.
    /// </summary>
    public int defenceObjectsDestroyed;

    void Awake()
    {
        instance = this;
        // DontDestroyOnLoad keeps the manager and its children, including arParent, across scene
        // loads.
        DontDestroyOnLoad(this);
    }
    void Start()
    {
        // Network events for shots, object health and energy balls, plus local destruction and
        // remote ring progress, are routed to the handlers below.
        SmartfoxManager.instance.updateShoot += ReceiveShoot;
        SmartfoxManager.instance.updateARHealth += ARObjectHealth;
        SmartfoxManager.instance.energyBallUpdate += EnergyBallUpdate;
        ARObject.OnDestroyed += OnARObjectDestroyed;
        SmartfoxManager.OnRingPassed += RingCollectedRemote;
    }

    void OnDestroy()
    {
        SmartfoxManager.instance.updateShoot -= ReceiveShoot;
        SmartfoxManager.instance.updateARHealth -= ARObjectHealth;
        SmartfoxManager.instance.energyBallUpdate -= EnergyBallUpdate;
        SmartfoxManager.OnRingPassed -= RingCollectedRemote;
    }


    /// <summary>
    /// Visibility rules are checked in priority order each frame: discovery mode always shows the
    /// AR objects; with the camera-switch button enabled they follow whether location is shared;
    /// otherwise they show only while the drone is strictly above ar_visible_altitude. With a
    /// threshold of 10, altitude 10 hides them and 10.5 shows them.
    /// </summary>
    void Update()
    {
        if (GameStateManager.gameMode == GameStateManager.DiscoveryMode)
        {
            arParent.gameObject.SetActive(true);
            return;
        }
        if (DeviceCameraSwitchButton.isEnable)
        {
            arParent.gameObject.SetActive(DroneSettings.isShareLocation);
            return;
        }
        if (DroneSettings.droneAltitude > DroneSettings.ar_visible_altitude)
        {
            arParent.gameObject.SetActive(true);
            return;
        } else
        {
            arParent.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Returns the ring at position seq in sorted order, not the ring whose sequence equals seq; an
    /// index past the end gives null, while a negative one throws from the list indexer.
    /// </summary>
    public Collectable GetRing(int seq)
    {
        if (seq < ringCollection.Count)
        {
            return ringCollection[seq];
        }else
        {
            return null;
        }
    }


    void OnARObjectDestroyed(int objectID)
    {
        defenceObjectsDestroyed++;
    }

    /// <summary>
    /// Only tourism and mission modes load anything; other modes leave the current scene in place.
    /// In mission mode ringCollection is emptied before LoadObjects so rings from a previous load
    /// do not mix in, and weapon settings are fetched afterwards in a coroutine, so they may arrive
    /// after the objects exist.
    /// </summary>
    public void Load()
    {
        
        defenceObjectsDestroyed = 0;
        if (GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            LoadTourismObjects();
        }
        else if (GameStateManager.gameMode == GameStateManager.MissionMode)
        {
            ringCollection.Clear();
            LoadObjects();
            StartCoroutine(LoadWeapons(DroneSettings.GetUrl("WeaponSettings")));
        }
    }

    /// <summary>
    /// Downloads the weapon settings JSON and rebuilds weaponSets from it. Each entry of the info
    /// array contributes only its first level; integer fields are truncated from the JSON number,
    /// while mass and drag stay floats. On a request error nothing changes and LoadSalvo is not
    /// called.
    /// </summary>
    IEnumerator LoadWeapons(string url)
    {

        WWW www = new WWW(url);
        yield return www;
        Debug.Log("mission " + url);
        if (String.IsNullOrEmpty(www.error))
        {
            string missions = www.text;

            // A fresh dictionary each load, so settings from an earlier download are dropped; a
            // name appearing twice in one response makes Add throw.
            weaponSets = new Dictionary<WeaponType, WeaponSettings>();

            JSONObject all = new JSONObject(missions);
            for (int i = 0; i < all["info"].Count; i++)
            {
                WeaponSettings ws = new WeaponSettings();
                ws.weapon_setting_id = (int)all["info"][i]["levels"][0]["weapon_setting_id"].n;
                ws.weapons_id = (int)all["info"][i]["levels"][0]["weapons_id"].n;
                ws.levels_id = (int)all["info"][i]["levels"][0]["levels_id"].n;
                ws.initial_speed = (int)all["info"][i]["levels"][0]["launch_force"].n;
                ws.lifetime_seconds = (int)all["info"][i]["levels"][0]["lifetime_seconds"].n;
                ws.max_damage_points = (int)all["info"][i]["levels"][0]["max_damage_points"].n;
                ws.initial_health_level_points = (int)all["info"][i]["levels"][0]["initial_health_level_points"].n;
                ws.max_damage_distance = (int)all["info"][i]["levels"][0]["max_damage_distance"].n;
                ws.no_of_shots_per_salvo = (int)all["info"][i]["levels"][0]["no_of_shots_per_salvo"].n;
                ws.salvo_loading_time = (int)all["info"][i]["levels"][0]["salvo_loading_time"].n;
                ws.level_name = (int)all["info"][i]["levels"][0]["level_name"].n;
                ws.gravity_on_off = (int)all["info"][i]["levels"][0]["gravity_on_off"].n;
                ws.object_mass = all["info"][i]["levels"][0]["object_mass"].f;
                ws.drag_force = all["info"][i]["levels"][0]["drag_force"].f;


                // Only the exact names Missile, Lazer, Flare and Energy Balls are kept; any other
                // entry is parsed and then discarded.
                if (all["info"][i]["name"].str == "Missile")
                {

                    weaponSets.Add(WeaponType.Missile, ws);
                    this.missileSalvo = ws.no_of_shots_per_salvo;
                    this.missileLoadingTime = ws.salvo_loading_time;
                    

                }
                else if (all["info"][i]["name"].str == "Lazer")
                {
                    weaponSets.Add(WeaponType.Lazer, ws);
                }
                else if (all["info"][i]["name"].str == "Flare")
                {
                    weaponSets.Add(WeaponType.Flare, ws);
                    this.flareSalvo = ws.no_of_shots_per_salvo;
                    this.flareLoadingTime = ws.salvo_loading_time;
                }

                if (all["info"][i]["name"].str == "Energy Balls")
                {
                    weaponSets.Add(WeaponType.EnergyBall, ws);
                }
            }
           
            // Runs after the salvo fields above have been set from this response.
            WeaponSelection.instance.LoadSalvo();
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the type was missing from the downloaded settings or the
    /// download has not finished.
    /// </summary>
    public WeaponSettings GetWeaponSettings(WeaponType type)
    {
        return weaponSets[type];
    }

    

    /// <summary>
    /// Loads a tourism asset by its Addressables key and places it under arParent with the given
    /// local position and rotation. arParent is read when loading completes, so the object joins
    /// whichever parent exists at that moment. The optional scale is a string; if it fails to
    /// parse, TryParse yields 0 and the object is scaled to zero.
    /// </summary>
    IEnumerator LoadObjectAdrresabble(JSONObject jobject, string str, Vector3 pos, Quaternion rot)
    {
        Debug.Log("remote object " + str);
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(str);
        float startTime = Time.time;

        yield return handle;
        if (handle.Result != null)
        {
            Debug.Log("remote object loaded " + str);
            GameObject obj = Instantiate(handle.Result, arParent);
            obj.transform.localPosition = pos;
            obj.transform.localRotation = rot;
            if (jobject.HasField("scale"))
            {
                float scale = 1;
                float.TryParse(jobject["scale"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out scale);
                obj.transform.localScale = Vector3.one * scale;

            }
        }
    }




    /// <summary>
    /// Rebuilds the tourism scene from DroneSettings.modeData. When the objects data is missing it
    /// returns early and keeps the existing scene; otherwise the registry is cleared and the old
    /// arParent destroyed before new items are placed.
    /// </summary>
    public void LoadTourismObjects()
    {
        Debug.Log(" LoadTourismObjects " + DroneSettings.modeData?.ToString());

        JSONObject all = DroneSettings.modeData["objects"];
        if (all == null)
        {
            return;
        }
        arObejcts.Clear();

        if (arParent != null)
        {
            Destroy(arParent.gameObject);
        }
        // The new parent starts inactive; Update switches it on according to mode and altitude.
        arParent = new GameObject("arPrent").transform;
        arParent.SetParent(transform, false);
        arParent.gameObject.SetActive(false);


        for (int i = 0; i < all.Count; i++)
        {
            // Entries with objectID 0 are skipped entirely.
            int objectID = (int)all[i]["objectID"].i;
            if (objectID != 0)
            {
                double lat = 0;
                double lon = 0;
                double alt = 0;
                double yaw = 0;
                double pitch = 0;
                double roll = 0;
                // Coordinates are strings parsed with the invariant culture, so a decimal point is
                // expected regardless of device locale; a value that fails to parse becomes 0.
                double.TryParse(all[i]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                double.TryParse(all[i]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                double.TryParse(all[i]["altitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out alt);
                double.TryParse(all[i]["rotation"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out yaw);

                // Pitch and roll are optional and default to 0; yaw comes from the rotation field.
                if (all[i].HasField("rotationX"))
                {
                    double.TryParse(all[i]["rotationX"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out pitch);
                }
                if (all[i].HasField("rotationZ"))
                {
                    double.TryParse(all[i]["rotationZ"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out roll);
                }
                string name = all[i]["place_name"].str;
                string des = all[i]["place_description"].str;
                string img = all[i]["place_image"].str;
                int id = (int)all[i]["id"].i;

                


                Debug.Log("lat " + lat.ToString() + " lon"+ lon.ToString() + " alt" + alt.ToString());
                float x, y;


                // Two projections are used. Percent mode scales the offset from the map centre by
                // per-axis factors, computed as centre minus coordinate. The other mode scales
                // degrees by 364173 and shrinks longitude by the cosine of the centre latitude.
                // For example, a centre latitude of 60 gives a cosine of 0.5, so a point 0.001
                // degrees east lands at x = 0.001 × 0.5 × 364173 ≈ 182.1, and a point 0.001
                // degrees north at y ≈ 364.2.
                if (DroneSettings.arPercent)
                {
                    x = (float)((DroneSettings.mapData.centerLongitude - lon) * DroneSettings.mapData.arXFactor);
                    y = (float)((DroneSettings.mapData.centerLatitude - lat) * DroneSettings.mapData.arYFactor);
                }
                else
                {
                    float avgLatitude = Mathf.Cos((float)(DroneSettings.mapData.centerLatitude * Mathf.PI / 180));
                    x = (float)((lon - DroneSettings.mapData.centerLongitude) * avgLatitude * 364173d);
                    y = (float)((lat - DroneSettings.mapData.centerLatitude) * 364173d);

                }

                GameObject arGo = null;
                // An entry with a non-empty source is loaded through Addressables instead of the
                // tourism prefab, and continue skips the prefab path.
                if (all[i].HasField("source"))
                {
                    if (all[i]["source"].str != "")
                    {
                        StartCoroutine(LoadObjectAdrresabble(all[i], all[i]["source"].str, new Vector3(x, (float)alt, y), Quaternion.Euler((float)pitch, (float)yaw, (float)roll)));
                        continue;
                    }
                }

                arGo = Instantiate(tourismObjectPrefab, arParent, false);
                arGo.GetComponent<TourismARItem>().Load(des,img, id);

                // The latitude offset maps to local z, and the altitude is used unscaled as local
                // y.
                arGo.transform.localPosition = new Vector3(x, (float)alt, y);
                arGo.transform.localEulerAngles = new Vector3((float)pitch, (float)yaw, (float)roll);


            }
        }
    }

    /// <summary>
    /// Mission counterpart of LoadObjectAdrresabble: after placing the asset it counts it by
    /// objectID and runs ProceesARObject. Because this finishes in a later frame, the totals and
    /// ringCollection keep changing after LoadObjects has returned.
    /// </summary>
    IEnumerator LoadObjectRemote(JSONObject jobject, string str, Vector3 pos, Quaternion rot, int id, float fire_rate, float detection_distance)
    {
        Debug.Log("remote object " + str);
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(str);
        float startTime = Time.time;
        
        yield return handle;
        if (handle.Result != null)
        {
            Debug.Log("remote object loaded " + str);
            GameObject obj = Instantiate(handle.Result, arParent);
            obj.transform.localPosition = pos;
            obj.transform.localRotation = rot;
            if (jobject.HasField("scale"))
            {
                float scale = 1;
                float.TryParse(jobject["scale"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out scale);
                obj.transform.localScale = Vector3.one * scale;

            }

            //count objects
            int objectID = (int)jobject["objectID"].i;
            // Type codes 5, 6, 7 and 8 match the counting in LoadObjects.
            if (objectID == 5 || objectID == 8)
            {
                totalDefenceCount++;
            }
            else if (objectID == 6)
            {
                //missions interceptors 
                totalDiskCount++;
            }
            else if (objectID == 7)
            {
                totalRingCount++;
            }


            //missions 
            ProceesARObject(jobject, obj, id,fire_rate,detection_distance);


        }
    }

    /// <summary>
    /// Rebuilds the mission scene from DroneSettings.missionData.objects, resetting the registry,
    /// the weapons map and the counters and replacing arParent. Positions use the same two
    /// projections as LoadTourismObjects.
    /// </summary>
    public void LoadObjects()
    {
       
        JSONObject all = DroneSettings.missionData.objects;
        if (all == null)
        {
            return;
        }
        arObejcts.Clear();
        weapons.Clear();
        if (arParent != null)
        {
            Destroy(arParent.gameObject);
        }
        arParent = new GameObject("arPrent").transform;
        arParent.SetParent(transform, false);
        arParent.gameObject.SetActive(false);
        totalRingCount = 0;
        totalDiskCount = 0;
        totalDefenceCount = 0;

        for (int i = 0; i < all.Count; i++)
        {
            int objectID = (int)all[i]["objectID"].i;
            if (objectID != 0)
            {
                double lat = 0;
                double lon = 0;
                double alt = 0;
                double yaw = 0;
                double pitch = 0;
                double roll = 0;
                double detected_distance = 0;
                float fire_rate = 0;

                double.TryParse(all[i]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                double.TryParse(all[i]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                double.TryParse(all[i]["altitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out alt);
                double.TryParse(all[i]["rotation"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out yaw);
                // detection_distance and fire_rate fall back to 0 when unparsable; a detection
                // distance of 0 later keeps the prefab's own value.
                double.TryParse(all[i]["detection_distance"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out detected_distance);
                float.TryParse(all[i]["fire_rate"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out fire_rate);

                if (all[i].HasField("rotationX"))
                {
                    double.TryParse(all[i]["rotationX"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out pitch);
                }
                if (all[i].HasField("rotationZ"))
                {
                    double.TryParse(all[i]["rotationZ"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out roll);
                }
                int id = (int)all[i]["id"].i;



                float x, y;


                if (DroneSettings.arPercent)
                {
                    x = (float)((DroneSettings.mapData.centerLongitude - lon) * DroneSettings.mapData.arXFactor);
                    y = (float)((DroneSettings.mapData.centerLatitude - lat) * DroneSettings.mapData.arYFactor);
                }
                else
                {
                    float avgLatitude = Mathf.Cos((float)(DroneSettings.mapData.centerLatitude * Mathf.PI / 180));
                    x = (float)((lon - DroneSettings.mapData.centerLongitude) * avgLatitude * 364173d);
                    y = (float)((lat - DroneSettings.mapData.centerLatitude) * 364173d);
                }


                // Here the presence of a source field alone decides the path; its value is not
                // checked for emptiness.
                if (all[i].HasField("source"))
                {
                    StartCoroutine(LoadObjectRemote(all[i], all[i]["source"].str, new Vector3(x, (float)alt, y), Quaternion.Euler((float)pitch, (float)yaw, (float)roll),id , fire_rate,(float)detected_distance));
                }
                else
                {

                    GameObject arGo = null;
                    // objectID selects the prefab: 4 bunker, 3 portal, 5 defence, 6 interceptor
                    // disk, 7 ring, 8 sky defence; both defence kinds (5 and 8) share one counter.
                    // Any other id is skipped before positioning or registration.
                    if (objectID == 4)
                    {
                        arGo = Instantiate(bunkerPrefab, arParent, false);
                    }
                    else if (objectID == 3)
                    {
                        arGo = Instantiate(portalPrefab, arParent, false);
                    }
                    else if (objectID == 5)
                    {
                        //missions defence 
                        arGo = Instantiate(defensePrefab, arParent, false);
                        totalDefenceCount++;
                    }
                    else if (objectID == 6)
                    {
                        //missions interceptors 
                        arGo = Instantiate(diskPrefab, arParent, false);
                        totalDiskCount++;
                    }
                    else if (objectID == 7)
                    {
                        arGo = Instantiate(ringPrefab, arParent, false);
                        totalRingCount++;
                    }
                    else if (objectID == 8)
                    {
                        arGo = Instantiate(skyDefensePrefab, arParent, false);
                        totalDefenceCount++;
                    }
                    else
                        continue;
                    arGo.transform.localPosition = new Vector3(x, (float)alt, y);
                    arGo.transform.localEulerAngles = new Vector3((float)pitch, (float)yaw, (float)roll);



                    //missions 
                    ProceesARObject(all[i], arGo,id,  fire_rate,(float)detected_distance);


                    // Recomputed after each prefab object so the next expected ring follows the
                    // mission state's collected count; for example, 2 rings collected gives
                    // nextRingId 3.
                    DroneSettings.nextRingId = GameStateManager.instace.droneMissionState.RingsCollected + 1;

                }

            }
        }

    }

    /// <summary>
    /// Links a placed object to session state. An ARObject receives its id and fire rate and is
    /// registered; Dictionary.Add throws on a repeated id, which stops the rest of this call. A
    /// Collectable receives its id and sequence and is inserted into ringCollection in sequence
    /// order.
    /// </summary>
    void ProceesARObject(JSONObject jobject, GameObject arGo, int id, float fire_rate, float detection_distance)
    {
        //attach target data
        ARObject arObject = arGo.GetComponent<ARObject>();

        DroneMissionState dms = GameStateManager.instace.droneMissionState;



        if (arObject != null)
        {
            //assign object id and add to dictionary
            arObject.objectID = id;
            arObject.fire_rate = fire_rate;
            arObejcts.Add(arObject.objectID, arObject);

            // Zero means the data gave no value, so the prefab's detection distance stays.
            if (detection_distance != 0)
            {
                arObject.detection_distance = detection_distance;
            }

            //check if this object is already destroyed in this session
            if (dms.arObjectDestroyed.Contains(arObject.objectID))
            {
                // Objects destroyed earlier in the session are hidden rather than left out, so
                // they stay registered for health and targeting lookups.
                arObject.gameObject.SetActive(false);
            }

            //if the health of this generated object is updated, update it in this generated object
            if (dms.arObjects.ContainsKey(arObject.objectID))
            {
                arObject.health = dms.arObjects[arObject.objectID];
            }
        }

        //attach ring data
        Collectable collectable = arGo.GetComponent<Collectable>();
        if (collectable != null)
        {
            collectable.objectId = id;
            int seq = -1;
            // If the sequence fails to parse, TryParse overwrites the -1 with 0.
            int.TryParse(jobject["sequence"].str, out seq);
            collectable.sequence = seq;

            
            bool inserted = false;
            // Inserts before the first ring with a larger sequence, so equal sequences keep their
            // load order. For example, sequences [1, 3] plus a ring with 2 give [1, 2, 3]; another
            // 3 goes after the existing 3.
            for (int r = 0; r < ringCollection.Count; r++)
            {
                if (seq < ringCollection[r].sequence)
                {
                    inserted=true;
                    ringCollection.Insert(r, collectable);
                    break;
                }
            }
            if (!inserted)
            {
                ringCollection.Add(collectable);
            }

            if (collectable.ringSequenceText != null)
            {
                collectable.ringSequenceText.text = seq.ToString() ?? "";
            }

            //Ring already collected, hide them.
            for (int r = 0; r < ringCollection.Count; r++)
            {
                // Visibility is recomputed for the whole list because an insertion shifts indices;
                // the first RingsCollected positions are hidden, so with 2 collected, indices 0
                // and 1 hide and the rest show.
                ringCollection[r].gameObject.SetActive(r >= dms.RingsCollected);
            }
        }
    }

    /// <summary>
    /// Hides the first ringCollected rings in sequence order, limited to the rings loaded so far.
    /// </summary>
    void RingCollectedRemote(int ringCollected)
    {
        for (int r = 0; r < ringCollected && r < ringCollection.Count; r++)
        {
            ringCollection[r].gameObject.SetActive(false);
        }
        // With 2 rings collected, the next ring must carry sequence 3, matching the check in
        // Collectable.
        DroneSettings.nextRingId = ringCollected + 1;
    }

    

    public void UpdateHealth(ISFSObject sfso)
    {
        int sender = sfso.GetInt("Id");
        int health = sfso.GetInt("health");

       


    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that was never registered.
    /// </summary>
    public ARObject GetARObject(int id)
    {
        return arObejcts[id];
    }



    /// <summary>
    /// Spawns an energy ball at a world pose and parents it under arParent while keeping that pose.
    /// It is then scaled by objectScaleMultiplider, and the same world position and rotation
    /// quaternion are broadcast as an energyBall public message.
    /// </summary>
    public void RealeaseEnegyBall(Vector3 position, Quaternion rotation)
    {

       
        GameObject weapon = Instantiate(energyBallPrefab, position, rotation);
        weapon.transform.SetParent(arParent);

        weapon.transform.localScale = Vector3.one * DroneSettings.objectScaleMultiplider;
        enegyBalls.Add(weapon.GetComponent<Weapon>());
       
         // shoot for all clients
            SFSObject shootMsg = new SFSObject();      
            shootMsg.PutDouble("x", position.x);
            shootMsg.PutDouble("y", position.y);
            shootMsg.PutDouble("z", position.z);

            shootMsg.PutDouble("qx", rotation.x);
            shootMsg.PutDouble("qy", rotation.y);
            shootMsg.PutDouble("qz", rotation.z);
            shootMsg.PutDouble("qw", rotation.w);          

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("energyBall", shootMsg));
       

    }

    /// <summary>
    /// Rebuilds the ball from the broadcast position and quaternion components and parents it under
    /// arParent, keeping its world pose; it joins enegyBalls like a local ball.
    /// </summary>
    public void EnergyBallUpdate(ISFSObject sfso)
    {
        float x = (float)sfso.GetDouble("x");
        float y = (float)sfso.GetDouble("y");
        float z = (float)sfso.GetDouble("z");

        float qx = (float)sfso.GetDouble("qx");
        float qy = (float)sfso.GetDouble("qy");
        float qz = (float)sfso.GetDouble("qz");
        float qw = (float)sfso.GetDouble("qw");

        Quaternion rot = new Quaternion(qx, qy, qz, qw);


        GameObject weapon = Instantiate(energyBallPrefab, new Vector3(x, y, z), rot);
        weapon.transform.SetParent(arParent);
        enegyBalls.Add(weapon.GetComponent<Weapon>());
    }

    /// <summary>
    /// Removes the first matching entry; a ball not in the list is ignored.
    /// </summary>
    public void RemoveEnergyBall(Weapon ball)
    {
        enegyBalls.Remove(ball);
    }

    /// <summary>
    /// Health updates for unknown ids are dropped; the null check also catches registered objects
    /// whose GameObject Unity has already destroyed.
    /// </summary>
    public void ARObjectHealth(ISFSObject sfso)
    {
        int health = sfso.GetInt("health");
        int objectID = sfso.GetInt("objectID");
        ARObject arObject;
        if (arObejcts.TryGetValue(objectID, out arObject) && arObject != null)
        {
            arObject.UpdateHealthRemote(health);
        }
    }


    /// <summary>
    /// Replays a shot received from the network. The weapon type picks the prefab and sound:
    /// Missile and Flare have their own, and every other type uses the laser prefab. The shell
    /// faces along its velocity and takes force, lifetime, mass and drag from the downloaded
    /// settings, so a shot arriving before LoadWeapons finishes throws in GetWeaponSettings.
    /// </summary>
    public void ReceiveShoot(ISFSObject sfso)
    {       
            float x = sfso.GetFloat("px");
            float y = sfso.GetFloat("py");
            float z = sfso.GetFloat("pz");

            float vx = sfso.GetFloat("vx");
            float vy = sfso.GetFloat("vy");
            float vz = sfso.GetFloat("vz");

        int targetOberID = sfso.GetInt("targetobjectId");

        WeaponType type = (WeaponType)sfso.GetInt("weaponType");
      


    
            GameObject go = laserPrefab;
            if (type == WeaponType.Missile)
            {
                go = missilePrefab;
                SoundManager.instance.PlayShoot(missileClip);
            }
            else if (type == WeaponType.Flare)
            {
                go = flarePrefab;
                SoundManager.instance.PlayShoot(flareClip);
            }
            else
            {
                SoundManager.instance.PlayShoot(laserClip);
            }

            WeaponSettings ws = instance.GetWeaponSettings(type);

            GameObject shell = Instantiate(go, new Vector3(x, y, z), Quaternion.LookRotation(new Vector3(vx, vy, vz)));

            // Each of the three shell prefabs needs MissileController, DestroyAfterTime and a
            // Rigidbody, or these lines throw.
            shell.GetComponent<MissileBehaviours.Controller.MissileController>().Force = ws.initial_speed;
            shell.GetComponent<MissileBehaviours.Misc.DestroyAfterTime>().time = ws.lifetime_seconds;
            Rigidbody rb = shell.GetComponent<Rigidbody>();
           rb.mass = ws.object_mass;
            rb.drag = ws.drag_force;

            // Target -1 means unguided. An unknown id leaves the shell unguided.
            ARObject targetObject;
            if (targetOberID != -1 && arObejcts.TryGetValue(targetOberID, out targetObject) && targetObject != null)
            {
                shell.GetComponent<MissileBehaviours.Controller.MissileController>().Target = targetObject.transform;
            }

            // Scale is applied last, and in world terms, since the shell has no parent.
            shell.transform.localScale= Vector3.one * DroneSettings.objectScaleMultiplider;



        
    }
}
