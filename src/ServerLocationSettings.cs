/*
 * Singleton that fetches server information. Load starts two unawaited requests. One stores the
 * auto-selected video server address in DroneSettings.videoServer. The other stores the server
 * location list in serversData and raises OnServersDataLoad. Both use paths under
 * DroneSettings.baseUrl when ServerSettingsPopup.privateServerSelected is 1, and accept a response
 * only when its "success" field is 1.
 */
using UnityEngine;

public class ServerLocationSettings
{
    public static readonly ServerLocationSettings instance = new ServerLocationSettings();
    public static event System.Action OnServersDataLoad = delegate { };

    public JSONObject serversData;
    /// <summary>
    /// Failed LoadServers attempts. It is never reset: three failures mean three requests in all,
    /// and a later Load after that makes one attempt with no retry.
    /// </summary>
    int count;

    private ServerLocationSettings() { }

    public static ServerLocationSettings Instance { get => instance; }

    public void Load()
    {
        Debug.Log("load server");
        // Both calls return at their first await, so Load returns before either finishes and the
        // two may complete in either order.
        LoadAutoLocationVideo();
        LoadServers();
    }
    async void LoadServers()
    {
        string url = DroneSettings.urlLocationServer;
        if (ServerSettingsPopup.privateServerSelected == 1)
        {
            url = DroneSettings.baseUrl + @"admin/apisessions.php?action=getServersLocation";
        }

        Debug.Log("url " + url);
        using (UnityEngine.Networking.UnityWebRequest vwr = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            await vwr.SendWebRequest();
            if (vwr.isNetworkError || vwr.isHttpError)
            {
                count++;
                UnityEngine.Debug.Log("servers" + vwr.error);
                if (count < 3)
                    LoadServers();
            }
            else
            {
                JSONObject json = new JSONObject(vwr.downloadHandler.text);

                // The numeric "success" field is truncated to int before the comparison, and
                // serversData keeps the whole response.
                if ((int)json["success"].n == 1)
                {
                    serversData = json;
                    OnServersDataLoad();
                }
                else
                    UnityEngine.Debug.Log("Error ");
            }
        }
    }

    async void LoadAutoLocationVideo()
    {
        string url = DroneSettings.urlAutoServer;
        if (ServerSettingsPopup.privateServerSelected == 1)
        {
            url = DroneSettings.baseUrl + @"ipcheck.php";
        }

        using (UnityEngine.Networking.UnityWebRequest vwr = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            await vwr.SendWebRequest();
            if (vwr.isNetworkError || vwr.isHttpError)
            {
                UnityEngine.Debug.Log("servers" + vwr.error);
            }
            else
            {
                JSONObject json = new JSONObject(vwr.downloadHandler.text);
                if ((int)json["success"].n == 1)
                {
                    // Subscribers to OnServersDataLoad are not told about this value; it is simply
                    // stored for later readers of DroneSettings.
                    DroneSettings.videoServer = json["ip"].str;

                    UnityEngine.Debug.Log("auto video server " + DroneSettings.videoServer);
                }
                else
                    UnityEngine.Debug.Log("Error " + json["error"].str);
            }
        }
    }
}
