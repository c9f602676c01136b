/*
 * When room settings exist at start, sets the attached light's intensity and rotation from them;
 * pitch is the elevation angle and yaw is the north angle plus 180, so 30 gives 210.
 */
using UnityEngine;

public class ARLight : MonoBehaviour
{
    private void Start()
    {
        if (SmartfoxManager.instance.roomSettings != null)
        {
            var light = GetComponent<Light>();
            light.intensity = (float)SmartfoxManager.instance.roomSettings.GetDouble("brightness_level");
            light.transform.eulerAngles = new Vector3
                    ((float)SmartfoxManager.instance.roomSettings.GetDouble("angle_above_horizon"),
                    180 + (float)SmartfoxManager.instance.roomSettings.GetDouble("angle_from_north"),
                    0);
        }
    }
}
