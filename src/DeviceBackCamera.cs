/*
 * Listens to the device camera switch: Start subscribes SetDeviceCam to the static
 * DeviceCameraSwitchButton.SetDeviceCamera event and OnDestroy removes it, so a destroyed instance
 * is not left subscribed.
 */
using UnityEngine;


public class DeviceBackCamera : MonoBehaviour {

    bool camAvailable;
    Texture defaultBackground;
    public GameObject droneOutput;
    public GameObject deviceCamOutput;


    public MeshRenderer renderer;
    public bool frontFacing;

    void Start()
    {
        DeviceCameraSwitchButton.SetDeviceCamera += SetDeviceCam;
       
    }
    private void OnDestroy()
    {
        DeviceCameraSwitchButton.SetDeviceCamera -= SetDeviceCam;
    }
    private void StartDeviceCamera()
    {
       
    }

    public void SetDeviceCam(bool enable)
    {
        Debug.Log("SetDeviceCam" + enable);
       
    }

}
