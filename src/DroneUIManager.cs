using TMPro;
using UnityEngine;

/// <summary>
/// Flat drone screen: radar position, altitude, speed, wifi, battery and attitude, each set
/// straight from the drone's messages.
/// </summary>
public class DroneUIManager : MonoBehaviour
{
    public static DroneUIManager instance;

    [SerializeField] private RectTransform radarDrone;
    [SerializeField] private TMP_Text altitudeText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private TMP_Text wifiText;
    [SerializeField] private TMP_Text batteryText;
    [SerializeField] private Transform droneAttitude;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Places the drone marker on the radar at its x and y from the take-off point.
    /// </summary>
    public void SetRadarPosition(float x, float y)
    {
        radarDrone.anchoredPosition = new Vector2(x, y);
    }

    public void SetAltitude(float altitude)
    {
        altitudeText.text = ((int)altitude).ToString();
    }

    public void SetSpeed(float speed)
    {
        speedText.text = ((int)speed).ToString();
    }

    public void SetWifiStrength(int strength)
    {
        wifiText.text = strength + "%";
    }

    public void SetBattery(int battery)
    {
        batteryText.text = battery + "%";
    }

    /// <summary>
    /// Angles in degrees.
    /// </summary>
    public void SetRotation(float pitch, float roll, float yaw)
    {
        droneAttitude.localEulerAngles = new Vector3(pitch, yaw, roll);
    }
}
