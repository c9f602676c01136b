using UnityEngine;

public class GimbalAnimation : MonoBehaviour
{
    [SerializeField]
    private Transform gimbalPivot;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    // The gimbal turns at 10 degrees per second.
    float rotSpeed = Time.deltaTime * 10;
        gimbalPivot.Rotate(0, rotSpeed, 0);
    }
}
