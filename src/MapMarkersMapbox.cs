/*
 * Keeps 2D markers and route lines pinned to a Mapbox map. Add methods instantiate prefabs under
 * this transform and register them, Remove methods unregister and destroy them, and Update
 * re-projects every registered geographic point each frame so markers and lines follow panning and
 * zooming. Lines sit just above the map and widen with zoom, and a toggle switches imagery between
 * satellite and street styles.
 */
using System.Collections.Generic;
using UnityEngine;
using Mapbox.Utils;
using Mapbox.Unity.Map;
using Mapbox.Unity.MeshGeneration.Data;

/// <summary>
/// Pairs a route's geographic points with the renderer drawing them; the point count must match the
/// renderer's positionCount.
/// </summary>
public class MapLine {
    public Vector2d[] points;
    public LineRenderer lineRenderer;
}

public class MapMarkersMapbox : MonoBehaviour
{

    [SerializeField]
    AbstractMap map;

    [SerializeField]
    GameObject droneMarkerPrefab;
    [SerializeField]
    GameObject cameraMarkerPrefab;

    [SerializeField]
    GameObject mapLinePrefab;

    /// <summary>
    /// Created in Start, so markers can be added only after this component's Start has run.
    /// </summary>
    List<MapMarker> markersList;
    Vector2d[] _locations;
    List<MapLine> mapLines = new List<MapLine>();
    /// <summary>
    /// Line width is this factor times the map zoom, so at zoom 15 a line is 1.5 units wide.
    /// </summary>
    float widthfactor = 0.1f;

    void Start()
    {
        markersList = new List<MapMarker>();



    }

    void Update()
    {
        int count = markersList.Count;
        for (int i = 0; i < count; i++)
        {
            Vector3 markerPos = map.GeoToWorldPosition(markersList[i].geoLoaction, false);
            markersList[i].markerTrans.localPosition = markerPos;
        }

        foreach(var line in mapLines)
        {
            for (int i = 0; i < line.points.Length; i++)
            {
                Vector3 worldPos = map.GeoToWorldPosition(line.points[i], false);
                // A fixed y of 0.01 keeps the line slightly above the map surface.
                worldPos.y = 0.01f;
                line.lineRenderer.SetPosition(i, worldPos);
            }
            line.lineRenderer.widthMultiplier = widthfactor * map.Zoom;
        }
    }

    public DroneMarker AddDrone(double latitude, double longitude)
    {
        var go = Instantiate(droneMarkerPrefab, transform);
        // Placing the marker at once positions it correctly before the next Update re-projects it.
        go.transform.localPosition = map.GeoToWorldPosition(new Vector2d(latitude, longitude), false);
        DroneMarker marker = go.GetComponent<DroneMarker>();
        markersList.Add(marker);
        marker.geoLoaction = new Vector2d(latitude, longitude);

        return marker;

    }

    public CameraMarker AddCameraMarker(double latitude, double longitude)
    {
        var go = Instantiate(cameraMarkerPrefab, transform);
        go.transform.localPosition = map.GeoToWorldPosition(new Vector2d(latitude, longitude), false);
        CameraMarker marker = go.GetComponent<CameraMarker>();
        markersList.Add(marker);
        marker.geoLoaction = new Vector2d(latitude, longitude);

        return marker;
    }

    public void RemoveMarker(MapMarker marker)
    {
        markersList.Remove(marker);
        Destroy(marker.gameObject);
    }


    /// <summary>
    /// positionCount is set to the point count first because SetPositions and later SetPosition
    /// calls only fill that many vertices.
    /// </summary>
    public MapLine AddLine(Vector2d[] points)
    {
        var go = Instantiate(mapLinePrefab, transform);

        MapLine line = new MapLine();
        line.points = points;
        line.lineRenderer = go.GetComponent<LineRenderer>();
        
        Vector3[] pointsworld = new Vector3[points.Length];
        line.lineRenderer.positionCount = points.Length;

        for (int i = 0; i < points.Length; i++)
        {
            pointsworld[i] = map.GeoToWorldPosition(points[i], false);
        }

        line.lineRenderer.SetPositions(pointsworld);


        mapLines.Add(line);
        return line;
    }

    /// <summary>
    /// Unregisters the line before destroying its object so Update no longer touches it.
    /// </summary>
    public void RemoveLine(MapLine line)
    {
        mapLines.Remove(line);
        Destroy(line.lineRenderer.gameObject);
    }

    /// <summary>
    /// true selects Mapbox satellite imagery and false the streets style.
    /// </summary>
    public void OnSatilliteImageChange(bool val)
    {
        if (val)
        {
            map.ImageLayer.SetLayerSource(Mapbox.Unity.Map.ImagerySourceType.MapboxSatellite);
        }
        else
        {
            map.ImageLayer.SetLayerSource(Mapbox.Unity.Map.ImagerySourceType.MapboxStreets);
        }
    }

}
