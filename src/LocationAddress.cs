/*
 * Finds and labels the address of a point the user taps during free flight. The tap's scene
 * position is turned into latitude and longitude relative to the drone's position and GPS fix and
 * sent to an address web service. A returned address is shown on the label and broadcast to other
 * clients. Addresses that others broadcast arrive through OnRemoteAdress and are shown directly.
 * Subscriptions are made and removed only when free flight mode is on.
 */
using UnityEngine;
using PathCreation;
using UnityEngine.Networking;
using System.Collections;
public class LocationAddress : MonoBehaviour
{
    public AddressLabel addressLabel;
    // Start is called before the first frame update
    void Start()
    {
        if (GameStateManager.IsFreeFlightMode)
        {
            PlaceARObject.onScreenClicked += OnScreenClicked;
            SmartfoxPublicMessages.OnScreenAddress += OnRemoteAdress;
        }

    }

    void OnDestroy()
    {
        if (GameStateManager.IsFreeFlightMode)
        {
            PlaceARObject.onScreenClicked -= OnScreenClicked;
            SmartfoxPublicMessages.OnScreenAddress -= OnRemoteAdress;
        }
    }

    void OnScreenClicked(Vector3 screenPoint, Vector3 point3d)
    {
        // point3d is scene point
        Debug.Log("On screen clicked");
        var currentPoint = GameStateManager.instace.mainDrone.localPosition;
        var xOffset = (point3d.x - currentPoint.x);
        // The north-south offset is divided by 364173 scene units per degree of latitude and added
        // to the drone's latitude. For example, 3641.73 units north adds 0.01 degrees.
        double latitude = (point3d.z - currentPoint.z) / 364173f + SmartfoxManager.instance.current_latitude;
        // Longitude degrees narrow with latitude, so the east-west offset is divided by 364173
        // times cos(latitude) of the tapped point. At 60 degrees cos is 0.5, so 3641.73 units east
        // adds 0.02 degrees.
        double longitude = (xOffset / (364173f * System.Math.Cos(latitude * Mathf.Deg2Rad))) + SmartfoxManager.instance.current_longitude;
        StartCoroutine(LoadAddress(longitude, latitude, point3d, screenPoint));

    }

    void OnRemoteAdress(Vector3 pos, string addres)
    {
        addressLabel.SetLabel(pos, addres);
        Debug.Log("loading Address " + addres);

    }

    IEnumerator LoadAddress(double lon, double lat, Vector3 point3d, Vector3 screenPoint)
    {
        
        Debug.Log("location  " + DroneSettings.GetUrl("LocationAddress", "lat=" + (lat).ToString() + "&lng=" + (lon).ToString()));
        // The invariant culture keeps '.' as the decimal separator in the query whatever the
        // device locale is.
        using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("LocationAddress", "lat=" + (lat).ToString(System.Globalization.CultureInfo.InvariantCulture) + "&lng=" + (lon).ToString(System.Globalization.CultureInfo.InvariantCulture))))
        {
            yield return uwr.SendWebRequest();

            // A failed request only logs, and the label keeps whatever it showed before.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Error loading location Address");
            }
            else
            {
                var jsonData = uwr.downloadHandler.text;
                JSONObject jsonObj = new JSONObject(jsonData);
                // Only a response whose success field equals 1 updates the label and is broadcast.
                // Its formatted_address string becomes the label text on this client and on the
                // others.
                if(jsonObj["success"].n == 1.0f){
                    addressLabel.SetLabel(point3d, jsonObj["formatted_address"].str);
                

                SmartfoxManager.instance.sfsPublicMessages.SendScreenAdress(point3d, jsonObj["formatted_address"].str);
                Debug.Log("Address Debug\n angles:" + GameStateManager.instace.mainDrone.localEulerAngles.ToString() + "\n compass:" + SmartfoxManager.instance.current_yaw.ToString() + "\n compass correction:" + DroneSettings.magnetic_declination.ToString() +"\n tilt :" + SmartfoxManager.instance.current_tilt.ToString() + "\n drone point:" + GameStateManager.instace.mainDrone.localPosition.ToString() + "\n clickpoint:" + point3d.ToString() + "\n screenPoint:" + screenPoint.ToString() + "\n lat: "+ lat.ToString() + "\n lon: " + lon.ToString() + "\n drone lat:" + SmartfoxManager.instance.current_latitude.ToString() + "\n drone lon:" + SmartfoxManager.instance.current_longitude.ToString() + "\n Address:" + jsonObj["formatted_address"].str);
                }
            }
        }
    }
}
