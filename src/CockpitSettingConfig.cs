/*
 * Shows only the cockpit UI parts named in the loaded configuration. Start walks the root list
 * from ConfigLoader and hands each tab's elements to ConfigSettingsTab or ConfigMissionTab.
 * ConfigSettingsTab in turn passes its general and enterprise sections on. Each recognised key
 * activates its GameObject. Objects are only ever switched on here, never off, so anything the
 * configuration omits keeps its scene state. Two entries also carry data: the video volume
 * percentage and the photo-frequency minimums.
 */
using UnityEngine;

public class CockpitSettingConfig : MonoBehaviour
{
    //Main tabs
    [Header ("main tabs")]
    [SerializeField] GameObject settingsTab;
    [SerializeField] GameObject missionTab;
    [SerializeField] GameObject photoPreview;

    [Header ("setting sub tabs")]
    [SerializeField] GameObject enterpriseTab;

    //Mission sub tabs
    [Header ("mission sub tabs")]
    [SerializeField] GameObject circle;
    [SerializeField] GameObject panorama;
    [SerializeField] GameObject waypiont;
    [SerializeField] GameObject area;

    // Settings
    [Header("General")]
    [SerializeField] GameObject pushtotalk;
    [SerializeField] GameObject videostream;
    [SerializeField] GameObject videofocus;
    [SerializeField] GameObject videovolume;
    [SerializeField] GameObject vibration;

    [Header("Enterprise")]
    [SerializeField] GameObject waypoint_speed;
    [SerializeField] GameObject angular_rate;
    [SerializeField] GameObject photofrequency;
    [SerializeField] GameObject waypointphoto_distance;
    [SerializeField] GameObject autoimagestart;
    [SerializeField] GameObject panoramaSetting;
    [SerializeField] GameObject cameralighting;
    [SerializeField] GameObject camerascandirection;
    [SerializeField] GameObject returnhomealtitude;
    [SerializeField] GameObject howertime;
    [SerializeField] GameObject returnhometime;
    [SerializeField] GameObject imagecategory;
    [SerializeField] GameObject boundaries;

    /// <summary>
    /// Minimum photo-frequency values per format, shared statically. The defaults 1 and 2 hold
    /// unless the configuration has a photofrequency entry.
    /// </summary>
    public static int photofreqformat0min = 1;
    public static int photofreqformat1min = 2;

    // Start is called before the first frame update
    void Start()
    {
        // The root is a list of objects, each with a key and, for tabs, an elements list. Entries
        // with any other key are skipped.
        JSONObject root = ConfigLoader.GetSettings();
        for (int i = 0; i < root.Count; i++) {
            if (root[i]["key"].str == "settings") {
                ConfigSettingsTab(root[i]["elements"]);
            }
            else if (root[i]["key"].str == "mission") {
                ConfigMissionTab(root[i]["elements"]);
            }
            else if (root[i]["key"].str == "photopreview") {
                // Photo preview has no sub-elements; its key alone turns it on.
                photoPreview.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Enables the mission tab itself, then each mission type named in its elements list.
    /// </summary>
    void ConfigMissionTab(JSONObject mission) {
        missionTab.SetActive(true);

        for (int i = 0; i < mission.Count; i++) {
            switch (mission[i]["key"].str) {
                case "circle":
                    circle.SetActive(true);
                    break;
                case "panorama":
                    panorama.SetActive(true);
                    break;
                // The configuration key must be spelled waypiont, the same as the field. Any other
                // spelling falls to default and enables nothing.
                case "waypiont":
                    waypiont.SetActive(true);
                    break;
                case "area":
                    area.SetActive(true);
                    break;
            default:
                break;
            }
        }
        
    }

    /// <summary>
    /// Enables the settings tab and dispatches its sections by key. Unknown section keys are
    /// skipped.
    /// </summary>
    void ConfigSettingsTab(JSONObject settings) {
        settingsTab.SetActive(true);

        for (int i = 0; i < settings.Count; i++) {
            if (settings[i]["key"].str == "general") {
                ConfigGeneralSettings(settings[i]["elements"]);
            }
            else if (settings[i]["key"].str == "enterprise") {
                ConfigEnterpriseSettings(settings[i]["elements"]);
            }
        }       
    }

    /// <summary>
    /// Turns on each general setting named in the list. This tab has no enable call of its own
    /// here.
    /// </summary>
    void ConfigGeneralSettings(JSONObject general) {

        for (int i = 0; i < general.Count; i++) {
            switch (general[i]["key"].str) {
                case "pushtotalk":
                    pushtotalk.SetActive(true);
                    break;
                case "videostream":
                    videostream.SetActive(true);
                    break;
                    
                case "videofocus":
                    videofocus.SetActive(true);
                    break;
                case "videovolume":
                    videovolume.SetActive(true);
                    // Volume defaults to full (1) when the entry has no volume field. Otherwise
                    // the configuration gives a percentage, so 50 becomes 0.5.
                    float volume = 1;
                    if(general[i].HasField("volume")) {
                        Debug.Log(" volume updated");
                        volume = general[i]["volume"].n / 100f;
                    }
                    // Requires a VideoVolume component on this same GameObject. That component
                    // applies the value to the player and moves its slider.
                    GetComponent<VideoVolume>().SetVolume(volume);
                    GetComponent<VideoVolume>().SetSlider(volume);
                    
                    break;
                case "vibration":
                    vibration.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Enables the enterprise sub-tab, then each enterprise setting named in its list.
    /// </summary>
    void ConfigEnterpriseSettings(JSONObject enterprise) {
        enterpriseTab.SetActive(true);

        for (int i = 0; i < enterprise.Count; i++) {
            switch (enterprise[i]["key"].str) {
                case "waypoint_speed":
                    waypoint_speed.SetActive(true);
                    break;
                case "angular_rate":
                    angular_rate.SetActive(true);
                    break;
                case "photofrequency":
                    this.photofrequency.SetActive(true);
                    // Reads both format minimums from this entry and overwrites the static
                    // defaults for every later reader.
                    CockpitSettingConfig.photofreqformat0min = (int)enterprise[i]["format0min"].n;
                    CockpitSettingConfig.photofreqformat1min = (int)enterprise[i]["format1min"].n;
                    break;
                case "waypointphoto_distance":
                    waypointphoto_distance.SetActive(true);
                    break;
                case "autoimagestart":
                    autoimagestart.SetActive(true);
                    break;
                // This enterprise key enables panoramaSetting, a different object from the
                // mission-tab panorama that uses the same key.
                case "panorama":
                    panoramaSetting.SetActive(true);
                    break;
                case "cameralighting":
                    cameralighting.SetActive(true);
                    break;
                case "camerascandirection":
                    camerascandirection.SetActive(true);
                    break;
                case "returnhomealtitude":
                    returnhomealtitude.SetActive(true);
                    break;
                // The key hovertime enables the howertime object.
                case "hovertime":
                    howertime.SetActive(true);
                    break;
                case "returnhometime":
                    returnhometime.SetActive(true);
                    break;
                case "imagecategory":
                    imagecategory.SetActive(true);
                    break;
                case "boundaries":
                    boundaries.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }
}
