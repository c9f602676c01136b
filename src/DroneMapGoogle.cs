/// <summary>
/// Centre of the map in degrees; positions from GPS fixes are measured from this point.
/// </summary>
public static class DroneMapGoogle
{
    public static float centerLongitude;
    public static float centerLatitude;
}
