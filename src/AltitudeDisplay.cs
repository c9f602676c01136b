/*
 * Shows the drone altitude as a whole number, converting the incoming feet value to meters when
 * metric units are set, and keeps the unit label in step.
 */
using TMPro;
using UnityEngine;

public class AltitudeDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text AltitudeText;
    [SerializeField] private TMP_Text AltitudeUnits;

    // Start is called before the first frame update
    void Start()
    {

        SmartfoxManager.instance.droneAltitude += UpdateAltitude;
        SmartfoxManager.OnUnitsChanged += UnitsChanged;
        // Applied once at start so the label is right before any change event arrives.
        UnitsChanged();
    }

    private void OnDestroy()
    {

        SmartfoxManager.instance.droneAltitude -= UpdateAltitude;
        SmartfoxManager.OnUnitsChanged -= UnitsChanged;

    }

    public void UpdateAltitude(float alt)
    {
        if (DroneSettings.isMetricUnits)
        {
            // For example, 100 feet becomes 30.48 and is shown as 30, because the int cast drops
            // the fraction.
            alt *= 0.3048f;
        }

        AltitudeText.text = ((int)alt).ToString() ?? "";
    }

    void UnitsChanged()
    {
        if (DroneSettings.isMetricUnits)
        {
            AltitudeUnits.text = "M";
        }
        else
        {
            AltitudeUnits.text = "FT";
        }
    }
}
