/*
 * Spawns one labelled 3D marker per mission marker under this object. It converts each latitude
 * and longitude into a local position at the shared AR altitude.
 */
using UnityEngine;
using System.Globalization;

public class ARObjects3DList : MonoBehaviour
{
    [SerializeField] GameObject arMakerPrefab;

    /// <summary>
    /// Expects missionData["markers"] to be an array. A coordinate that fails to parse becomes 0.
    /// </summary>
    public void LoadMission(JSONObject missionData)
    {
        if (missionData["markers"].Count <= 0)
            return;

        for ( int i =0; i< missionData["markers"].Count; i++)
        {
            double lat = 0;
            double lon = 0;
            double.TryParse(missionData["markers"][i]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
            double.TryParse(missionData["markers"][i]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
            string missionName = missionData["markers"][i]["short_name"].str;
            string sequenceNumber = missionData["markers"][i]["sequence_number"].str;

            float x, y;
            // With arPercent, each offset is centre minus marker times a per-axis factor, which is
            // the opposite sign to the other branch. Otherwise the same cosine-scaled projection
            // used for camera placement applies.
            if (DroneSettings.arPercent)
            {
                x = (float)((DroneSettings.mapData.centerLongitude - lon) * DroneSettings.mapData.arXFactor);
                y = (float)((DroneSettings.mapData.centerLatitude - lat) * DroneSettings.mapData.arYFactor);
            }
            else
            {
                float cosValue = Mathf.Cos(((float)DroneSettings.mapData.centerLatitude) * Mathf.Deg2Rad);
                x = (float)((lon - DroneSettings.mapData.centerLongitude) * cosValue) * 364173;
                y = (float)(lat - DroneSettings.mapData.centerLatitude) * 364173;
            }

            // Every marker gets the same height, DroneSettings.arAltitude, whatever the mission
            // data says.
            Vector3 pos = new Vector3(x, (float)DroneSettings.arAltitude, y);

            GameObject arMarker3D = Instantiate(arMakerPrefab, transform);
            arMarker3D.transform.localPosition = pos;
            // A TextMesh Pro size tag draws the sequence number large on the first line, with the
            // short name underneath.
            arMarker3D.GetComponent<ARMarker3DItem>().SetTitle($"<size=200>{sequenceNumber}</size>\n{missionName}");
        }
    }
}
