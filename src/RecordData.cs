/*
 * Records the local and follower drone positions and screen angles from SmartfoxManager events
 * into a DroneData object, stamping each sample with Time.time and the wall-clock time. Pressing C
 * writes everything gathered so far as JSON to the persistent data folder.
 */
using UnityEngine;


public class RecordData : MonoBehaviour
{

    public DroneData data;
    
    void Start()
    {
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.screenAngle += UpdateScreenAngle;
            SmartfoxManager.instance.updateMapPosition += UpdatePos;
            SmartfoxManager.screenAngleFollower += UpdateScreenAngleFR;
            SmartfoxManager.instance.updateMapPositionFollower += UpdatePosFR;
        }
        // The data is replaced here, so a DroneData assigned in the Inspector is discarded.
        data = new DroneData();
    }



    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.C))
        {
            string json = JsonUtility.ToJson(data);
            string path = Application.persistentDataPath + "/data.json";
            Debug.Log("AssetPath:" + path);
            // Each press overwrites the same file with the full history since Start.
            System.IO.File.WriteAllText(path, json);

        }
    }

    public void OnTakeOff()
    {
        // Uses the same Time.time clock as the samples, so takeoff can be lined up against them.
        data.takeOffTime = Time.time;
    }

    public void UpdatePos(double lon, double lat, double alt, int roomId)
    {
        DroneVector vector3;
        // Longitude, latitude and altitude go into x, y and z as floats, losing the double
        // precision they arrived with.
        vector3.pos = new Vector3((float)lon, (float)lat, (float)alt);
        vector3.time = Time.time;
        vector3.dateTime = System.DateTime.Now.ToString();
        data.dronePositions.Add(vector3);
    }

    public void UpdateScreenAngle(float tilt, float pan, float roll, int roomId)
    {
        DroneVector vector3;
        // Tilt, pan and roll are stored in x, y and z of the same vector type used for positions.
        vector3.pos = new Vector3(tilt, pan, roll);
        vector3.time = Time.time;
        vector3.dateTime = System.DateTime.Now.ToString();
        data.droneRotations.Add(vector3);
    }

    public void UpdatePosFR(double lon, double lat, double alt, int roomId)
    {
        DroneVector vector3;
        vector3.pos = new Vector3((float)lon, (float)lat, (float)alt);
        vector3.time = Time.time;
        vector3.dateTime = System.DateTime.Now.ToString();
        data.dronePositionsfr.Add(vector3);
    }

    public void UpdateScreenAngleFR(float tilt, float pan, float roll, int roomId)
    {
        DroneVector vector3;
        vector3.pos = new Vector3(tilt, pan, roll);
        vector3.time = Time.time;
        vector3.dateTime = System.DateTime.Now.ToString();
        data.droneRotationsfr.Add(vector3);
    }
}
