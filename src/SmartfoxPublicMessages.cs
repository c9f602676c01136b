/*
 * Turns app state into SmartFoxServer public messages for the user's room, and turns incoming
 * public messages into static C# events or into calls on ARMarkerManager and WarningMessages. Each
 * send builds an ISFSObject and hands a PublicMessageRequest to SmartfoxManager.instance.sfs. Each
 * receive handler takes a BaseEvent whose Params hold the "sender" User and the "data" object.
 * Markers go both ways through MarkerToSFSO and SFSOToMarker, which share one key layout. Several
 * handlers drop messages from the local user, because a public message also comes back to its
 * sender. A few payloads are stored in static fields before a parameterless event fires, so
 * subscribers read those fields.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;
using static UnityEngine.Rendering.RenderPipeline;
using Unity.Profiling;
using System.Data;

public class SmartfoxPublicMessages
{
    #region AR MARKERS

    /// <summary>
    /// Raised with 1 when auto-fly starts, 2 when the destination is reached and 0 on cancel. Every
    /// event here starts with an empty delegate, so raising one from inside this class does not
    /// throw when nothing has subscribed.
    /// </summary>
    public static event System.Action<int> OnAutoFlyStatus = delegate { };

    public static event System.Action<bool> OnScan = delegate { };

    /// <summary>
    /// Receives the raw record status that OnRecordVideoStatus also uses to pick a warning: 0, 1,
    /// -1, -2, or any other value the server sends.
    /// </summary>
    public static event System.Action<int> OnRecordingVideo = delegate { };
    public static event System.Action<bool> OnCaptureMulti = delegate { };
    /// <summary>
    /// Arguments are: is-set flag, longitude, latitude. On removal they are false, 0, 0.
    /// </summary>
    public static event System.Action<bool,double,double> OnRefPointSeted = delegate { };
    public static event System.Action<int> OnRadiusUpdate = delegate { };
    /// <summary>
    /// True only when the mission-load status is 1. Loading (0) and error (-1) both pass false.
    /// </summary>
    public static event System.Action<bool> OnScanButtonStatus = delegate { };
    public static event System.Action<Vector3,string> OnScreenAddress = delegate { };
    public static event System.Action<bool> OnScreenLock = delegate { };
    /// <summary>
    /// Argument order matches SendScanSettings: capture frequency, angular velocity, speed, auto
    /// image start, waypoint photo distance, panorama mode, ev, camera heading.
    /// </summary>
    public static event System.Action<int, int, int, int, int, string, int,int> ScanSettingSync = delegate { };
    public static event System.Action<int> OnSettingSubTabSync= delegate { };
    public static event System.Action OnCaptureCountUpdate = delegate { };
    /// <summary>
    /// Set by CaptureCount just before OnCaptureCountUpdate fires. That event carries no value, so
    /// subscribers read the count from here. It stays 0 until the first update from another user
    /// arrives.
    /// </summary>
    public static int caputureCount = 0;
    /// <summary>
    /// Arguments are scan mode, mission id and room id. The room id falls back to
    /// DroneSettings.roomID when the payload has none.
    /// </summary>
    public static event System.Action<string, int,int> OnScanMission = delegate { };
    public static event System.Action<int, int> OnScanMissionSync = delegate { };


    /// <summary>
    ///  Multi Drone 
    /// </summary>
    public static event System.Action<ISFSObject> OnDroneConnect = delegate { };
    /// <summary>
    /// Each of these receives the payload's "s" value, then its "roomId".
    /// </summary>
    public static event System.Action<int, int> OnMultiDronestatus = delegate { };
    public static event System.Action<int, int> OnMultiMissionstatus = delegate { };
    public static event System.Action<int, int> OnMultiAutopilot = delegate { };


    /// <summary>
    /// Meadia  
    /// </summary>
    public static event System.Action<bool> OnMeadiaRequestSync = delegate { };
    /// <summary>
    /// Arguments are the preview index ("i") and then the url, which is the reverse of the order
    /// the handler reads them in.
    /// </summary>
    public static event System.Action<int, string > OnMediaPreview = delegate { };
    public static event System.Action OnWindwarning = delegate { };
    /// <summary>
    /// Last wind-warning payload, replaced on each warning. It is null until the first one arrives,
    /// so subscribers to OnWindwarning read it here.
    /// </summary>
    public static ISFSObject windWarningSFSO = null;
    public static event System.Action OnMediaDownloadStop = delegate { };

    /// <summary>
    /// TCHAT 
    /// </summary>
    public static event System.Action<string> OnTCHAT = delegate { };

    /// <summary>
    /// Weather Report
    /// </summary>
    public static event System.Action OnWeatherReport = delegate { };
    /// <summary>
    /// Last weather-report payload. It is null until WeatherReport first runs; the report text sits
    /// under its "report" key.
    /// </summary>
    public static ISFSObject weatherSFSO = null;

    /// <summary>
    /// Confirm Landing
    /// </summary>
    public static event System.Action OnCofirmLanding = delegate { };

 

    /// <summary>
    /// ReturnHome
    /// </summary>
    public static event System.Action<int> OnReturnHome = delegate { };

    /// <summary>
    /// Both settings events pass the raw payload on, so subscribers decode its keys themselves.
    /// </summary>
    public static event System.Action<ISFSObject> OnBoundarySettingsSync = delegate { };
    public static event System.Action<ISFSObject> OnExtraSettingsSync = delegate { };


    public static event System.Action OnCrewReady = delegate { };


  

   /// <summary>
   /// Writes every marker field under a short key, splitting the position into three floats.
   /// SFSOToMarker reads the same keys, so a key renamed or added here must change there too, or
   /// remote copies lose that field.
   /// </summary>
   private ISFSObject MarkerToSFSO(ARMarker marker){
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("id", marker.id);
        dataObj.PutUtfString("name", marker.placeName);
        dataObj.PutDouble("lon", marker.longitude);
        dataObj.PutDouble("lat", marker.latitude);
        dataObj.PutFloat("px", marker.position.x);
        dataObj.PutFloat("py", marker.position.y);
        dataObj.PutFloat("pz", marker.position.z);
        dataObj.PutInt("type", marker.type);
        dataObj.PutInt("sid", marker.sfsId);
        return dataObj;
    }  
    
    /// <summary>
    /// Inverse of MarkerToSFSO. The initializer fills id, name and coordinates, and the position
    /// components, type and sender id are assigned afterwards from the same keys.
    /// </summary>
    private ARMarker SFSOToMarker(ISFSObject sfso){
        var marker = new ARMarker
        {
            id = sfso.GetInt("id"),
            placeName = sfso.GetUtfString("name"),
            longitude = sfso.GetDouble("lon"),
            latitude = sfso.GetDouble("lat")
        };
        marker.position.x = sfso.GetFloat("px");
        marker.position.y = sfso.GetFloat("py");
        marker.position.z = sfso.GetFloat("pz");
        marker.type = sfso.GetInt("type");
        marker.sfsId =  sfso.GetInt("sid"); 
        return marker; 
    }  

    /// <summary>
    /// Returns without sending when the user is not in a room. Otherwise it broadcasts the marker
    /// as "AddMarker", and OnAddObject adds it on other clients.
    /// </summary>
    public void SendAddARObject (ARMarker marker) {
		
		// Make sure user is in a Room
		if (SmartfoxManager.instance.myRoom == null) return;

        ISFSObject dataObj = MarkerToSFSO(marker);

        // Send it to all players (broadcast)
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AddMarker", dataObj));

	}
    /// <summary>
    ///  on remote user add marker
    /// </summary>
    /// <param name="evt"></param>
	public void OnAddObject (BaseEvent evt) {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        // SmartFoxServer also delivers a public message to its sender, so without this check the
        // local client would apply its own AddMarker broadcast.
        if (sender.Id == SmartfoxManager.instance.sfs.MySelf.Id)
            return;
        // The cast throws InvalidCastException if "data" is not an SFSObject. Every handler in
        // this class that reads "data" relies on the same cast.
        ISFSObject dataObj = (SFSObject)evt.Params["data"];
        ARMarker newMarker = SFSOToMarker(dataObj); 
        ARMarkerManager.Instance.AddMarkerRemote(newMarker);
    }
    /// <summary>
    /// Needs a room, like SendAddARObject. The payload carries only the marker id.
    /// </summary>
    public void SendRemoveARObject (int markerId) {
		
		// Make sure user is in a Room
		if (SmartfoxManager.instance.myRoom == null) return;

        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("id", markerId); 

        // Send it to all players (broadcast)
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("RemoveMarker", dataObj));

	}

    /// <summary>
    /// There is no sender check here. The sender's own RemoveMarker, and the main pilot's
    /// re-broadcast from OnRemoveRequest, both also run RemoveMarkerRemote locally.
    /// </summary>
    public void OnRemoveObject(BaseEvent evt)
    {
        ISFSObject dataObj = (SFSObject)evt.Params["data"];
        var markerId = dataObj.GetInt("id");

        ARMarkerManager.Instance.RemoveMarkerRemote(markerId); 
    }

    public void SendAllARObjectsRequest() {
        // Sends a request with no payload and no room check. sendAllMakers builds the "AllMarkers"
        // reply that answers it.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MarkersRequest"));
    }

    public void OnAllARObjectsRequest(BaseEvent evt) {
    }

    /// <summary>
    /// Packs every marker in MakerDictionary into one "AllMarkers" message under "markers". For
    /// example, three markers give an array of three marker objects. With an empty dictionary
    /// nothing is sent, so a requester gets no reply at all rather than an empty list.
    /// </summary>
    public void sendAllMakers() {
         
        if (ARMarkerManager.Instance.MakerDictionary.Count == 0)
            return;
        ISFSArray dataArr = new SFSArray();
        foreach (ARMarker arMarker in ARMarkerManager.Instance.MakerDictionary.Values)
        {
            dataArr.AddSFSObject(MarkerToSFSO(arMarker));
        }

        ISFSObject respObj = new SFSObject();
        respObj.PutSFSArray("markers", dataArr);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AllMarkers", respObj));
    }
    public void OnAllMarkers(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        // Skips the sender's own snapshot, since it already holds these markers.
        if (sender.Id == SmartfoxManager.instance.sfs.MySelf.Id)
            return;
        ISFSObject dataObj = (SFSObject)evt.Params["data"];
        ISFSArray dataArr = dataObj.GetSFSArray("markers");
        // A payload without a "markers" array is ignored. Otherwise each element is decoded and
        // passed to AddMarkerRemote in array order.
        if (dataArr != null)
        {
            for(int i =0; i < dataArr.Size(); i++)
            {
                ISFSObject marker = dataArr.GetSFSObject(i);
                ARMarkerManager.Instance.AddMarkerRemote(SFSOToMarker(marker));
            }
               
        }
 
    }

    #endregion

    #region MARKERS REQUESTS
    /// <summary>
    /// Same marker payload as SendAddARObject, but sent as "AddMarkerRequest". Only a main pilot
    /// acts on it, in OnAddRequest, through AddMarkerRemoteRequest rather than adding the marker
    /// directly.
    /// </summary>
    public void SendAddRequest (ARMarker marker) {
		
		// Make sure user is in a Room
		if (SmartfoxManager.instance.myRoom == null) return;

        ISFSObject dataObj = MarkerToSFSO(marker);
        // Send it to all players (broadcast)
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AddMarkerRequest", dataObj));

	}
    //receive only on main pilot
	public void OnAddRequest (BaseEvent evt) {

        // Clients that are not the main pilot drop the request entirely. There is no sender check,
        // so a main pilot's own request is processed as well.
        if (DroneSettings.isMainPilot)
        {
            ISFSObject dataObj = (SFSObject)evt.Params["data"];
            ARMarker marker = SFSOToMarker(dataObj);
            ARMarkerManager.Instance.AddMarkerRemoteRequest(marker);
        }
        
    }
    /// <summary>
    /// Unlike SendRemoveARObject, this sends even when the user is not in a room.
    /// </summary>
    public void SendRemoveRequest(int markerId) {

        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("id", markerId);

        // Send it to all players (broadcast)
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("RemoveMarkerRequest", dataObj));

	}

    public void OnRemoveRequest(BaseEvent evt)
    {

        //  RemoveMarkerRequest forwarded from the Server 
        if (DroneSettings.isMainPilot)
        {
            ISFSObject dataObj = (SFSObject)evt.Params["data"];
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("RemoveMarker", dataObj));
        }
    }
    #endregion

    #region overlay messages
    /// <summary>
    /// Broadcasts the selected marker id as "MarkerSelect", without checking for a room.
    /// </summary>
    public void SendARMarkerSelected(int markerId)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("id", markerId);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MarkerSelect", dataObj));
    }
    public void OnARMarkerSelected(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        // Uses User.IsItMe for the self check, where the marker handlers above compare ids.
        if (sender.IsItMe)
            return;
        ISFSObject dataObj = (SFSObject)evt.Params["data"];
        ARMarkerManager.Instance.ItemSelectedRemote(dataObj.GetInt("id"));
    }

    #endregion

    #region
    /// <summary>
    /// Maps the marker to a destination type: marker type 2 becomes 0, and any other type becomes
    /// 1, which adds "uId" from the marker's sfsId. For example, a type-2 marker sends {lng, lat,
    /// type 0}, and a type-1 marker with sfsId 12 sends {lng, lat, type 1, uId 12}. The longitude
    /// key here is "lng", not the "lon" used in marker payloads.
    /// </summary>
    public void SendAutoFly(ARMarker makrker)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutDouble("lng", makrker.longitude);
        dataObj.PutDouble("lat", makrker.latitude);
        var type =makrker.type == 2 ? 0 : 1;  //Type 0==location 1==drone
        dataObj.PutInt("type", type);
        if (type== 1)
        {
            dataObj.PutInt("uId", makrker.sfsId);
        }
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("dest_points", dataObj));

    }
    public void SendAutoFlyCancel()
    {
        // A cancel with no payload. The server's reply arrives through OnAutoFlyCancel, which
        // reports status 0.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("dest_cancel"));
    }
    /// <summary>
    /// Drone messages
    /// </summary>
    /// <param name="evt"></param>
    public void AutoFlyDestinationReached(BaseEvent evt)
    {
        // Raises the event first, then queues the on-screen warning. WarningMessages.Instance may
        // be null, in which case only the event fires.
        OnAutoFlyStatus(2);
        WarningMessages.Instance?.AddMessage(DroneMessage.AutoFlyDestReached);
    }
    public void OnAutoFlyOnStart(BaseEvent evt)
    {
        OnAutoFlyStatus(1);
        WarningMessages.Instance?.AddMessage(DroneMessage.AutoFlyStart);
    }
    public void OnAutoFlyCancel(BaseEvent evt)
    {
        OnAutoFlyStatus(0);
        WarningMessages.Instance?.AddMessage(DroneMessage.AutoFlyStop);
    }
    #endregion

    #region gps points
    /// <summary>
    /// Does nothing outside a room. The payload always sets type 1 and the local user's id as
    /// "uId", like a drone-type destination. The float altitude is widened to a double by
    /// PutDouble.
    /// </summary>
    public void sendgpspoints(double latitude, double longitude, float alt, double angle)
    {
        // Make sure user is in a Room
        if (SmartfoxManager.instance.myRoom != null)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutDouble("lat", latitude);
            dataObj.PutDouble("lng", longitude);
            dataObj.PutInt("uId", SmartfoxManager.instance.sfs.MySelf.Id);
            dataObj.PutInt("type", 1);
            dataObj.PutDouble("alt", alt);

            // Send 
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("gps_lla", dataObj));
        }
    }
    #endregion
    #region Recieving messages
    /// <summary>
    /// Reads the radius under "cradius" and passes it straight to OnRadiusUpdate.
    /// </summary>
    public void RecevieRadiusUpdate(BaseEvent evt)
    {

        ISFSObject dataObj = (SFSObject)evt.Params["data"];
        var radius = dataObj.GetInt("cradius");
        OnRadiusUpdate(radius);
    }
    /// <summary>
    /// Cameras
    /// </summary>
    /// <param name="enable"></param>
    public void SendShootPhotoMulti(bool enable)
    {
        // Sends the flag as a bool under "s", while the reply handled by OnShootPhotoMulti carries
        // "s" as an int.
        ISFSObject dataObj = new SFSObject();
        dataObj.PutBool("s", enable);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("camera_interval_shoot", dataObj));
    }

    /// <summary>
    /// The event gets true only for status 1, so 0, -1 and any other value all report false. Only
    /// -1, 1 and 0 add a warning message.
    /// </summary>
    public void OnShootPhotoMulti(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        int status = data.GetInt("s");
        OnCaptureMulti(status==1);
        if (status ==-1)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.CapturePhotoError);
        }
        if (status == 1)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.CaputurePhotoMulti);
        }else if (status == 0)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.CaputurePhotoMultiStop);
        }
    }
    /// <summary>
    /// Only status -1, which shows the no-media-card warning, has an effect. Other statuses are
    /// ignored.
    /// </summary>
    public void media_card(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        int status = data.GetInt("s");
        if (status== -1)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.NoMediaCard);
        }
    }
    public void SendShootPhoto()
    {

        // A request with no payload. The confirmation warning comes from OnShootPhoto.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("shoot_photo"));
    }

    public void OnShootPhoto(BaseEvent evt)
    {
        WarningMessages.Instance?.AddMessage(DroneMessage.CaputurePhoto);
    }

    public void SendRecordVideo()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("record_video"));
    }

    public void SendPanorama()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("panorama"));
    }
    /// <summary>
    /// Picks a warning for statuses 0, 1, -1 and -2. The event is raised afterwards for every
    /// status, including unknown ones that show no warning.
    /// </summary>
    public void OnRecordVideoStatus(BaseEvent evt)
    {
            ISFSObject data = (SFSObject)evt.Params["data"];
            int status = data.GetInt("s");

            if (status == 0)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.RecardingVideoStopped);
            }else if (status== 1) {
                WarningMessages.Instance?.AddMessage(DroneMessage.RecardingVideoStared);
            }
            else if (status == -1)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.RecardingVideoStartError);
            }
            else if (status == -2)
            {
                WarningMessages.Instance?.AddMessage(DroneMessage.RecardingVideoStopError);

            }
             OnRecordingVideo(status);
    }
    /// <summary>
    /// None of these no-payload camera requests check the connection or the room before sending.
    /// </summary>
    public void SendStartScan()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scan"));
    }

    /// <summary>
    /// Start and stop are separate messages, so each handler passes a fixed flag instead of reading
    /// the payload.
    /// </summary>
    public void OnStartScan(BaseEvent evt)
    {
        OnScan(true);
        WarningMessages.Instance?.AddMessage(DroneMessage.ScanStarted);
    }

    public void OnStopScan(BaseEvent evt)
    {
        OnScan(false);
        WarningMessages.Instance?.AddMessage(DroneMessage.ScanStopped);
    }
    #endregion

    /// <summary>
    /// Parameter order is longitude first. OnRefPointSet reads the same "lng" and "lat" keys and
    /// raises the event in that same order.
    /// </summary>
    public void SendRefPoint(double longitude, double latitude)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutDouble("lng", longitude);
        dataObj.PutDouble("lat", latitude);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("refPoint", dataObj));
    }
    public void SendRefPointRemoved()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("refPointRemoved"));
    }
    public void OnRefPointRemoved(BaseEvent evt)
    {
        WarningMessages.Instance?.AddMessage(DroneMessage.ReferencePointRemoved); 
        // Removal passes zero coordinates, so subscribers must check the flag before using them.
        OnRefPointSeted(false,0,0);
    }
    public void OnRefPointSet(BaseEvent evt)
    {
        WarningMessages.Instance?.AddMessage(DroneMessage.ReferencePointSet);
        var data = (SFSObject)evt.Params["data"];
        var lng = data.GetDouble("lng");
        var lat = data.GetDouble("lat");
        OnRefPointSeted(true, lng, lat);
    }

    /// <summary>
    /// Status 0 (loading) and -1 (error) disable the scan button and 1 enables it. Any other value
    /// changes nothing and shows no message.
    /// </summary>
    public void OnMissionLoad(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        var type = data.GetInt("s");
        if (type == 0)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.MissionLoading);
            OnScanButtonStatus(false);
        }
        else if (type == 1)
        {

            WarningMessages.Instance?.AddMessage(DroneMessage.MissionLoaded);
            OnScanButtonStatus(true);
        }
        else if (type == -1)
        {
            WarningMessages.Instance?.AddMessage(DroneMessage.MissionLoadError);
            OnScanButtonStatus(false);
        }
    }

    /// <summary>
    /// Sends the position as three floats x, y and z, plus the address under "add". ScreenAdress
    /// rebuilds the Vector3 from these keys.
    /// </summary>
    public void SendScreenAdress(Vector3 pos,string address)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutFloat("x", pos.x);
        dataObj.PutFloat("y", pos.y);
        dataObj.PutFloat("z", pos.z);
        dataObj.PutUtfString("add", address);
        // Send it to all players (broadcast)
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("locAdres", dataObj));
    }
    public void ScreenAdress(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        // The user's own messages are normally skipped, but in a replay room they are applied too.
        if (sender.IsItMe && !DroneSettings.isReplayRoom)
            return;
        Vector3 pos;
        ISFSObject data = (SFSObject)evt.Params["data"];

        pos.x = data.GetFloat("x");
        pos.y = data.GetFloat("y");
        pos.z = data.GetFloat("z");

        string  address = data.GetUtfString("add");

        OnScreenAddress(pos, address);
        Debug.Log("locAdres");
    }

    /// <summary>
    /// Checks only that the socket is connected, not that the user is in a room.
    /// </summary>
    public void sendScreenLock(bool locked)
    {
        // connection is closed we cant send it 
        if (SmartfoxManager.instance.sfs.IsConnected )
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutBool("lock", locked);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("ScreenLock", dataObj));
        }
    }

    public void ScreenLock(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var locked = data.GetBool("lock");

        OnScreenLock(locked);


    }
    /// <summary>
    /// Builds the same eight-key payload as SendScanSettingsSync. Only the message name
    /// ("scansettings" here) and the log line differ. ScanSettingsSync decodes these keys, so a key
    /// change must be made in all three methods.
    /// </summary>
    public void SendScanSettings(int captureFrequency ,
         int angularvelocity , int speed , 
        int autoImageStart , int waypointPhotDistance , string panoramaMode, int ev ,int cameraHeading )
    {
        // connection is closed we cant send it 
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("cf", captureFrequency); // Capture Frequency  
            dataObj.PutInt("av", angularvelocity); //Angular Velocity
            dataObj.PutInt("sp", speed); //Speed
            dataObj.PutInt("ais", autoImageStart); // auto Start
            dataObj.PutInt("wpd", waypointPhotDistance); // waypoint photo distance 
            dataObj.PutUtfString("pmode", panoramaMode); //Panorama capture
            dataObj.PutInt("ev", ev);
            dataObj.PutInt("csd", cameraHeading); // camera heading angle
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scansettings", dataObj));
            Debug.Log("scan settings sent");
        }
    }

    /// <summary>
    /// The same payload as SendScanSettings, sent as "scansetsync".
    /// </summary>
    public void SendScanSettingsSync(int captureFrequency,
         int angularvelocity, int speed,
        int autoImageStart, int waypointPhotDistance, string panoramaMode, int ev, int cameraHeading)
    {
        // connection is closed we cant send it 
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("cf", captureFrequency); // Capture Frequency  
            dataObj.PutInt("av", angularvelocity); //Angular Velocity
            dataObj.PutInt("sp", speed); //Speed
            dataObj.PutInt("ais", autoImageStart); // auto Start
            dataObj.PutInt("wpd", waypointPhotDistance); // waypoint photo distance 
            dataObj.PutUtfString("pmode", panoramaMode); //Panorama capture
            dataObj.PutInt("ev", ev);
            dataObj.PutInt("csd", cameraHeading); // camera heading angle
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scansetsync", dataObj));

        }
        
    }

    /// <summary>
    /// Skips the user's own messages. It reads the eight keys written by the two senders and raises
    /// ScanSettingSync in the same parameter order.
    /// </summary>
    public void ScanSettingsSync(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;

        ISFSObject data = (SFSObject)evt.Params["data"];
        var captureFrequency = data.GetInt("cf");
        var angularvelocity = data.GetInt("av");
        var speed = data.GetInt("sp");
        var autoImageStart = data.GetInt("ais");
        var waypointPhotDistance = data.GetInt("wpd");
        var panoramaMode = data.GetUtfString("pmode");
        var ev = data.GetInt("ev");
        var cameraHeading = data.GetInt("csd");

        ScanSettingSync(captureFrequency, angularvelocity,  speed ,
        autoImageStart,  waypointPhotDistance ,  panoramaMode , ev , cameraHeading);
    }
    /// <summary>
    /// Shares the selected settings sub-tab id under "ti". SettingSubTabSync, on other clients,
    /// raises OnSettingSubTabSync with it.
    /// </summary>
    public void SendSettingSubTabSync(int tabId)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("ti", tabId);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("settsubsyc", dataObj));

    }
    public void SettingSubTabSync(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;

        ISFSObject data = (SFSObject)evt.Params["data"];
        var tabId = data.GetInt("ti");

        OnSettingSubTabSync(tabId);
    }

    
    /// <summary>
    /// Stores the count in the static caputureCount before raising the event, so subscribers see
    /// the new value. The user's own messages do not update it.
    /// </summary>
    public void CaptureCount(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;
        ISFSObject data = (SFSObject)evt.Params["data"];
        caputureCount = data.GetInt("count");
        OnCaptureCountUpdate();
    }
    
    /// <summary>
    /// The scan mode travels here as a string, but SendScanMissionSync sends it as an int under the
    /// same key.
    /// </summary>
    public void SendScanMission(string scanMode,int missionId)
    { 
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutUtfString("scanMode", scanMode);
            dataObj.PutInt("mId", missionId);  
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scanmission", dataObj));
        }
    }

    public void ScanMission(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        // In sector mode the user's own scan-mission messages are applied too. Otherwise only
        // other users' messages are.
        if (!DroneSettings.isSector && sender.IsItMe)
            return;
        

        ISFSObject data = (SFSObject)evt.Params["data"];
        Debug.Log("scan mission " +data.ToJson());
        var scanMode = data.GetUtfString("scanMode");
        var missionId = data.GetInt("mId");
        var roomId = DroneSettings.roomID;
        // "roomId" is optional. A payload without it uses DroneSettings.roomID, and one carrying
        // roomId 7 reports room 7.
        if (data.ContainsKey("roomId"))
        {
           
            roomId = data.GetInt("roomId");
        }
        OnScanMission(scanMode, missionId, roomId);
    }

    /// <summary>
    /// Shares the scan mode as an int. ScanMissionSync on other clients reads it back with GetInt.
    /// </summary>
    public void SendScanMissionSync(int scanMode, int missionId)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("scanMode", scanMode);
            dataObj.PutInt("mId", missionId);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scanmissionsync", dataObj));
        }
    }
    public void ScanMissionSync(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;
        ISFSObject data = (SFSObject)evt.Params["data"];
        var scanMode = data.GetInt("scanMode");
        var missionId = data.GetInt("mId");

        OnScanMissionSync(scanMode, missionId);
    }
     
    /// <summary>
    /// Forwards the whole payload to OnDroneConnect, so subscribers read its keys themselves.
    /// </summary>
    public void Droneconnect(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var roomId = data.GetInt("roomId");
        var roomName = data.GetUtfString("roomName");
        var streamurl = data.GetUtfString("streamurl");
        var lcode = data.GetInt("lcode"); //licence code
        var ocode = data.GetInt("ocode");
        var uId = data.GetInt("uId");
        var status = data.GetInt("s");

        OnDroneConnect (data);
    }

    /// <summary>
    /// The three multi-drone handlers each read "s" and "roomId" and raise their own event with
    /// those two values.
    /// </summary>
    public void MultiDronestatus(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var d_status= data.GetInt("s");
        var roomId = data.GetInt("roomId");

        OnMultiDronestatus(d_status, roomId);
    }   
    public void MultiMissionstatus(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var mission_status= data.GetInt("s");
        var roomId = data.GetInt("roomId");

        OnMultiMissionstatus(mission_status, roomId);
    }
    public void MultiAutopilot(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var autopilot= data.GetInt("s");
        var roomId = data.GetInt("roomId");

        OnMultiAutopilot(autopilot, roomId);
    }

    /// <summary>
    /// Reads "s" as a bool, matching the bool that SendMeadiaRequestSync writes.
    /// </summary>
    public void MeadiaRequestSync(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var status = data.GetBool("s");

        OnMeadiaRequestSync(status);
    }

    public void SendMeadiaRequestSync(bool isOn )
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject(); 
            dataObj.PutBool("s",isOn);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("media_request_sync", dataObj));
            Debug.Log("meadia request send sync");

        }
    }

    /// <summary>
    /// "isPreview" is an int that defaults to 0. MediaPreview handles the reply carrying the
    /// preview url.
    /// </summary>
    public void SendMeadiaRequest(int index, int preview = 0 )
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("index", index);
            dataObj.PutInt("isPreview", preview);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("media_request", dataObj));
            Debug.Log("meadia request send");

        }
    } 
    /// <summary>
    /// Writes the same storage location under both "s" and "sl".
    /// </summary>
    public void sendMediaLocation(int storageLocation )
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("s", storageLocation);
            dataObj.PutInt("sl", storageLocation);

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MEDIA_SET", dataObj));
            Debug.Log("meadia request send");

        }
    }


    /// <summary>
    /// The url is read before the index but passed to the event after it.
    /// </summary>
    public void MediaPreview(BaseEvent evt)
    {
        Debug.Log("MediaPreview  ");
        ISFSObject data = (SFSObject)evt.Params["data"];
        var url = data.GetUtfString("url");
        var index = data.GetInt("i");
        OnMediaPreview(index, url);
    }

    /// <summary>
    /// Weather Warning
    /// </summary>
    /// <param name="evt"></param>
    public void WindWarning(BaseEvent evt)
    {
        // Stores the payload in windWarningSFSO first, so it is already set when subscribers
        // handle the parameterless event.
        windWarningSFSO = (SFSObject)evt.Params["data"];
        OnWindwarning();
    }
    /// <summary>
    /// Media download stop
    /// </summary>
    /// <param name="evt"></param>
    public void MediaDownloadStop(BaseEvent evt)
    {
        OnMediaDownloadStop();
    }
    
    /// <summary>
    /// TCHAT 
    /// </summary>
    /// <param name="msg"></param>
    public void SendTCHAT(string msg)
    {
        // There is no connection or room check. The text goes under "msg", which TCHAT reads back.
        ISFSObject dataObj = new SFSObject();
        dataObj.PutUtfString("msg", msg);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("TCHAT", dataObj));
    }
    /// <summary>
    /// There is no sender check, so the user's own chat line is also raised through OnTCHAT.
    /// </summary>
    public void TCHAT(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        var msg = data.GetUtfString("msg");
        Debug.Log("TChat" + msg);

        OnTCHAT(msg);
    }

    /// <summary>
    /// Weather Report
    /// </summary>
    /// <param name="json"></param>
    public void SendWeatherReport(string json)
    {
        // The JSON text is sent as a single UTF string under "report".
        ISFSObject dataObj = new SFSObject();
        dataObj.PutUtfString("report", json);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("WeatherReport", dataObj));
    }
    public void WeatherReport(BaseEvent evt)
    {
        // Keeps the whole payload, not just the "report" string. Subscribers read "report" from
        // weatherSFSO after the event fires.
        weatherSFSO = (SFSObject)evt.Params["data"];
        OnWeatherReport();
    }

    /// <summary>
    /// Confirm Landing
    /// </summary>
    /// <param name="evt"></param>
    public void CofirmLanding(BaseEvent evt)
    {
        Debug.Log("Confirm landing");
        OnCofirmLanding();
    }


    public void SendLanding()
    {
        Debug.Log("Confirm send ");
        ISFSObject dataObj = new SFSObject();
        // The status is always 1. No other value is sent from here.
        dataObj.PutInt("status", 1);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("confirmland",dataObj));
    }




    /// <summary>
    /// Retrun Home 
    /// </summary>
    /// <param name="evt"></param>
    public void ReturnHome(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        var status = data.GetInt("s");
        Debug.Log("On ReturnHome " + status);

        // The event is raised for every status. Status 1 also disables controls and stops the
        // music afterwards.
        OnReturnHome(status);
        if (status ==1)
        {
            SmartfoxManager.instance.isControlsEnabled = false;
            SoundManager.instance.StopMusic();
        }
    }

    public void SendCancelLanding()
    {
        Debug.Log("cancelReturnHome send ");
        // A request with no payload, with no connection or room check.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("cancelReturnHome"));
    }


    public void BoundarySettingsSync(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        // The settings-sync and crew-ready handlers below skip the user's own messages, like the
        // other sync handlers.
        if (sender.IsItMe)
            return;

        ISFSObject data = (SFSObject)evt.Params["data"];


        OnBoundarySettingsSync(data);
    }
    
    

    public void ExtraSettingsSync(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;

        ISFSObject data = (SFSObject)evt.Params["data"];
         

        OnExtraSettingsSync(data);
    }


    public void CrewReady(BaseEvent evt)
    {
        // Ignore chat messages sent by us
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
            return;

       

        // No payload is read. The message's arrival alone is the signal.
        OnCrewReady();
    }

}
