/*
 * Shows status icons for the drone and phone. Start can narrow the visible icons to those listed
 * in the config's alerticons elements, hides six icons in gimbal mode, subscribes to
 * SmartfoxManager's alert, admin and battery events, and paints the current state. UpdateIcons
 * reads short keys from SmartfoxManager.alertSFSO and picks one sprite per key, while AdminUpdate
 * and SetBatteryLevel update their own icons. Visibility is only set in Start; the handlers change
 * sprites only.
 */
using UnityEngine;
using UnityEngine.UI;


public class AlertIcons : MonoBehaviour
{
    [SerializeField] private Image compassImage;
    [SerializeField] private Image gpsImage;
    [SerializeField] private Image batteryImage;
    [SerializeField] private Image networkImage;
    [SerializeField] private Image collisionImage;
    [SerializeField] private Image signalImage;
    [SerializeField] private Image weatherImage;
    [SerializeField] private Image diskImage;
    [SerializeField] private Image sdcardImage;
    [SerializeField] private Image adminImage;
    [SerializeField] private Image phoneBatteryImage;
    [SerializeField] private Image phoneTempImage;

    /// <summary>
    /// Two-entry sprite arrays: UpdateIcons uses index 0 when a reading passes its test and index 1
    /// otherwise, so each needs at least two entries.
    /// </summary>
    [SerializeField] private Sprite[] compassSprite;
    [SerializeField] private Sprite[] gpsSprite;
    [SerializeField] private Sprite batteryBlueSprite;
    [SerializeField] private Sprite batteryYellowSprite;
    [SerializeField] private Sprite batteryRedSprite;
    [SerializeField] private Sprite[] networkSprite;
    [SerializeField] private Sprite[] collisionSprite;
    [SerializeField] private Sprite[] signalSprite;
    [SerializeField] private Sprite[] weatherSprite;
    [SerializeField] private Sprite diskOnSprite;
    [SerializeField] private Sprite diskErrorSprite;
    [SerializeField] private Sprite sdcardOnSprite;
    [SerializeField] private Sprite sdcardErrorSprite;
    [SerializeField] private Sprite adminOnSprite;
    [SerializeField] private Sprite adminOffSprite;
    [SerializeField] private Sprite phoneBatteryFullSprite;
    [SerializeField] private Sprite phoneBatteryMiddleSprite;
    [SerializeField] private Sprite phoneBatteryLowSprite;
    [SerializeField] private Sprite phoneTempFullSprite;
    [SerializeField] private Sprite phoneTempMiddleSprite;
    [SerializeField] private Sprite phoneTempLowSprite;

    void Start()
    {
        // Without an alerticons field every icon keeps its visibility from the scene; with one,
        // all are hidden and only the listed keys are shown again.
        if (ConfigLoader.configData.HasField("alerticons"))
        {
            compassImage.gameObject.SetActive(false);
            gpsImage.gameObject.SetActive(false);
            batteryImage.gameObject.SetActive(false);
            networkImage.gameObject.SetActive(false);
            collisionImage.gameObject.SetActive(false);
            signalImage.gameObject.SetActive(false);
            weatherImage.gameObject.SetActive(false);
            diskImage.gameObject.SetActive(false);
            sdcardImage.gameObject.SetActive(false);
            adminImage.gameObject.SetActive(false);
            phoneBatteryImage.gameObject.SetActive(false);
            phoneTempImage.gameObject.SetActive(false);

            JSONObject alerticons = ConfigLoader.configData["alerticons"]["elements"];
            for (int i = 0; i < alerticons.Count; i++)
            {
                // Unknown keys match no case and are ignored; a repeated key just enables the same
                // icon again.
                switch (alerticons[i]["key"].str)
                {
                    case "compass":
                        compassImage.gameObject.SetActive(true);
                        break;
                    case "gps":
                        gpsImage.gameObject.SetActive(true);
                        break;
                    case "battery":
                        batteryImage.gameObject.SetActive(true);
                        break;
                    case "network":
                        networkImage.gameObject.SetActive(true);
                        break;
                    case "collision":
                        collisionImage.gameObject.SetActive(true);
                        break;
                    case "signal":
                        signalImage.gameObject.SetActive(true);
                        break;
                    case "weather":
                        weatherImage.gameObject.SetActive(true);
                        break;
                    case "disk":
                        diskImage.gameObject.SetActive(true);
                        break;
                    case "sdcard":
                        sdcardImage.gameObject.SetActive(true);
                        break;
                    case "admin":
                        adminImage.gameObject.SetActive(true);
                        break;
                    case "phonebattery":
                        phoneBatteryImage.gameObject.SetActive(true);
                        break;
                    case "phonetemp":
                        phoneTempImage.gameObject.SetActive(true);
                        break;
                        
                }
            }
        }

        SmartfoxManager.AlertsUpdate += UpdateIcons;
        SmartfoxManager.OnAdminUpate += AdminUpdate;
        SmartfoxManager.batteryLevel += SetBatteryLevel;

        // Runs after the config step, so in gimbal mode these six stay hidden even if the config
        // lists them.
        if (DroneSettings.isGimbal)
        {
            compassImage.gameObject.SetActive(false);
            collisionImage.gameObject.SetActive(false);
            signalImage.gameObject.SetActive(false);
            sdcardImage.gameObject.SetActive(false);
            diskImage.gameObject.SetActive(false);
            weatherImage.gameObject.SetActive(false);
        }

        // Paints the current alert state at once instead of waiting for the next AlertsUpdate; it
        // does nothing while no alert data exists yet.
        UpdateIcons();

        // In replay rooms the admin icon keeps its scene sprite until OnAdminUpate fires.
        if (!DroneSettings.isReplayRoom)
        {
            AdminUpdate(SmartfoxManager.adminUser);
        }
    }

    void OnDestroy()
    {
        SmartfoxManager.AlertsUpdate -= UpdateIcons;
        SmartfoxManager.OnAdminUpate -= AdminUpdate;
        SmartfoxManager.batteryLevel -= SetBatteryLevel;
    }

    void AdminUpdate(bool active)
    {
        if (active)
            adminImage.sprite = adminOnSprite;
        else
            adminImage.sprite = adminOffSprite;
    }

    public void SetBatteryLevel(int level, int roomId)
    {
        // Levels of 50 and above show blue, 30 to 49 yellow, and 29 or less, negatives included,
        // red; e.g. 50 is blue and 30 is yellow.
        if (level > 49)
        {
            batteryImage.sprite = batteryBlueSprite;
        }
        else if (level > 29)
        {
            batteryImage.sprite = batteryYellowSprite;
        }
        else
        {
            batteryImage.sprite = batteryRedSprite;
        }
    }

    void UpdateIcons()
    {
        // Without alert data, every icon keeps its current sprite.
        if (SmartfoxManager.alertSFSO != null)
        {
            int stCompass = SmartfoxManager.alertSFSO.GetInt("cp");
            // Only the exact value 1 picks sprite 0; the same test is used for gps, network and
            // collision.
            compassImage.sprite = stCompass == 1 ? compassSprite[0] : compassSprite[1];


            int stGps = SmartfoxManager.alertSFSO.GetInt("gs");
            gpsImage.sprite =  stGps == 1 ? gpsSprite[0] : gpsSprite[1];

            int stNet = SmartfoxManager.alertSFSO.GetInt("nt");
            networkImage.sprite = stNet == 1 ? networkSprite[0] : networkSprite[1];

            int stVisibility = SmartfoxManager.alertSFSO.GetInt("vs");
            collisionImage.sprite = stVisibility == 1 ? collisionSprite[0] : collisionSprite[1];

            int stWWind = SmartfoxManager.alertSFSO.GetInt("ww");
            // Weather uses <= 1, so 0 and 1 pick sprite 0, and 2 or more pick sprite 1.
            weatherImage.sprite = stWWind <= 1 ? weatherSprite[0] : weatherSprite[1];

            int stSignal = SmartfoxManager.alertSFSO.GetInt("sg");
            // Signal must be strictly above 50 for sprite 0; exactly 50 gives sprite 1.
            signalImage.sprite = stSignal > 50 ? signalSprite[0] : signalSprite[1];
    
            int stSDCard = SmartfoxManager.alertSFSO.GetInt("sdstatus");
            // Only status 2 shows the on sprite for the SD card, and for the disk below; any other
            // value shows the error sprite.
            sdcardImage.sprite = stSDCard == 2 ? sdcardOnSprite : sdcardErrorSprite;

            int stDisk = SmartfoxManager.alertSFSO.GetInt("imstatus");
            diskImage.sprite = stDisk == 2 ? diskOnSprite : diskErrorSprite;

            int stPhoneBattery = SmartfoxManager.alertSFSO.GetInt("pbs");
            // Phone battery: 2 shows full, 1 middle, and any other value low.
            if (stPhoneBattery == 2)
            {
                phoneBatteryImage.sprite = phoneBatteryFullSprite;
            }
            else if(stPhoneBattery == 1)
            {
                phoneBatteryImage.sprite = phoneBatteryMiddleSprite;
            }
            else
            {
                phoneBatteryImage.sprite = phoneBatteryLowSprite;
            }

            int stPhoneTemp = SmartfoxManager.alertSFSO.GetInt("pts");
            // Phone temperature runs the other way: 0 shows the full sprite, 1 middle, and any
            // other value low.
            if (stPhoneTemp == 0)
            {
                phoneTempImage.sprite = phoneTempFullSprite;
            }
            else if (stPhoneTemp == 1)
            {
                phoneTempImage.sprite = phoneTempMiddleSprite;
            }
            else
            {
                phoneTempImage.sprite = phoneTempLowSprite;
            }
        }

    }
}
