/*
 * Keeps the session's shared set of AR markers, converts between latitude/longitude and AR-space
 * positions, and keeps peers in step over SmartFox messages. Only the main pilot assigns marker
 * ids, stores markers and broadcasts adds and removals. Other clients send add or remove requests
 * and apply the main pilot's broadcasts through the Remote methods. Type-2 markers are placed or
 * loaded points and are held only in makerDictionary. Every other type is a ground unit that is
 * also indexed by its sfsId in groundUnits, so that gps_lla messages and UpdateGroundUnit can find
 * it again. UI classes follow all changes through the static events and the Instance singleton set
 * in Awake.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ARMarkerManager : MonoBehaviour
{
    #region hide
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers never meets a
    /// null delegate.
    /// </summary>
    public static event Action<ARMarker> onAddMaker = (ARMarker a) => { };
    public static event Action<int> onRemoveMaker = (int a) => { };
    public static event Action<int> onMarkerSelected = (int a) => { };
    public static event Action<ARMarker> onUpdateMakerGround = (ARMarker a) => { };
    #endregion
    /// <summary>
    /// Set in Awake. The static Add methods return early while it is null, so they do nothing
    /// before this component wakes.
    /// </summary>
    private static ARMarkerManager instance = null;
    /// <summary>
    /// All markers by marker id. The main pilot hands out these ids from the id counter.
    /// </summary>
    Dictionary<int, ARMarker> makerDictionary = new Dictionary<int, ARMarker>();
    /// <summary>
    /// Ground-unit markers keyed by their SmartFox user id (sfsId), holding the same ARMarker
    /// objects that makerDictionary holds.
    /// </summary>
    Dictionary<int, ARMarker> groundUnits = new Dictionary<int, ARMarker>();
    /// <summary>
    /// Last marker id assigned. It is incremented before use, so the first marker gets 1, and
    /// RemoveAllmarkers sets it back to 0.
    /// </summary>
    private int id = 0;
    /// <summary>
    /// Starts at 0, which matches no id this class assigns, so RemoveMarkerSelected does nothing
    /// until a marker is picked.
    /// </summary>
    private int itemSelectedId;
    public static ARMarkerManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool isAddActive = false;
    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Every gps_lla message goes to OnDynamicMarkerUpdate, and OnDestroy removes the same
        // listener.
        Network.NetworkManager.Instance.AddMessageListener("gps_lla", OnDynamicMarkerUpdate);
    }

    private void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("gps_lla", OnDynamicMarkerUpdate);
    }


    /// <summary>
    /// Main pilot only. Raises onRemoveMaker with the unit's marker id, drops the unit from both
    /// dictionaries, then broadcasts the removal. Unknown user ids and non-main pilots change
    /// nothing.
    /// </summary>
    public void RemoveGroundMarker(int uid)
    {
        if (DroneSettings.isMainPilot)
        {
            if (groundUnits.ContainsKey(uid))
            {
                int markerid = groundUnits[uid].id;
                onRemoveMaker(markerid);
                groundUnits.Remove(uid);
                makerDictionary.Remove(markerid);
                SmartfoxManager.instance.sfsPublicMessages.SendRemoveARObject(markerid);

            }
        }
    } 

    /// <summary>
    /// Returns the live dictionary, not a copy. ARMarkerMap reads it at Start to build items for
    /// markers that already exist.
    /// </summary>
    public Dictionary<int, ARMarker> MakerDictionary
    {
        get
        {
            return makerDictionary;
        }
    }

    /// <summary>
    /// Turns a gps_lla message into an AR position. It then either moves the known ground unit for
    /// that user id or, on the main pilot, creates a new one. Unlike UpdateGroundUnit, the height
    /// comes from the message's alt value. Does nothing until mapData is set.
    /// </summary>
    public void OnDynamicMarkerUpdate(Sfs2X.Core.BaseEvent evt)
    {
        if (DroneSettings.mapData == null)
        {
            return;
        }

        ISFSObject obj = evt.Params["data"] as SFSObject;

        double lat = obj.GetDouble("lat");
        double lng = obj.GetDouble("lng");
        double alt = obj.GetDouble("alt");
        int uid = 0;
        // The user id may arrive under either key spelling, and uId is tried first.
        if (obj.ContainsKey("uId"))
        {
            uid = obj.GetInt("uId");
        }
        else
        {
            uid = obj.GetInt("uid");
        }

        int type = obj.GetInt("type");
        string name = obj.GetUtfString("name");


        float newMapXScale, newMapYScale;
        // There are two projections. With arPercent, the offset from the map centre is scaled by
        // the AR factors: centre longitude 10.0, lng 10.001 and arXFactor 1000 give x = -1.
        // Otherwise the degree offset is multiplied by 364173, with longitude first shrunk by
        // cos(centre latitude). At centre latitude 60, a 0.001 degree longitude offset gives x ≈
        // 0.001 × 0.5 × 364173 ≈ 182.1.
        if (DroneSettings.arPercent)
        {
            newMapXScale = (float)((DroneSettings.mapData.centerLongitude - lng) * DroneSettings.mapData.arXFactor);
            newMapYScale = (float)((DroneSettings.mapData.centerLatitude - lat) * DroneSettings.mapData.arYFactor);
        }
        else
        {
            float mapXScale = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
            newMapXScale = (float)((lng - DroneSettings.mapData.centerLongitude) * mapXScale) * 364173f;
            newMapYScale = (float)(lat - DroneSettings.mapData.centerLatitude) * 364173f;
        }


        // The latitude offset goes on z and the height on y, so markers spread over Unity's x–z
        // ground plane.
        Vector3 position = new Vector3(newMapXScale, (float)alt, newMapYScale);

        // A known unit is updated with a fresh timeStamp and onUpdateMakerGround is raised. An
        // unknown uid becomes a new marker only on the main pilot; other clients ignore it.
        if (groundUnits.ContainsKey(uid))
        {
            ARMarker marker = groundUnits[uid];

            marker.position = position;
            marker.longitude = lng;
            marker.latitude = lat;
            marker.timeStamp = Time.time;
            onUpdateMakerGround(marker);
        }
        else
        {

            if (DroneSettings.isMainPilot)
            {
                AddDynamicMarker(position, lng, lat, type, uid, name);
            }

        }
    }


    /// <summary>
    /// Fetches the saved markers for this pilot and SmartFox room. If the response has status 1,
    /// each entry in info is added as a named type-2 marker through AddMaker. A failed request or
    /// any other status adds nothing.
    /// </summary>
    IEnumerator DownloadData()
    {
        string uri = DroneSettings.GetUrl("MarkersLoad",DroneSettings.pilotId+"&sfsRoomId="+DroneSettings.roomID);
        using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            yield return uwr.SendWebRequest();


            if (uwr.result == UnityWebRequest.Result.Success)
            {
                string jsonText = uwr.downloadHandler.text;
                Debug.Log("data" + jsonText);


                JSONObject dataDict = new JSONObject(jsonText);
                if (dataDict["status"].n == 1)
                {
                    for (int i = 0; i < dataDict["info"].Count; i++)
                    {
                        string name = dataDict["info"][i]["markerName"].str;
                        float lat = dataDict["info"][i]["markerLatitude"].n;
                        float lon = dataDict["info"][i]["markerLongitude"].n;
                        float alt = dataDict["info"][i]["markerAltitude"].n;
                        // The altitude read above is not passed on, and each marker is placed at
                        // arAltitude.
                        AddMaker(lon, lat, name);
                    }

                }
            }
        }
    }

    public void Load()
    {
        StartCoroutine(DownloadData()); // Pilot ID/sfsLobyRoomID
    }


    /// <summary>
    /// Raises onRemoveMaker for every marker so views drop their items, then resets the id counter
    /// and empties both dictionaries. Nothing is sent over the network.
    /// </summary>
    public void RemoveAllmarkers()
    {
        foreach (ARMarker marker in makerDictionary.Values)
        {
            onRemoveMaker(marker.id);
        }

        id = 0;
        makerDictionary.Clear();
        groundUnits.Clear();
    }

    /// <summary>
    /// Uses the same projection as OnDynamicMarkerUpdate, but the height is always arAltitude.
    /// Updates the ground unit for sfsxId, or on the main pilot creates one with the given type.
    /// Without mapData it does nothing.
    /// </summary>
    public void UpdateGroundUnit(int sfsxId, int type, double longitude, double latitude)
    {

        if (DroneSettings.mapData != null)
        {
            float newMapXScale, newMapYScale;
            if (
                DroneSettings.arPercent
                )
            {
                newMapXScale = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.arXFactor);
                newMapYScale = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.arYFactor);
            }
            else
            {
                float mapXScale = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
                newMapXScale = (float)((longitude - DroneSettings.mapData.centerLongitude) * mapXScale) * 364173f;
                newMapYScale = (float)(latitude - DroneSettings.mapData.centerLatitude) * 364173f;
            }

            Vector3 position = new Vector3(newMapXScale, (float)DroneSettings.arAltitude, newMapYScale);

            if (groundUnits.ContainsKey(sfsxId))
            {
                ARMarker marker = groundUnits[sfsxId];
                marker.position = position;
                marker.longitude = longitude;
                marker.latitude = latitude;
                marker.timeStamp = Time.time;
                onUpdateMakerGround(marker);
            }
            else
            {

                if (DroneSettings.isMainPilot)
                {
                    AddMarker(position, longitude, latitude, type, sfsxId);
                }

            }
        }

    }

    /// <summary>
    /// Places a type-2 marker at an AR-space point, pins its height to arAltitude and inverts the
    /// projection to get latitude/longitude. Without arPercent, latitude is solved first because
    /// the longitude scale uses that latitude's cosine. For example, z = 364173 gives a latitude
    /// one degree above the centre.
    /// </summary>
    public static void AddMarker(Vector3 pos)
    {
        if (instance == null)
        {
            return;
        }
        pos.y = (float)DroneSettings.arAltitude;

        double lat, lon;
        if (
            DroneSettings.arPercent
            )
        {
            lon = DroneSettings.mapData.centerLongitude - pos.x / DroneSettings.mapData.arXFactor;
            lat = DroneSettings.mapData.centerLatitude - pos.z / DroneSettings.mapData.arYFactor;
        }
        else
        {
            lat = (pos.z / 364173f) + DroneSettings.mapData.centerLatitude;

            lon = (pos.x / (364173f * Mathf.Cos((float)lat * Mathf.Deg2Rad))) + DroneSettings.mapData.centerLongitude;
        }

        instance.AddMarker(pos, lon, lat, 2, 0);
    }


    /// <summary>
    /// Projects latitude/longitude into AR space at arAltitude and adds a type-2 marker that the
    /// five-argument AddMarker names after the local pilot.
    /// </summary>
    public static void AddMaker(double longitude, double latitude)
    {
        if (instance == null)
        {
            return;
        }
        float newMapXScale, newMapYScale;
        if (
          DroneSettings.arPercent
          )
        {
            newMapXScale = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.arXFactor);
            newMapYScale = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.arYFactor);
        }
        else
        {
            float mapXScale = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
            newMapXScale = (float)((longitude - DroneSettings.mapData.centerLongitude) * mapXScale) * 364173f;
            newMapYScale = (float)(latitude - DroneSettings.mapData.centerLatitude) * 364173f;
        }

        Vector3 position = new Vector3(newMapXScale, (float)DroneSettings.arAltitude, newMapYScale);

        instance.AddMarker(position, longitude, latitude, 2, 0);
    }

    /// <summary>
    /// Named variant used when loading saved markers. Returns -1 when there is no instance.
    /// Otherwise it returns the id counter after the add, which is unchanged on a non-main pilot
    /// because only the main pilot increments it.
    /// </summary>
    public static int AddMaker(double longitude, double latitude,string makerName)
    {
        if (instance == null)
        {
            return -1;
        }
        float newMapXScale, newMapYScale;
        if (
          DroneSettings.arPercent
          )
        {
            newMapXScale = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.arXFactor);
            newMapYScale = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.arYFactor);
        }
        else
        {
            float mapXScale = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
            newMapXScale = (float)((longitude - DroneSettings.mapData.centerLongitude) * mapXScale) * 364173f;
            newMapYScale = (float)(latitude - DroneSettings.mapData.centerLatitude) * 364173f;
        }


        Vector3 position = new Vector3(newMapXScale, (float)DroneSettings.arAltitude, newMapYScale);

        return instance.AddMarker(position, longitude, latitude, 2, 0, makerName);
    }

    /// <summary>
    /// Shared add path. The main pilot assigns the next id and stores the marker. For non-type-2
    /// markers it replaces the name with the SmartFox user name and indexes the marker by sfsId. It
    /// then raises onAddMaker and broadcasts. Any other client only sends an add request, so here
    /// nothing is stored and no id is assigned.
    /// </summary>
    private int AddMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId, string makererName)
    {
        ARMarker newMaker = new ARMarker();
        newMaker.position = pos;
        newMaker.longitude = longtiude;
        newMaker.latitude = latitude;
        newMaker.type = type;
        newMaker.sfsId = sfsId;
        newMaker.placeName = makererName;
        

        if (DroneSettings.isMainPilot)
        {
            id++;
            newMaker.id = id;
            makerDictionary.Add(id, newMaker);
            if (type != 2)
            {
                newMaker.placeName = SmartfoxManager.instance.GetUserName(sfsId);
                newMaker.timeStamp = Time.time;
                // Dictionary.Add throws if this sfsId is already indexed, so a ground unit must
                // not be added twice.
                groundUnits.Add(sfsId, newMaker);
            }

            onAddMaker(newMaker);
            SmartfoxManager.instance.sfsPublicMessages.SendAddARObject(newMaker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.SendAddRequest(newMaker);
        }

        Debug.Log("add marker " + newMaker.id.ToString()+"  "+ newMaker.placeName);
        return id;
    }

    /// <summary>
    /// Like AddMarker, but the caller's name is kept and the marker is indexed as a ground unit
    /// whatever its type. Its only caller passes a gps_lla user id not yet in groundUnits.
    /// </summary>
    private void AddDynamicMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId, string name)
    {
        ARMarker newMaker = new ARMarker();
        newMaker.position = pos;
        newMaker.longitude = longtiude;
        newMaker.latitude = latitude;
        newMaker.type = type;
        newMaker.sfsId = sfsId;
        newMaker.placeName = name;

        if (DroneSettings.isMainPilot)
        {
            id++;
            newMaker.id = id;
            makerDictionary.Add(id, newMaker);

            newMaker.timeStamp = Time.time;
            groundUnits.Add(sfsId, newMaker);

            onAddMaker(newMaker);
            SmartfoxManager.instance.sfsPublicMessages.SendAddARObject(newMaker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.SendAddRequest(newMaker);
        }

 
    }

    private void AddMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId)
    {
        ARMarker newMaker = new ARMarker();
        newMaker.position = pos;
        newMaker.longitude = longtiude;
        newMaker.latitude = latitude;
        newMaker.type = type;
        newMaker.sfsId = sfsId;
        // Defaults to the local pilot's name. Ground units get their SmartFox user name below.
        newMaker.placeName = DroneSettings.pilotName;
        
        if (DroneSettings.isMainPilot)
        { 
            id++;
            newMaker.id=id;
            makerDictionary.Add(id, newMaker);
            if(type!=2)
            {
                newMaker.placeName = SmartfoxManager.instance.GetUserName(sfsId);
                newMaker.timeStamp = Time.time;
                groundUnits.Add(sfsId, newMaker);
            }

            onAddMaker(newMaker);
            SmartfoxManager.instance.sfsPublicMessages.SendAddARObject(newMaker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.SendAddRequest(newMaker);
        }
    }

    /// <summary>
    /// Applies a marker broadcast by the main pilot and keeps its id. An id already present is
    /// ignored, so a repeated broadcast adds no duplicate. Ground units are also indexed by sfsId.
    /// Nothing is sent.
    /// </summary>
    public void AddMarkerRemote(ARMarker newMaker)
    {
        if (!makerDictionary.ContainsKey(newMaker.id))
        {

            makerDictionary.Add(newMaker.id, newMaker);
            if (newMaker.type != 2)
            {
                newMaker.timeStamp = Time.time;
                groundUnits.Add(newMaker.sfsId, newMaker);
            }
            onAddMaker(newMaker);

        }
    }

    /// <summary>
    /// Main pilot's handling of another client's add request. Any id the request carries is
    /// replaced with the next local id before the marker is stored and broadcast. The marker is not
    /// indexed in groundUnits, whatever its type. Other clients ignore requests.
    /// </summary>
    public void AddMarkerRemoteRequest(ARMarker newMaker)
    {
        if (DroneSettings.isMainPilot)
        {
            id++;
            newMaker.id = id;
            makerDictionary.Add(id, newMaker);

            onAddMaker(newMaker);
            SmartfoxManager.instance.sfsPublicMessages.SendAddARObject(newMaker);
        }
    }

    /// <summary>
    /// Applies a removal broadcast. It raises onRemoveMaker, clears the sfsId index for ground
    /// units, then removes the marker. Unknown ids are ignored.
    /// </summary>
    public void RemoveMarkerRemote(int markerId)
    {
        if (makerDictionary.ContainsKey(markerId))
        {
            onRemoveMaker(markerId);
            if (makerDictionary[markerId].type != 2)
            {
                groundUnits.Remove(makerDictionary[markerId].sfsId);
            }
            makerDictionary.Remove(markerId);
        }
    }


    /// <summary>
    /// Deletes the selected marker only if it is type 2, so ground units cannot be removed this
    /// way.
    /// </summary>
    public void RemoveMarkerSelected()
    {

        if (makerDictionary.ContainsKey(itemSelectedId) && makerDictionary[itemSelectedId].type == 2)
        {
            RemoveMarker(itemSelectedId);
        }
    }

    /// <summary>
    /// The main pilot removes the marker locally and broadcasts. Any other client sends a removal
    /// request and keeps its local copy. The type and sfsId are read before makerDictionary.Remove
    /// because groundUnits needs them.
    /// </summary>
    public void RemoveMarker(int removeId)
    {
        if (makerDictionary.ContainsKey(removeId))
        {
            Debug.Log("remove marker " + removeId.ToString());
            if (DroneSettings.isMainPilot)
            {
                onRemoveMaker(removeId);
                if (makerDictionary[removeId].type != 2)
                {
                    groundUnits.Remove(makerDictionary[removeId].sfsId);
                }
                makerDictionary.Remove(removeId);
                SmartfoxManager.instance.sfsPublicMessages.SendRemoveARObject(removeId);
            }
            else
            {
                SmartfoxManager.instance.sfsPublicMessages.SendRemoveRequest(removeId);
            }
        }
    }


    /// <summary>
    /// Records and shows a local selection, then tells other clients. ItemSelectedRemote does the
    /// same without sending anything.
    /// </summary>
    public void ItemSelected(int id)
    {
        itemSelectedId = id;
        onMarkerSelected(id);
        SmartfoxManager.instance.sfsPublicMessages.SendARMarkerSelected(itemSelectedId);
    }

    public void ItemSelectedRemote(int id)
    {
        itemSelectedId = id;
        onMarkerSelected(id);
    }
}
