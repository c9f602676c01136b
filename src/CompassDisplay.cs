using UnityEngine;

public class CompassDisplay : MonoBehaviour
{
    [SerializeField] private Transform yawCircle;
    private Quaternion targetRotation = Quaternion.identity;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.screenAngle += UpdateRotation;
    }

    private void OnDestroy()
    {
        SmartfoxManager.screenAngle -= UpdateRotation;
    }

    // Update is called once per frame
    void Update()
    {
        // Eases 20% toward the target each frame to smooth jumps between updates.
        yawCircle.localRotation = Quaternion.Slerp(yawCircle.localRotation, targetRotation, 0.2f);
    }

    public void UpdateRotation(float x, float y, float z,int roomId)
    {
        // Only the y angle turns the dial, applied about the screen's z axis.
        targetRotation = Quaternion.Euler(0, 0, y);
    }
}
