/*
 * Fills a weather panel from a JSON report and shows the panel only once a report with success
 * equal to 1 has been rendered. Outside replay rooms the report is fetched over HTTP for the
 * current room, and the main pilot also passes the raw text to SendWeatherReport. In replay rooms
 * it is parsed from the "report" string of SmartfoxPublicMessages.weatherSFSO, both at start and
 * on each OnWeatherReport event. Both paths store the JSON in resultData and call
 * WeatherReportUpdate, which Update calls again whenever the metric-units setting differs from the
 * one last rendered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Sfs2X.Entities.Data;

// handle weather report
public class WeatherReport : MonoBehaviour
{
    [SerializeField] TMP_Text temparatureText;
    [SerializeField] TMP_Text windText;
    [SerializeField] TMP_Text windDirectionText;
    [SerializeField] TMP_Text cloudsText;
    [SerializeField] TMP_Text cloudsCeilingText;
    [SerializeField] TMP_Text humidityText;
    [SerializeField] TMP_Text rainText;
    [SerializeField] TMP_Text visibilityText;
    [SerializeField] GameObject reportObject;

    /// <summary>
    /// Holds the unit setting used for the last successful render; a mismatch with DroneSettings
    /// makes Update redraw.
    /// </summary>
    bool isMatric;
    JSONObject resultData;
    void Start()
    {
        if(DroneSettings.isReplayRoom){
            SmartfoxPublicMessages.OnWeatherReport += OnWeatherReportReceived;
            // Renders at once from any report already held, which covers a report that arrived
            // before the subscription.
            OnWeatherReportReceived();
            return;
        }else{
            StartCoroutine(GetWEatherReport());
        }
    }
    private void OnDestroy() {
        // Unsubscribes under the same condition Start used to subscribe.
        if(DroneSettings.isReplayRoom){
            SmartfoxPublicMessages.OnWeatherReport -= OnWeatherReportReceived;
        }
    }

    void Update()
    {
        if(isMatric != DroneSettings.isMetricUnits){
            WeatherReportUpdate();
        }
    }


    IEnumerator GetWEatherReport()
    {
        // The using block disposes the request once the coroutine finishes; on a network or HTTP
        // error only a log line is written and the panel stays hidden.
        using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("WeatherReport", DroneSettings.roomID.ToString())))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {

                Debug.Log("Error loading Weather report");
            }
            else
            {
                var res = uwr.downloadHandler.text;
                if(DroneSettings.isMainPilot){
                    SmartfoxManager.instance.sfsPublicMessages.SendWeatherReport(res);
                }
                resultData = new JSONObject(res);
           
            WeatherReportUpdate();
                
            }


        }
    }

    /// <summary>
    /// Returns early when no report has been parsed, and leaves the panel untouched unless success
    /// is 1.
    /// </summary>
    void WeatherReportUpdate(){
         if (resultData == null)
            {
                return;
            }
          
         if (resultData["success"].n == 1)
            {
                isMatric = DroneSettings.isMetricUnits;
                if (DroneSettings.isMetricUnits)
                {
                    temparatureText.text = resultData["info"]["temperature"].n.ToString() + " °C";
                    // Wind is treated as metres per second and visibility as metres: a windspeed
                    // of 5 shows "18.0kph" and a visibility of 8000 shows "8.0km".
                    windText.text = ((resultData["info"]["windspeed"].n * 3.6f).ToString("0.0")) + "kph";
                    visibilityText.text = ((resultData["info"]["visibility"].n / 1000f).ToString("0.0")) + "km";

                    // cloud ceiling
                    if (cloudsCeilingText != null)
                    {
                        int ceil = (int)resultData["info"]["clouds_ceilingM"].n;
                        // The ceiling is truncated to an integer and 0 is shown as "--"; a
                        // non-zero value such as 1200.7 shows as "1200m".
                        if (Mathf.Abs(ceil) == 0)
                        {
                            cloudsCeilingText.text = "--";
                        }
                        else
                        {
                            cloudsCeilingText.text = ceil.ToString() + "m";
                        }

                    }
                }
                else
                {
                    // Converts Celsius to Fahrenheit, so 20 becomes "68.0°F"; a wind of 5 shows
                    // "11.2mph", and a visibility of 8000 shows "5.0mi".
                    temparatureText.text = (resultData["info"]["temperature"].n * 9f / 5f + 32).ToString("0.0") + "°F";
                    windText.text = ((resultData["info"]["windspeed"].n * 2.2369363f).ToString("0.0")) + "mph";
                    visibilityText.text = ((resultData["info"]["visibility"].n / 1000 / 1.60934).ToString("0.0")) + "mi";
                    // cloud ceiling
                    if (cloudsCeilingText != null)
                    {
                        // Uses the report's separate feet field instead of converting the metre
                        // ceiling.
                        int ceil = (int)resultData["info"]["clouds_ceilingFT"].n;
                        if (Mathf.Abs(ceil) == 0)
                        {
                            cloudsCeilingText.text = "--";
                        }
                        else
                        {
                            cloudsCeilingText.text = ceil.ToString() + "ft";
                        }
                    }
                }


                cloudsText.text = resultData["info"]["clouds"].n.ToString()+"%";
                // Wind direction is optional and copied as a string; when the field is missing,
                // the previous text stays.
                if(resultData["info"].HasField("wind_deg")){
                    windDirectionText.text = resultData["info"]["wind_deg"].str;
                }
                
                humidityText.text = resultData["info"]["humidity"].n.ToString() + "%";
                rainText.text = resultData["info"]["rain"].n.ToString() + "%";
                
              
                reportObject.SetActive(true);
            }
    }

    // in replay mode use the weathe SFSO data
    void OnWeatherReportReceived(){
        // Does nothing outside replay rooms, and nothing while no weatherSFSO is held.
        if(!DroneSettings.isReplayRoom) return;

        if(SmartfoxPublicMessages.weatherSFSO != null){
            string weatherReport = SmartfoxPublicMessages.weatherSFSO.GetUtfString("report");
            resultData = new JSONObject(weatherReport);
            WeatherReportUpdate();
        }
    }
}
