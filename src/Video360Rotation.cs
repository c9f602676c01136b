using UnityEngine;

using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Network;
public class Video360Rotation : MonoBehaviour
{
    private Quaternion targetRotation;
    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.instance.droneRotation+=DroneRotation;
    }

    void OnDestroy()
    {
        SmartfoxManager.instance.droneRotation-=DroneRotation;
    }

   
    public void DroneRotation(float x, float y,float z)
    {
        // Negating all three axes counters the drone's attitude, so the video sphere stays level.
        targetRotation=Quaternion.Euler(-x,-y,-z);
        
    }
     

    // Update is called once per frame
    void Update()
    {
        // Moves 20% of the remaining gap each frame, which smooths jumpy updates at a speed tied
        // to frame rate.
        transform.localRotation=Quaternion.Lerp(transform.localRotation,targetRotation,0.2f);
    }
}
