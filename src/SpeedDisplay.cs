/*
 * Shows the drone speed as a whole number, converting the incoming miles per hour to kilometers
 * per hour when metric units are set, with a matching unit label.
 */
using TMPro;
using UnityEngine;

public class SpeedDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private TMP_Text speedUnits;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.droneSpeed += UpdateSpeed;
        SmartfoxManager.OnUnitsChanged += UnitsChanged;
        UnitsChanged();
    }

    private void OnDestroy()
    {

        SmartfoxManager.droneSpeed -= UpdateSpeed;
        SmartfoxManager.OnUnitsChanged -= UnitsChanged;
    }

    public void UpdateSpeed(float speed, int roomId)
    {
        if (DroneSettings.isMetricUnits)
        {
            // For example, 60 becomes 96.56 and is shown as 96, because the int cast drops the
            // fraction.
            speed *= 1.60934f;
        }

        speedText.text = ((int)speed).ToString() ?? "";
    }

    void UnitsChanged()
    {
        if (DroneSettings.isMetricUnits)
        {
            speedUnits.text = "KPH";
        }
        else
        {
            speedUnits.text = "MPH";
        }
    }
}
