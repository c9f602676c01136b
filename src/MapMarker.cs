/*
 * Base map pin that stores a latitude-longitude pair and caches its own transform.
 */
using UnityEngine;
using Mapbox.Utils;

public class MapMarker : MonoBehaviour
{
    public Vector2d geoLoaction;
    public Transform markerTrans;
    private void Awake()
    {
        markerTrans = gameObject.transform;
    }
}
