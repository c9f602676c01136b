/*
 * Draws the selected mission's route on a UI map. Whenever MissionSelection raises
 * OnmissionSelect, the old root object is destroyed and a new one sized like this map is built;
 * each sequence point becomes a marker placed by its scaled offset from the map centre, and from
 * the second point on a line joins it to the previous marker. The first marker is tinted green.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class MapWaypoints : MonoBehaviour
{

    [SerializeField] GameObject wayPointPrefab;
    [SerializeField] GameObject LinePrefab;

    RectTransform objectsRoot;

    List<GameObject> wayPoints = new List<GameObject>();

    void Start()
    {
        MissionSelection.OnmissionSelect += OnScanModeChange;
    }

    private void OnDestroy()
    {
        MissionSelection.OnmissionSelect -= OnScanModeChange;
    }

    public void OnScanModeChange(int scanMode, int missionID)
    {
        // Destroying the old root removes the previous mission's markers and lines together.
        if (objectsRoot != null)
            Destroy(objectsRoot.gameObject);

        objectsRoot = new GameObject("Root").AddComponent<RectTransform>();
        objectsRoot.SetParent(transform);
        objectsRoot.localScale = Vector3.one;
        objectsRoot.GetComponent<RectTransform>().localPosition = Vector3.zero;
        objectsRoot.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        objectsRoot.GetComponent<RectTransform>().sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;

        if (MissionSelection.missionData["sequence_points"].Count > 0)
        {
            float prevX = 0;
            float prevY = 0;

            for (int i = 0; i < MissionSelection.missionData["sequence_points"].Count; i++)
            {
                double latitude = 0;
                double longitude = 0;
                // Invariant culture makes a dot the decimal separator on any device locale; a
                // failed parse leaves the coordinate at 0.
                double.TryParse(MissionSelection.missionData["sequence_points"][i]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude);
                double.TryParse(MissionSelection.missionData["sequence_points"][i]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);

                GameObject waypointObject = Instantiate(wayPointPrefab, objectsRoot);
                // E.g. centre longitude 10.000, point 10.002 and factor 5000 give x = -0.002 ×
                // 5000 = -10.
                float xPos = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.mapXFactor); ;
                float yPos = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.mapYFactor);
                waypointObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, yPos);

                if (i != 0)
                {

                    // Line length is the distance to the previous marker, e.g. from (0,0) to
                    // (30,40) gives 50.
                    float dx = prevX - xPos;
                    float dy = prevY - yPos;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy);

                    RectTransform line = Instantiate(LinePrefab, objectsRoot).GetComponent<RectTransform>();
                    line.sizeDelta = new Vector2(3, (distance));
                    float angle = Mathf.Atan2(yPos - prevY, xPos - prevX) * Mathf.Rad2Deg;
                    // Adding 90 degrees lines up the prefab's height, which carries the length,
                    // with the segment.
                    line.localRotation = Quaternion.Euler(0, 0, angle + 90);
                    line.anchoredPosition = new Vector2(xPos, yPos);
                    // Earlier siblings are drawn first, so lines appear beneath the markers.
                    line.SetAsFirstSibling();
                }
                else
                {
                    waypointObject.GetComponent<Image>().color = Color.green;
                }

                prevX = xPos;
                prevY = yPos;

            }
        }


    }

}
