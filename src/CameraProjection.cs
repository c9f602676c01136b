using UnityEngine;

/// <summary>
/// The surface the drone camera picture is projected on; its distance from the camera is set by
/// moving it along local z.
/// </summary>
public class CameraProjection : MonoBehaviour
{
}
