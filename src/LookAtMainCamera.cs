using UnityEngine;

/// <summary>
/// Keeps this object facing the main camera that existed at Start.
/// </summary>
public class LookAtMainCamera : MonoBehaviour
{
    Transform cameraTransform;

    // Start is called before the first frame update
    void Start()
    {
        cameraTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(cameraTransform);
    }
}
