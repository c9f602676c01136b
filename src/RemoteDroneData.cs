using UnityEngine;

/// <summary>
/// Race state of one drone, the local one included: its label object, the rings it has passed,
/// its place and the position samples its label moves between.
/// </summary>
public class RemoteDroneData
{
    /// <summary>
    /// Scene units per degree, the same scale the map and AR objects use.
    /// </summary>
    private const double UnitsPerDegree = 364173d;

    /// <summary>
    /// The user id of a remote drone; -1 for the local drone, whose entry the race report fills
    /// with its rings.
    /// </summary>
    public int id = -1;
    public string name;
    public VirtualDroneControl virtualDrone;

    /// <summary>
    /// Index of the next ring to pass, which is also the number of rings passed.
    /// </summary>
    public int sequence;
    public float ditanceToNextRing;
    public bool isRaceCompleted;
    /// <summary>
    /// 1-based place in the race.
    /// </summary>
    public int pos;

    /// <summary>
    /// Time.time of the last sample.
    /// </summary>
    public float timeStamp;
    /// <summary>
    /// Seconds since the last sample; the label lerps from StartPos to TargetPos over one second.
    /// </summary>
    public float lerpTime;
    public Vector3 StartPos;
    public Vector3 TargetPos;
    public Quaternion TargetRot = Quaternion.identity;

    public RemoteDroneData(string name, double lon, double lat, float alt, float rot)
    {
        this.name = name;
        TargetPos = ToLocal(lon, lat, alt);
        StartPos = TargetPos;
        TargetRot = Quaternion.Euler(0f, rot, 0f);
        timeStamp = Time.time;
        lerpTime = 0f;
    }

    /// <summary>
    /// Takes a new sample: the label starts from the last target and heads for the new one.
    /// </summary>
    public void UpdateData(double lon, double lat, float alt, float rot, int seq)
    {
        StartPos = TargetPos;
        TargetPos = ToLocal(lon, lat, alt);
        TargetRot = Quaternion.Euler(0f, rot, 0f);
        sequence = seq;
        timeStamp = Time.time;
        lerpTime = 0f;
    }

    /// <summary>
    /// Converts a GPS sample to map coordinates around the map centre; x is east, z is north and
    /// y is the altitude.
    /// </summary>
    private static Vector3 ToLocal(double lon, double lat, float alt)
    {
        MapData map = DroneSettings.mapData;
        if (map == null)
        {
            return new Vector3(0f, alt, 0f);
        }
        double lonScale = System.Math.Cos(map.centerLatitude * System.Math.PI / 180d);
        float x = (float)((lon - map.centerLongitude) * lonScale * UnitsPerDegree);
        float z = (float)((lat - map.centerLatitude) * UnitsPerDegree);
        return new Vector3(x, alt, z);
    }
}
