/*
 * Drives the main drone's transform from one of three sources: network pose events handled by
 * DroneTransform, a fixed ground camera placed from MissionSelection data, or MobileGroundUnits
 * location updates while the device camera is on. SetGroundCamera and SetDeviceCam switch sources
 * by unsubscribing the network handlers and adding the new feed. Update chooses its path from the
 * same two flags, ground camera first.
 */
using UnityEngine;
using System.Globalization;

public class MainDrone : DroneTransform
{
    [SerializeField]
    private GameObject droneObject;
    [SerializeField]
    private GameObject spherebject;

    private bool isDeviceCameraEnabled = false;
    private bool isGroundCameraEnabled = false;

    public Vector3 angles = Vector3.zero;
    Quaternion rotationCorrection = Quaternion.Euler(90, 0, 0);
    Quaternion prevGyro = Quaternion.identity;

    /// <summary>
    /// Overlay step cycled by the H key: 0, 1, 2, then back to 0.
    /// </summary>
    private int droneOverlay= 0;

    void Start()
    {
        SmartfoxManager.screenAngle += this.UpdateScreenAngle;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.updateMapPosition += this.UpdateHaverSine;
            SmartfoxManager.instance.onTakeOff += this.OnTakeOff;
        }
        DeviceCameraSwitchButton.SetDeviceCamera += this.SetDeviceCam;
        GroundCameraSwitchButton.SetGroundCamera += this.SetGroundCamera;

        MissionSelection.groundCameraUpdated += this.GroundCameraChanged;
    }

    void OnDestroy()
    {
        SmartfoxManager.screenAngle -= this.UpdateScreenAngle;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.updateMapPosition -= this.UpdateHaverSine;
            SmartfoxManager.instance.onTakeOff -= this.OnTakeOff;
        }
        DeviceCameraSwitchButton.SetDeviceCamera -= this.SetDeviceCam;
        GroundCameraSwitchButton.SetGroundCamera -= this.SetGroundCamera;

        MissionSelection.groundCameraUpdated -= this.GroundCameraChanged;
        // Also removed here in case the device camera was still on.
        MobileGroundUnits.locationData -= UpdatePosition;
    }

    protected override void Update()
    {
        // Ground camera has priority: the transform stays where GroundCameraChanged put it.
        if (isGroundCameraEnabled)
        {
            return;
        }
        else if (isDeviceCameraEnabled)
        {
            GyroModifyCamera();
        }
        else
        {
            base.Update();

            if(Input.GetKeyDown(KeyCode.H))
            {
                droneOverlay++;
                if (droneOverlay > 2)
                    droneOverlay = 0; 
                
                if (droneOverlay == 0)
                {
                    droneObject.SetActive(false);
                    spherebject.SetActive(false);
                }
                else if (droneOverlay == 1)
                {
                    droneObject.SetActive(false);
                    spherebject.SetActive(false);
                }
                else if (droneOverlay == 2)
                {
                    droneObject.SetActive(false);
                    spherebject.SetActive(false);
                }
            }
        }
    }

    void GroundCameraChanged()
    {


        if (MissionSelection.groundCameraData == null)
            return;

        double lon = 0;
        double lat = 0;
        // TryParse leaves a value at 0 when a field does not parse. Invariant culture keeps '.' as
        // the decimal point.
        double.TryParse(MissionSelection.groundCameraData["camera_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
        double.TryParse(MissionSelection.groundCameraData["camera_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);


        // Same equirectangular projection as DroneTransform, with the camera on the ground at y =
        // 0.
        float selfangle = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
        float posx = (float)((lon - DroneSettings.mapData.centerLongitude) * selfangle) * 364173f;
        float posy = (float)(lat - DroneSettings.mapData.centerLatitude) * 364173f;
        transform.localPosition = new Vector3(posx, 0, posy);
        int tilt = 0;
        int.TryParse(MissionSelection.groundCameraData["tilt"].str, out tilt);
        int camdegree = 0;
        int.TryParse(MissionSelection.groundCameraData["camera_degrees"].str, out camdegree);
        // tilt becomes pitch and camera_degrees the yaw; unlike UpdateScreenAngle, tilt is not
        // negated here.
        transform.localRotation = Quaternion.Euler(tilt, camdegree, 0);
    }

    /// <summary>
    /// While enabled, network position and angle events no longer reach this drone, and it jumps to
    /// the ground camera pose. Disabling subscribes them again.
    /// </summary>
    void SetGroundCamera(bool enable)
    {
        isGroundCameraEnabled = enable;
        if (isGroundCameraEnabled)
        {
            SmartfoxManager.screenAngle -= this.UpdateScreenAngle;
            if (SmartfoxManager.instance != null)
                SmartfoxManager.instance.updateMapPosition -= this.UpdateHaverSine;
            GroundCameraChanged();
        }
        else
        {
            SmartfoxManager.screenAngle += this.UpdateScreenAngle;
            if (SmartfoxManager.instance != null)
                SmartfoxManager.instance.updateMapPosition += this.UpdateHaverSine;
        }
    }

    /// <summary>
    /// Swaps the network pose feed for MobileGroundUnits location updates while the device camera
    /// is on, and back when it is off.
    /// </summary>
    public void SetDeviceCam(bool enable)
    {
        isDeviceCameraEnabled = enable;
        if (isDeviceCameraEnabled)
        {
            SmartfoxManager.screenAngle -= this.UpdateScreenAngle;
            SmartfoxManager.instance.updateMapPosition -= this.UpdateHaverSine;

            MobileGroundUnits.locationData += UpdatePosition;
        }
        else
        {
            SmartfoxManager.screenAngle += this.UpdateScreenAngle;
            SmartfoxManager.instance.updateMapPosition += this.UpdateHaverSine;
            MobileGroundUnits.locationData -= UpdatePosition;
        }
    }

    /// <summary>
    /// Places the drone at once with no delay or smoothing, using the same two projections as
    /// UpdateHaverSine. The altitude argument is replaced by 5.
    /// </summary>
    void UpdatePosition(double longitude, double latitude, float altitude)
    {
        Debug.Log(" UpdatePosition");
        altitude = 5;
        Vector3 pos;

        if (DroneSettings.arPercent)
        {
            float posx = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.arXFactor);
            float posy = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.arYFactor);
            pos = new Vector3(posx, altitude, posy);
        }
        else
        {
            float selfangle = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);
            float posx = (float)((longitude - DroneSettings.mapData.centerLongitude) * selfangle) * 364173f;
            float posy = (float)(latitude - DroneSettings.mapData.centerLatitude) * 364173f;
            pos = new Vector3(posx, altitude, posy);
        }

        transform.localPosition = pos;
    }

    void GyroModifyCamera()
    {
    }

    static Quaternion GyroToUnity(Quaternion q)
    {
        // Builds a quaternion from the input with z and w negated.
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }
}
