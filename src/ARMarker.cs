/*
 * Plain data for one marker; id keys the lists and type chooses the prefab.
 */
using UnityEngine;

public class ARMarker
{
    public int id;
    public int sfsId;
    public int type;
    public Vector3 position;
    public double longitude;
    public double latitude;
    public string placeName;
    public float timeStamp;

}
