/*
 * Slider callbacks that write vertical and horizontal field of view into DroneSettings, move the
 * camera projection, and echo each value into a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ARParameterTest : MonoBehaviour
{
    [SerializeField] private CameraProjection cameraprojection;

    [SerializeField] private Text verticleText;
    [SerializeField] private Text horizontalText;
    [SerializeField] private Text distanceText;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnUpdateVerticle(float value)
    {
        DroneSettings.vFOV = value;
        verticleText.text = value.ToString();
    }

    public void OnUpdateHorizontal(float value)
    {
        DroneSettings.hFOV = value;
        horizontalText.text = value.ToString();
    }

    public void OnUpdateDistance(float value)
    {
        // The projection sits value units behind its parent on local z, so 5 gives z = -5.
        cameraprojection.transform.localPosition = new Vector3(0, 0, -value);
        distanceText.text = value.ToString();
    }
}
