/*
 * Builds the cockpit UI configuration as JSON and writes one file for each product variant.
 * GenarateFiles sets the four static flags in turn and calls toConfigSFSObject after each change.
 * The helper builders read those flags to decide which briefing pages, cockpit panels, buttons,
 * settings and alert icons go into the SFS object tree, which is then turned into JSON. The flags
 * are shared static state, so builds must run one at a time, and each file depends on the flag
 * values left by the steps before it.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System.IO;
using UnityEngine;

public class ConfigJSONGenarator
{
    /// <summary>
    /// Variant switches read by the builders below: basicMode for standard, xprise for robot, race
    /// for the race tour, and gimbal on top of the enterprise or standard layout.
    /// </summary>
    public static bool basicMode = false;
    public static bool xprise = false;
    public static bool race = false;
    public static bool gimbal = false;

    /// <summary>
    /// Every config element is an object whose "key" field names the UI part; the builders add any
    /// further fields to the returned object.
    /// </summary>
    static ISFSObject CreateElement(string key)
    {
        SFSObject elementObject = new SFSObject();
        elementObject.PutUtfString("key", key);
        return elementObject;
    }

    /// <summary>
    /// Same shape as CreateElement, but "key" is fixed to "dynamic" and the given name goes into
    /// "subkey".
    /// </summary>
    static ISFSObject CreatDynamic(string key)
    {
        SFSObject elementObject = new SFSObject();
        elementObject.PutUtfString("key", "dynamic");
        elementObject.PutUtfString("subkey", key);
        return elementObject;
    }
    public static void ToConfigJSON()
    {
        JSONObject config = new JSONObject();
        JSONObject cockpitData = new JSONObject(JSONObject.Type.ARRAY);

        config.Add(cockpitData);
    }

    public static void GenarateFiles()
    {
        // No separator is added, so the folder sits beside the data folder: a data path ending in
        // Game_Data gives Game_Data_uiconfig.
        string path = Application.dataPath + "_uiconfig";
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        Debug.Log("path " + path);
        // The first write runs with all flags false, which gives the full enterprise layout.
        File.WriteAllText(path + "/enterprise.json", toConfigSFSObject());
        // Each flag is set only for the next write and cleared afterwards; standardgimbal.json is
        // the one file built with two flags set.
        gimbal = true;
        File.WriteAllText(path + "/enterprisegimbal.json", toConfigSFSObject());
        gimbal = false;
        xprise = true;
        File.WriteAllText(path + "/enterpriserobot.json", toConfigSFSObject());
        xprise = false;
        basicMode = true;
        File.WriteAllText(path + "/standard.json", toConfigSFSObject());
        gimbal = true;
        File.WriteAllText(path + "/standardgimbal.json", toConfigSFSObject());
        gimbal = false;
        basicMode = false;
        // race is not cleared after the last write, so any later call to toConfigSFSObject in the
        // same run still builds the race variant.
        race = true;
        File.WriteAllText(path + "/customracetour.json", toConfigSFSObject());
    }

    /// <summary>
    /// Returns the whole configuration as a JSON string built from the current flags. Example with
    /// only basicMode set (standard.json): briefing holds map, shared and help, and cockpit holds
    /// left, right, settings, buttons, help and controls, with markers and the dynamic menu left
    /// out.
    /// </summary>
    public static string toConfigSFSObject()
    {
        ISFSObject config = new SFSObject();
        ISFSObject cockpitData = new SFSObject();
        ISFSArray briefingData = new SFSArray();
        // gimbal is checked first, so it wins over xprise when both are set.
        if (gimbal)
        {
            config.PutUtfString("help", "gimbal");
        }
        else if (xprise)
        {
            config.PutUtfString("help", "robot");
        }
        else
        {
            config.PutUtfString("help", "drone");
        }
        if (xprise)
        {
            config.PutUtfString("startmode", "briefing");
        }
        else
        {
            config.PutUtfString("startmode", "briefing");
        }
        // ConfigLoader.Load reads forcevectorscale back, and it keeps its own 0.2 default when the
        // field is absent.
        config.PutFloat("forcevectorscale", 0.2f);
        config.PutSFSObject("alerticons", CreateAlertIcons());
        config.PutSFSObject("messages", createMessageObject());
        config.PutSFSObject("xrtrackers", CreateOpenXRTrackers());
        config.PutSFSArray("briefing", briefingData);
        // Briefing always starts with map and ends with help; crewready is dropped in standard
        // mode and shared is dropped in the race tour.
        briefingData.AddSFSObject(CreateElement("map"));
        if (!basicMode)
        {
            briefingData.AddSFSObject(CreateElement("crewready"));
        }
        if (!race)
        {
            briefingData.AddSFSObject(CreateElement("shared"));
        }
        briefingData.AddSFSObject(createHelpObject());

        ISFSArray cockpitElements = new SFSArray();
        config.PutSFSArray("cockpit", cockpitElements);

        // Markers appear only when none of basicMode, xprise and race is set, which in
        // GenarateFiles means enterprise.json and enterprisegimbal.json.
        if (!basicMode && !xprise && !race)
        {
            cockpitElements.AddSFSObject(createMarkersObject());
        }
        cockpitElements.AddSFSObject(CreateLeft());
        if (!xprise && !race)
        {
            cockpitElements.AddSFSObject(CreateRight());
        }
        cockpitElements.AddSFSObject(CreateCockpitSettings());
        cockpitElements.AddSFSObject(CreateButtons());
        if (!basicMode && !race)
        {
            cockpitElements.AddSFSObject(CreateDynamicMenu());
        }
        // Briefing and cockpit each get their own help object from a separate call.
        cockpitElements.AddSFSObject(createHelpObject());
        // ConfigLoader.Load looks for this controls element in the cockpit array to set its stick
        // and XR flags.
        cockpitElements.AddSFSObject(createControlsObject());
        Debug.Log("config " + config.ToJson());
        return config.ToJson();
    }

    /// <summary>
    /// Height is fixed at 150; visibleheight is 0 for gimbal layouts and 30 for all others.
    /// </summary>
    static ISFSObject createMarkersObject()
    {
        ISFSObject ele = CreateElement("markers");

        ele.PutInt("height", 150);
        if (gimbal)
        {
            ele.PutInt("visibleheight", 0);
        }
        else
        {
            ele.PutInt("visibleheight", 30);
        }
        return ele;
    }

    /// <summary>
    /// Gimbal and robot layouts use the session start message and tilt vertical input; drone
    /// layouts use takeoff and forward.
    /// </summary>
    static ISFSObject createMessageObject()
    {
        ISFSObject ele = CreateElement("messages");
        if (gimbal || xprise)
        {
            ele.PutUtfString("startmessage", "session");
            ele.PutUtfString("inputvertical", "tilt");
        }
        else
        {
            ele.PutUtfString("startmessage", "takeoff");
            ele.PutUtfString("inputvertical", "forward");
        }
        return ele;
    }

    /// <summary>
    /// The left stick is always on. The right stick is off only for gimbal, and the XR controller
    /// and XR head are on only for the robot layout.
    /// </summary>
    static ISFSObject createControlsObject()
    {
        ISFSObject ele = CreateElement("controls");
        ele.PutBool("leftstick", true);
        if (!gimbal)
        {
            ele.PutBool("rightstick", true);
        }
        else
        {
            ele.PutBool("rightstick", false);
        }

        if (xprise)
        {
            ele.PutBool("xrcontroller", true);
            ele.PutBool("xrhead", true);
        }
        else
        {
            ele.PutBool("xrcontroller", false);
            ele.PutBool("xrhead", false);
        }
        return ele;
    }


    static ISFSObject createHelpObject()
    {
        ISFSObject ele = CreateElement("help");
        ele.PutUtfString("pc", "url");
        ele.PutUtfString("mobile", "url");
        ele.PutUtfString("vr", "url");
        return ele;
    }
    /// <summary>
    /// Wraps the single zoom slider in a jsonmenu element; the caller leaves it out of the standard
    /// and race configs.
    /// </summary>
    static ISFSObject CreateDynamicMenu()
    {

        ISFSObject menu = CreateElement("jsonmenu");
        ISFSArray elements = new SFSArray();
        elements.AddSFSObject(CreateZoomSlider());
        menu.PutSFSArray("elements", elements);
        return menu;
    }

    /// <summary>
    /// Slider range is 1 to 7, with a starting value of 3.5.
    /// </summary>
    static ISFSObject CreateZoomSlider()
    {

        ISFSObject ele = CreateElement("zoomslider");
        ele.PutDouble("min", 1);
        ele.PutDouble("max", 7);
        ele.PutDouble("default", 3.5);
        return ele;
    }
    /// <summary>
    /// The order of the adds is the order of the elements array. For race this gives settings,
    /// takeoffland, cameratilt, camerazoom, changecontrol. For standard it gives cameratilt,
    /// camerazoom, changecontrol, mobilecamera, mobilecamerafovsetting.
    /// </summary>
    static ISFSObject CreateButtons()
    {
        ISFSObject button = CreateElement("buttons");

        ISFSArray buttons = new SFSArray();
        if (!basicMode)
        {
            buttons.AddSFSObject(CreateElement("settings"));
        }
        if (!basicMode)
        {
            buttons.AddSFSObject(CreateElement("takeoffland"));
        }
        buttons.AddSFSObject(CreateElement("cameratilt"));
        buttons.AddSFSObject(CreateElement("camerazoom"));
        if (!basicMode && !race)
        {
            buttons.AddSFSObject(CreateElement("fpvcockpit"));
        }
        buttons.AddSFSObject(CreateElement("changecontrol"));
        if (!race)
        {
            buttons.AddSFSObject(CreateElement("mobilecamera"));
            buttons.AddSFSObject(CreateElement("mobilecamerafovsetting"));
        }
        button.PutSFSArray("elements", buttons);

        return button;
    }

    /// <summary>
    /// Writes its key directly instead of calling CreateElement, with the same result; compass,
    /// altitude and speed are listed in every variant.
    /// </summary>
    static ISFSObject CreateLeft()
    {
        ISFSObject cockpit = new SFSObject();
        cockpit.PutUtfString("key", "left");
        ISFSArray buttons = new SFSArray();
        buttons.AddSFSObject(CreateElement("compass"));
        buttons.AddSFSObject(CreateElement("altitude"));
        buttons.AddSFSObject(CreateElement("speed"));
        cockpit.PutSFSArray("elements", buttons);
        return cockpit;
    }

    /// <summary>
    /// Called only when neither xprise nor race is set; standard mode drops refpoint and scan and
    /// keeps the photo, video and preview entries.
    /// </summary>
    static ISFSObject CreateRight()
    {
        ISFSObject cockpit = new SFSObject();
        cockpit.PutUtfString("key", "right");
        ISFSArray buttons = new SFSArray();

        if (!basicMode)
        {
            buttons.AddSFSObject(CreateElement("refpoint"));
        }
        buttons.AddSFSObject(CreateElement("photo"));
        buttons.AddSFSObject(CreateElement("multiphoto"));
        buttons.AddSFSObject(CreateElement("video"));
        if (!basicMode)
        {
            buttons.AddSFSObject(CreateElement("scan"));
        }
        buttons.AddSFSObject(CreateElement("photopreview"));
        cockpit.PutSFSArray("elements", buttons);
        return cockpit;
    }

    /// <summary>
    /// The settings tab is always present, the mission tab only in the full enterprise layouts, and
    /// photopreview in every layout except robot and race.
    /// </summary>
    static ISFSObject CreateCockpitSettings()
    {
        ISFSObject cockpit = new SFSObject();
        cockpit.PutUtfString("key", "settings");
        ISFSArray elements = new SFSArray();
        elements.AddSFSObject(CreateSettingsTab());
        if (!basicMode && !xprise && !race)
        {
            elements.AddSFSObject(CreateMissionTab());
        }

        if (!xprise && !race)
        {
            elements.AddSFSObject(CreateElement("photopreview"));
        }
        cockpit.PutSFSArray("elements", elements);
        return cockpit;

    }

    static ISFSObject CreateMissionTab()
    {
        ISFSObject ele = CreateElement("mission");
        ISFSArray elements = new SFSArray();
        elements.AddSFSObject(CreateElement("circle"));
        elements.AddSFSObject(CreateElement("panorama"));
        elements.AddSFSObject(CreateElement("waypiont"));
        elements.AddSFSObject(CreateElement("area"));
        ele.PutSFSArray("elements", elements);
        return ele;
    }

    /// <summary>
    /// The general group is always present; the enterprise group appears only when no flag other
    /// than gimbal is set.
    /// </summary>
    static ISFSObject CreateSettingsTab()
    {
        ISFSObject ele = CreateElement("settings");
        ISFSArray elements = new SFSArray();
        ele.PutSFSArray("elements", elements);

        elements.AddSFSObject(CreateGenaralSettings());

        if (!basicMode && !xprise && !race)
        {
            elements.AddSFSObject(CreateEnterpriseSettings());
        }

        return ele;
    }

    /// <summary>
    /// pushtotalk, the video volume entry and vibration are always listed; videostream is dropped
    /// in standard mode and videofocus in the race tour.
    /// </summary>
    static ISFSObject CreateGenaralSettings()
    {
        ISFSObject ele = CreateElement("general");
        ISFSArray elements = new SFSArray();
        elements.AddSFSObject(CreateElement("pushtotalk"));
        if (!basicMode)
        {
            elements.AddSFSObject(CreateElement("videostream"));
        }
        if (!race)
        {
            elements.AddSFSObject(CreateElement("videofocus"));
        }
        elements.AddSFSObject(CreateVideoVolume());
        elements.AddSFSObject(CreateElement("vibration"));
        ele.PutSFSArray("elements", elements);
        return ele;
    }

    /// <summary>
    /// Volume is 100 for gimbal layouts and 0 for all others.
    /// </summary>
    static ISFSObject CreateVideoVolume()
    {
        ISFSObject ele = CreateElement("videovolume");
        if (gimbal)
        {
            ele.PutInt("volume", 100);
        }
        else
        {
            ele.PutInt("volume", 0);
        }
        return ele;
    }

    /// <summary>
    /// Fixed list of keys in a set order; photofrequency is the only entry that carries extra
    /// fields.
    /// </summary>
    static ISFSObject CreateEnterpriseSettings()
    {
        ISFSObject ele = CreateElement("enterprise");
        ISFSArray elements = new SFSArray();

        elements.AddSFSObject(CreateElement("waypoint_speed"));
        elements.AddSFSObject(CreateElement("angular_rate"));
        elements.AddSFSObject(createPhotoFrequency());
        elements.AddSFSObject(CreateElement("waypointphoto_distance"));
        elements.AddSFSObject(CreateElement("autoimagestart"));
        elements.AddSFSObject(CreateElement("panorama"));
        elements.AddSFSObject(CreateElement("cameralighting"));

        elements.AddSFSObject(CreateElement("camerascandirection"));
        elements.AddSFSObject(CreateElement("returnhomealtitude"));
        elements.AddSFSObject(CreateElement("hovertime"));
        elements.AddSFSObject(CreateElement("returnhometime"));

        elements.AddSFSObject(CreateElement("imagecategory"));
        elements.AddSFSObject(CreateElement("boundaries"));

        ele.PutSFSArray("elements", elements);
        return ele;
    }

    static ISFSObject createPhotoFrequency()
    {
        ISFSObject ele = CreateElement("photofrequency");
        ele.PutInt("format0min", 1);
        ele.PutInt("format1min", 10);
        return ele;
    }

    /// <summary>
    /// gps, battery, network, admin, phonebattery and phonetemp are always listed. Gimbal layouts
    /// drop compass, collision, signal, weather, disk and sdcard; race drops only disk and sdcard.
    /// </summary>
    static ISFSObject CreateAlertIcons()
    {
        ISFSObject ele = CreateElement("alerticons");
        ISFSArray elements = new SFSArray();
        if (!gimbal)
        {
            elements.AddSFSObject(CreateElement("compass"));
        }
        elements.AddSFSObject(CreateElement("gps"));
        elements.AddSFSObject(CreateElement("battery"));
        elements.AddSFSObject(CreateElement("network"));
        if (!gimbal)
        {
            elements.AddSFSObject(CreateElement("collision"));
            elements.AddSFSObject(CreateElement("signal"));
            elements.AddSFSObject(CreateElement("weather"));


            // This check is nested inside the gimbal check, so disk and sdcard need both gimbal
            // and race to be off.
            if (!race)
            {
                elements.AddSFSObject(CreateElement("disk"));
                elements.AddSFSObject(CreateElement("sdcard"));
            }
        }


        elements.AddSFSObject(CreateElement("admin"));
        elements.AddSFSObject(CreateElement("phonebattery"));
        elements.AddSFSObject(CreateElement("phonetemp"));

        ele.PutSFSArray("elements", elements);
        return ele;
    }


    /// <summary>
    /// Every tracker starts disabled; ConfigLoader.Load passes this object to
    /// ViveTrackerManager.LoadTrackers.
    /// </summary>
    static ISFSObject CreateOpenXRTrackers()
    {
        ISFSObject ele = CreateElement("xrtrackers");
        ele.PutBool("leftelbow", false);
        ele.PutBool("rightelbow", false);
        ele.PutBool("leftfoot", false);
        ele.PutBool("rightfoot", false);
        ele.PutBool("leftshoulder", false);
        ele.PutBool("rightshoulder", false);
        ele.PutBool("leftknee", false);
        ele.PutBool("rightknee", false);
        ele.PutBool("waist", false);
        ele.PutBool("chest", false);
        ele.PutBool("camera", false);
        ele.PutBool("keyboard", false);
        return ele;
    }
}
