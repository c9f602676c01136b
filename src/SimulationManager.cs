/*
 * Loads an environment prefab through Addressables, either the menu's chosen key or a default one,
 * and instantiates it under this transform. It also tracks a simulated drone state starting on the
 * ground at the map's takeoff coordinates. TakeOffCommand moves to taking off and announces it to
 * the server. EndMission moves to landing and points dir back toward takeoff.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

public class SimulationManager : MonoBehaviour
{
    enum DroneSimState
    {
        GROUND,
        TAKINGOFF,
        FLYING,
        LANDING,
    };
    public Transform drone;
    public GameObject environment;
    public GameObject environmentObject;
    double lat;
    double lon;
    float alt;
    float timeStamp;
    float yaw;
    float tilt;
    public Vector2 dir;
    float time;
    float timeStampSent;
    float sendDataTime;
    DroneSimState droneState;
    float h;
    float v;
    float upDown;
    // Start is called before the first frame update
    void Start()
    {
        // A null or empty menu choice falls back to the default environment key.
        if (SimulatorMenu.locationResource!=null &&SimulatorMenu.locationResource!="") {
            Debug.Log("Loaing remote location");
            Addressables.LoadAssetAsync<GameObject>(SimulatorMenu.locationResource).Completed += OnLoadDone;
        }
        else
        {
            Addressables.LoadAssetAsync<GameObject>("Missile_park_environment.prefab").Completed += OnLoadDone;
        }
        lat = DroneSettings.mapData.takeoffLatitude;
        lon = DroneSettings.mapData.takeoffLongitude;
        droneState = DroneSimState.GROUND;
    }

    void OnLoadDone(AsyncOperationHandle<GameObject> obj)
    {
        environment = obj.Result;
        environmentObject = Instantiate(environment, transform);
        // The coordinates are reset to the takeoff point again once loading has completed.
        lat = DroneSettings.mapData.takeoffLatitude;
        lon = DroneSettings.mapData.takeoffLongitude;
    }
    public void ProcessCommand(ISFSObject sfso)
    {
    }

    public void ProcessTiltCommand(ISFSObject sfso)
    {
    }

    public void TakeOffCommand()
    {
        droneState = DroneSimState.TAKINGOFF;

        ISFSObject sfso = new SFSObject();
        sfso.PutInt("s", 1);
        sfso.PutInt("t", 1);
        // Sent as a public message named takeoffstatus, with s and t both set to 1.
        SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest("takeoffstatus", sfso));
    }

    public void EndMission()
    {
        droneState = DroneSimState.LANDING;
        // dir.x holds the latitude difference and dir.y the longitude difference. At the takeoff
        // point both are zero, and Normalize leaves a zero vector.
        dir.x = (float)(DroneSettings.mapData.takeoffLatitude - lat);
        dir.y = (float)(DroneSettings.mapData.takeoffLongitude - lon);
        dir.Normalize();
        time = 0;
    }
}
