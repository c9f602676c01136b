/// <summary>
/// Centre of the session's map (DroneSettings.mapData) in degrees; positions from GPS fixes are
/// measured from this point.
/// </summary>
public static class DroneMapGoogle
{
    public static float centerLongitude => (float)DroneSettings.mapData.centerLongitude;
    public static float centerLatitude => (float)DroneSettings.mapData.centerLatitude;
}
