/*
 * Registers this camera rig as a static instance and moves it between three fixed local positions
 * relative to its parent.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Instance is only set in Awake, so this needs an awakened CameraController in the scene
    /// first.
    /// </summary>
    public static Transform GetPlayerTransform()
    {
        return Instance.transform;
    }

    public void PlaceInLeftSeat()
    {
        transform.localPosition = new Vector3(0f, 0.46f, -0.373f);
    }

    public void PlaceInRightSeat()
    {
        transform.localPosition = new Vector3(0.72f, 0.46f, -0.373f);
    }

    public void PlaceInBackSeat()
    {
        transform.localPosition = new Vector3(0.311f, 0.819f, -1.143f);
    }
}
