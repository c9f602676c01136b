/*
 * Builds the cockpit UI in two stages. Awake instantiates prefabs chosen by game mode and observer
 * settings. Load builds the left and right panels, the marker tools and the visible buttons from
 * the "cockpit" entries of ConfigLoader.configData. Panel entries map to prefabs through
 * GetPrefab, except "dynamic" entries, which create ButtonItems for matching button entries in
 * Menu.menuSFSO. When such a button is clicked, its entry in that shared menu object gets a state
 * string, and the whole menu is sent through the JsonMenu network variable fetched in Awake.
 */
using JsonUI;
using Network;
using Sfs2X.Entities.Data;
using UnityEngine;


public class CockpitObjectLoader : MonoBehaviour
{
    [SerializeField] ButtonItem buttonPrefab;

    [SerializeField] Transform leftParent;
    [SerializeField] Transform rightParent;
    [SerializeField] GameObject compassPrefab;
    [SerializeField] GameObject speedPrefab;
    [SerializeField] GameObject altitudePrefab;
    [SerializeField] GameObject referencePointPrefab;
    [SerializeField] GameObject scanButtonPrefab;
    [SerializeField] GameObject photoButtonPrefab;
    [SerializeField] GameObject videoButtonPrefab;
    [SerializeField] GameObject imagePreviewPrefab;
    [SerializeField] GameObject publicObserverSeat;
    [SerializeField] Transform root;
    [SerializeField] Transform rootGlobal;
    [SerializeField] GameObject placeListObject;
    [SerializeField] GameObject audienceResponce;
    [SerializeField] GameObject arMarkerListPrefab;
    [SerializeField] GameObject arMarkerAddUI;
    [SerializeField] GameObject userListPrefab;
    [SerializeField] GameObject ObserverCrewPrefab;
    [SerializeField] GameObject EnterpriseRightPanelPrefab;
    [SerializeField] GameObject EnterpriseRightPanel3DPrefab;
    [Header("Racing")]
    [SerializeField] GameObject racingPrefab;
    [SerializeField] GameObject weaponSelectionPrefab;
    [SerializeField] GameObject RacePositionPrefab;
    [SerializeField] GameObject RaceEndResultPrefab;
    [Header("Enterprize")]
    [SerializeField] GameObject autoFlightPrefab;
    [SerializeField] GameObject EnterprizeMiniPanelPrefab;
    /// <summary>
    /// Guards Load so repeated calls do not instantiate the panels a second time.
    /// </summary>
    bool isLoaded;

    JsonMenu menuNetwork;
    /// <summary>
    /// Remembered so that a "multiphoto" entry applies whether it comes before or after the "photo"
    /// entry.
    /// </summary>
    bool multiphotoEnable;
    PhotoButton photoButton;
    [SerializeField] GameObject settingsButton;
    [SerializeField] GameObject takeofflandButton;
    [SerializeField] GameObject cameratiltButton;
    [SerializeField] GameObject camerazoomButton;
    [SerializeField] GameObject fpvcockpitButton;
    [SerializeField] GameObject changecontrolButton;
    [SerializeField] GameObject mobilecameraButton;
    [SerializeField] GameObject mobilecamerafovsettingButton;

    private void Awake()
    {
        if (publicObserverSeat != null && !DroneSettings.is2d && DroneSettings.isObserver)
        {
            // Passing true keeps the prefab's world position when parenting, and
            // ObserverCrewPrefab below does the same. The other root instantiations pass false and
            // keep their local layout.
            Instantiate(publicObserverSeat, transform, true);
        }
        if (GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            var m  = Instantiate(placeListObject, root, false);
            Instantiate(audienceResponce, root, false);
        }
        if (!DroneSettings.basicMode && GameStateManager.gameMode == GameStateManager.FreeFlightMode)
        {
            Instantiate(userListPrefab, root, false);
        }
        if (ObserverCrewPrefab != null)
        {
            // The crew prefab appears for 3D public observers and in replay rooms.
            if ((DroneSettings.isObserver3d && DroneSettings.userType == UserType.PUBLIC_OBSERVER) || DroneSettings.isReplayRoom)
            {
                Instantiate(ObserverCrewPrefab, root, true);
            }
        }

        if (GameStateManager.IsRaceMode)
        {
            Instantiate(racingPrefab, root, false);
            Instantiate(weaponSelectionPrefab, root, false);
            Instantiate(RacePositionPrefab, root, false);
            Instantiate(RaceEndResultPrefab, root, false);
        }


        // Fetched here so it is ready before any dynamic button created in Load can be clicked.
        menuNetwork = (JsonMenu)NetworkVariables.Instance.GetVariableInstance<JsonMenu>();
    }

    public void Load()
    {
        if (isLoaded)
        {
            return;
        }
        isLoaded = true;
        // Each entry is dispatched by its "key", and entries with any other key are skipped.
        // Several entries with the same key are each processed in turn.
        for ( int i = 0; i <ConfigLoader.configData["cockpit"].Count; i++)
        {
            if (ConfigLoader.configData["cockpit"][i]["key"].str == "left")
            {
                LoadLeftPanel(ConfigLoader.configData["cockpit"][i]["elements"]);
            }
            else if (ConfigLoader.configData["cockpit"][i]["key"].str == "right")
            {
                LoadRightPanel(ConfigLoader.configData["cockpit"][i]["elements"]);
            }
            else if (ConfigLoader.configData["cockpit"][i]["key"].str == "markers")
            {
                // visibleheight is read only when height is present, and both values are truncated
                // to int from the JSON number.
                if (ConfigLoader.configData["cockpit"][i].HasField("height"))
                {
                    DroneSettings.arAltitude = (int)ConfigLoader.configData["cockpit"][i]["height"].n;
                    DroneSettings.ar_visible_altitude = (int)ConfigLoader.configData["cockpit"][i]["visibleheight"].n;
                }
                if (arMarkerAddUI != null)
                {
                    Instantiate(arMarkerAddUI, root, false);
                }
                Instantiate(autoFlightPrefab, rootGlobal, false);

                Instantiate(EnterprizeMiniPanelPrefab, root, false);
            }
            else if (ConfigLoader.configData["cockpit"][i]["key"].str == "buttons")
            {
                LoadButtons(ConfigLoader.configData["cockpit"][i]["elements"]);
            }
        }
    }

    private void LoadButtons(JSONObject buttonsData)
    {
        for (int i = 0; i < buttonsData.Count; i++)
        {
            // A key only switches on its preassigned button. Keys not listed here, and the two
            // mobile camera keys, leave everything unchanged.
            switch (buttonsData[i]["key"].str)
            {
                case "mobilecamera":
                    continue;
                case "mobilecamerafovsetting":
                    continue;
                case "settings":
                    settingsButton.SetActive(true);
                    continue;
                case "takeoffland":
                    takeofflandButton.SetActive(true);
                    continue;
                case "cameratilt":
                    cameratiltButton.SetActive(true);
                    continue;
                case "camerazoom":
                    camerazoomButton.SetActive(true);
                    continue;
                case "fpvcockpit":
                    // In 2D mode the FPV cockpit button is left as it was.
                    if (DroneSettings.is2d) continue;
                    fpvcockpitButton.SetActive(true);
                    continue;
                case "changecontrol":
                    changecontrolButton.SetActive(true);
                    continue;
            }
        }
    }

    private void LoadLeftPanel(JSONObject leftPanelData)
    {

        for (int i = 0; i < leftPanelData.Count; i++)
        {
            JSONObject js = leftPanelData[i];
            // A "dynamic" entry names its menu item through "subkey". Other keys go through
            // GetPrefab, and an unknown key adds nothing.
            if (js["key"].str == "dynamic")
            {
                AddButton(js["subkey"].str, leftParent);
            }
            else
            {

                GameObject prefab = GetPrefab(js["key"].str);
                if (prefab != null)
                {
                    Instantiate(prefab, leftParent);
                }
            }
        }
    }

    private void AddButton(string key, Transform parent)
    {
        // Scans every menu item, so each item whose id equals key and whose type is "button" adds
        // its own ButtonItem.
        ISFSArray items = Menu.menuSFSO.GetSFSArray("items");
        for (int i = 0; i < items.Count; i++)
        {
            ISFSObject sfso = items.GetSFSObject(i);

            string id = sfso.GetUtfString("id");
            string type = sfso.GetUtfString("type");
            if (id == key && type == "button")
            {
                AddButtonItem(id, sfso, parent);
            }
        }
    }

    private void AddButtonItem(string key, ISFSObject sfso, Transform parent)
    {
        ButtonItem button = Instantiate(buttonPrefab, parent);
        button.type = MenuItemType.Button;
        button.key = key;

        string text = sfso.GetUtfString("text");
        button.Load(text);
        // The handler runs each time the item reports an update, and ButtonClickUpdate relays that
        // update to the network.
        button.OnItemUpdated += ButtonClickUpdate;
    }

    private void ButtonClickUpdate(MenuItem item)
    {
        // Writes "Clicked" or an empty string into the shared menu entry before sending, so the
        // sent menu carries the new state.
        ISFSObject sfso = GetSFSObject(item.key);
        string state = ((ButtonItem)item).isClicked ? "Clicked" : "";
        sfso.PutUtfString("state", state);
        menuNetwork.Send();
    }

    private ISFSObject GetSFSObject(string key)
    {
        ISFSArray items = Menu.menuSFSO.GetSFSArray("items"); ;
        ISFSObject sfso = null;
        // Stops at the first item whose id matches key.
        for (int i = 0; i < items.Count; i++)
        {
            sfso = items.GetSFSObject(i);
            if (sfso.GetUtfString("id") == key)
            {
                break;
            }
        }
        return sfso;
    }

    private void LoadRightPanel(JSONObject rightPanelData)
    {

        for (int i = 0; i < rightPanelData.Count; i++)
        {
            JSONObject js = rightPanelData[i];
            // PhotoButton gets the multiphoto flag when it is created, and again if multiphoto
            // appears later.
            if (js["key"].str == "photo")
            {
                GameObject l = Instantiate(photoButtonPrefab, rightParent);
                photoButton = l.GetComponent<PhotoButton>();
                photoButton.SetMultiPhotoActive(multiphotoEnable);
            }
            else if (js["key"].str == "multiphoto")
            {
                multiphotoEnable = true;
                if (photoButton != null)
                {
                    photoButton.SetMultiPhotoActive(multiphotoEnable);
                }
            }
            else
            {
                GameObject prefab = GetPrefab(js["key"].str);
                if (prefab != null)
                {
                    Instantiate(prefab, rightParent);
                }
            }
        }
        // The right panel is shown only after all its entries have been added.
        rightParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps a config key to its prefab, and unknown keys return null so callers skip them.
    /// </summary>
    GameObject GetPrefab(string key)
    {
        switch (key)
        {
            case "compass":
                return compassPrefab;
            case "speed":
                return speedPrefab;
            case "altitude":
                return altitudePrefab;
            case "refpoint":
                return referencePointPrefab;
            case "scan":
                return scanButtonPrefab;
            case "video":
                return videoButtonPrefab;
            case "photopreview":
                return imagePreviewPrefab;
            default:
                return null;
        }
    }
}
