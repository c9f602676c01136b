/*
 * Shows a remote drone as a marker that eases toward its last reported position and heading. Its
 * label turns to match the AR camera's rotation and keeps a steady on-screen size.
 */
using TMPro;
using UnityEngine;

public class DroneMarker3D : MonoBehaviour
{
    public TMP_Text droneNameText;
    public TMP_Text dronePosText;
    public float scaleFactor = 0.05f;
    public Transform billboardTrans;

    Vector3 targetPos = Vector3.zero;
    Quaternion targetRot = Quaternion.identity;

    void Start()
    {

    }

    void Update()
    {
        // Each frame moves 30% of the remaining gap, so how fast the marker settles depends on the
        // frame rate.
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, 0.3f);

        transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRot, 0.3f);
    }

    private void LateUpdate()
    {
        if (ARSystem.instance.droneCameraTranform != null)
        {
            billboardTrans.LookAt(transform.position + ARSystem.instance.droneCameraTranform.rotation * Vector3.forward,
            ARSystem.instance.droneCameraTranform.rotation * Vector3.up);
            // Scaling with distance keeps the label's apparent size steady. Example: 100 units
            // away with scaleFactor 0.05 gives a scale of 5.
            billboardTrans.localScale = Vector3.one * Vector3.Distance(transform.position, ARSystem.instance.droneCameraTranform.position) * scaleFactor;
        }
    }

    public void SetTargetPosition(double lat, double lon, double alt)
    {
        float x, y;
        // Uses ControlRoomManager's centre rather than DroneSettings.mapData. The altitude becomes
        // the height directly.
        float cosValue = Mathf.Cos(((float)ControlRoomManager.centerLat) * Mathf.Deg2Rad);
        x = (float)((lon - ControlRoomManager.centerLon) * cosValue) * 364173;
        y = (float)(lat - ControlRoomManager.centerLat) * 364173;
        targetPos = new Vector3(x, (float)alt, y);
    }

    public void SetTargetRotation(float yaw)
    {
        targetRot = Quaternion.Euler(0,yaw, 0);
    }
}
