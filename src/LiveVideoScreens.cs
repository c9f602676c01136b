/*
 * Holds inspector-set references to two screen transforms, a camera object and two cameras.
 */
using UnityEngine;

public class LiveVideoScreens : MonoBehaviour
{
    public Transform leftScreen;
    public Transform rightScreen;
    public GameObject cameraObject;
    public Camera leftCamera;
    public Camera rightCamera;
}
