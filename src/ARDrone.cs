/*
 * Moves a drone model in the AR view from network telemetry, or pins it at a fixed camera's
 * position. Start subscribes to position and angle events from SmartfoxManager and to selection
 * events from ControlRoomManager, and OnDestroy removes the same handlers. Telemetry goes to the
 * inherited UpdateHaverSine and UpdateScreenAngle only when its room id matches
 * ControlRoomManager.selectedDrone. Selecting a camera sets cameraSelected, which makes Update and
 * both telemetry handlers return early until a drone item is selected again.
 */
using UnityEngine;
using System.Globalization;

public class ARDrone : DroneTransform
{
    public bool cameraSelected;
    bool isGimbal;
    void Start()
    {
        SmartfoxManager.screenAngle += UpdateRotetion;
        SmartfoxManager.instance.updateMapPosition += UpdatePosition;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        ControlRoomManager.OnCameraItemSelected += OnCameraItemSelected;
        ControlRoomManager.OnDroneItemSelected += OnDroneItemSelected;
    }

    private void OnDestroy()
    {
        SmartfoxManager.screenAngle -= UpdateRotetion;
        SmartfoxManager.instance.updateMapPosition -= UpdatePosition;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        ControlRoomManager.OnCameraItemSelected -= OnCameraItemSelected;
        ControlRoomManager.OnDroneItemSelected -= OnDroneItemSelected;
    }
    
    /// <summary>
    /// Skipping base.Update in camera mode keeps the base class's per-frame work from running over
    /// the placement set by OnCameraItemSelected.
    /// </summary>
    protected override void Update()
    {
        if (cameraSelected)
            return;
        
        base.Update();
    }

    void UpdatePosition(double longitude, double latitude, double altitude, int roomId)
    {
        if (cameraSelected)
            return;

        if (roomId == ControlRoomManager.selectedDrone)
        {
            UpdateHaverSine(longitude, latitude, altitude, roomId);
        }
    }

    void UpdateRotetion(float tilt, float pan, float roll, int roomId)
    {
        if (cameraSelected)
            return;

        if (roomId == ControlRoomManager.selectedDrone)
        {
            UpdateScreenAngle(tilt, pan, roll, roomId);
        }
    }

   

    /// <summary>
    /// Places the transform at the camera's coordinates. An unparsable latitude or longitude
    /// becomes 0, and the longitude offset is multiplied by the cosine of the map centre latitude
    /// before both offsets are scaled by 364173. Example: a centre latitude of 60 gives cos 0.5, so
    /// a longitude 0.001 east of centre gives x = 0.001 × 0.5 × 364173 ≈ 182.1.
    /// </summary>
    public void OnCameraItemSelected(CameraInfo cam)
    {
        cameraSelected = true;
        double longitude = 0;
        double latitude = 0;
        double.TryParse(cam.data["camera_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude);
        double.TryParse(cam.data["camera_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);

        float cosValue = Mathf.Cos(((float)DroneSettings.mapData.centerLatitude) * Mathf.Deg2Rad);
        float x = (float) ((longitude - DroneSettings.mapData.centerLongitude) * cosValue) * 364173;
        float y = (float) (latitude - DroneSettings.mapData.centerLatitude) * 364173;

        transform.localPosition = new Vector3( x, 0, y);

        int tilt = 0;
        int pan = 0;
        // int.TryParse uses the default integer style, so a tilt or heading with a fractional part
        // fails to parse and becomes 0.
        int.TryParse(cam.data["tilt"].str, out tilt);
        int.TryParse(cam.data["camera_degrees"].str, out pan);

        transform.localRotation = Quaternion.Euler((float)tilt, (float)pan, 0);
    }

    /// <summary>
    /// Clears camera mode even when drone is null. Only a non-null drone changes the rotation mode,
    /// and GIMBAL items switch rotationSimpleSlerp on.
    /// </summary>
    public void OnDroneItemSelected(DroneInfo drone)
    {
        cameraSelected = false;
        if(drone !=null)
        {
            if(drone.type == ItemType.GIMBAL)
            {
                isGimbal = true;
                rotationSimpleSlerp = true;
            }
            else
            {
                rotationSimpleSlerp = false;
                isGimbal = false;
            }
        }
    }

    /// <summary>
    /// Sets only cameraSelected and leaves the transform where it is. This stops telemetry updates
    /// until OnDroneItemSelected runs.
    /// </summary>
    public void SetCameraSlected(double longitude, double latitude)
    {
        cameraSelected = true;
    }
}
