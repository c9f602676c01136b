/*
 * Downloads the configuration JSON from configurl and copies the parts the app needs into static
 * fields and DroneSettings. GetLeftPanel, GetRightPanel and GetSettings index configData directly,
 * so they need a config that has loaded and has a cockpit array. isConfigLoaded turns true only
 * after a successful download.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class ConfigLoader : MonoBehaviour
{
    public static string configurl;
    public static JSONObject configData;
    public static bool isConfigLoaded = false;
    public static bool leftStick = false;
    public static bool rightStick = false;
    public static bool xrController = false;
    public static bool xrHead = false;
    public static bool isStereo = false;
    public static int videWidth = 1920;
    public static int videoHeight = 1080;
    public static string videoUrl = "localGame://webrtc/unity.html";
    public static bool inputVertical = false;
    public static bool startMessage = false;
    public static bool standardMode = false;
    public static float forcevectorscale = 0.2f;

    /// <summary>
    /// Being async void, callers cannot await it; completion is visible only through
    /// isConfigLoaded.
    /// </summary>
    public async static void Load()
    {
        using UnityWebRequest www = UnityWebRequest.Get(configurl);
        await www.SendWebRequest();
        if (www.result == UnityWebRequest.Result.Success)
        {
            configData = new JSONObject(www.downloadHandler.text);

            isConfigLoaded = true;
        }

        // A failed request leaves configData as it was. On a first load it is still null, so
        // nothing is applied; on a reload the earlier data is applied again.
        if (configData == null)
        {
            return;
        }

        // for configuration mode

        if (configData.HasField("mode"))
        {
            // standardMode is only ever set to true here and is never cleared.
            if (configData["mode"].str == "standard")
            {
                standardMode = true;
            }
        }
        // If more than one controls element exists, the last one found sets the four flags.
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "controls")
            {
                JSONObject messageElement = configData["cockpit"][i];
                leftStick = messageElement["leftstick"].b;
                rightStick = messageElement["rightstick"].b;
                xrController = messageElement["xrcontroller"].b;
                xrHead = messageElement["xrhead"].b;
            }
        }

        if (configData.HasField("xrtrackers"))
        {
            ViveTrackerManager.Instance.LoadTrackers(configData["xrtrackers"]);

        }

        if (configData.HasField("forcevectorscale")) {
            forcevectorscale = configData["forcevectorscale"].n;
        }

        // Quality 0, 1 and 2 select high, medium and low; any other value, or a config without
        // videodetails, leaves DroneSettings unchanged.
        switch (LocalDataStore.Instance.videoQuality)
        {
            case 0:
                if (configData.HasField("videodetails"))
                {
                    LoadVideoDetails("high");
                }
                break;
            case 1:
                if (configData.HasField("videodetails"))
                {
                    LoadVideoDetails("medium");
                }
                break;
            case 2:
                if (configData.HasField("videodetails"))
                {
                    LoadVideoDetails("low");
                }
                break;
        }

    }

    /// <summary>
    /// Width and height are JSON numbers cast to int, so a value of 1280.9 becomes 1280.
    /// </summary>
    static void LoadVideoDetails(string quality)
    {
        DroneSettings.videoPartWidth = (int)configData["videodetails"][quality]["width"].n;
        DroneSettings.videoPartHeight = (int)configData["videodetails"][quality]["height"].n;
        DroneSettings.hFOV = (float)configData["videodetails"][quality]["fovh"].n;
        DroneSettings.vFOV = (float)configData["videodetails"][quality]["fovv"].n;
        DroneSettings.hFOVZoom = (float)configData["videodetails"][quality]["fovhzoom"].n;
        DroneSettings.vFOVZoom = (float)configData["videodetails"][quality]["fovvzoom"].n;
    }

    /// <summary>
    /// Scans the cockpit array for the element keyed left and returns its elements array, or null
    /// when there is none; the next two methods do the same for right and settings.
    /// </summary>
    public  static JSONObject GetLeftPanel()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "left")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;
    }

    public static JSONObject GetRightPanel()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "right")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;
    }

    public static JSONObject GetSettings()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "settings")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;
    }
}
