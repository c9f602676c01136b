/*
 * Shows three preset buttons, highlights the chosen one and broadcasts that preset's settings to
 * the room over SmartFox. Start subscribes to the server's preset-change event and the
 * controller's north button, wires the three buttons, and starts a coroutine that downloads the
 * mission's presets as JSON. Once the download succeeds, the main pilot sends preset 0 straight
 * away. Local choices all go through SendPreset, which moves the highlight and, only when presets
 * have loaded, sends a "preset_change" public message. Choices made elsewhere arrive in
 * OnReceivePreset, which only moves the highlight.
 */
using System.Collections;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class PresetControls : MonoBehaviour
{
    /// <summary>
    /// Stays null until LoadPresets succeeds. SendPreset reads presets["info"][i] for i from 0 to
    /// 2, so the response needs at least three entries under "info".
    /// </summary>
    private JSONObject presets;

    [SerializeField]
    private RectTransform p1Rect;

    [SerializeField]
    private RectTransform p2Rect;

    [SerializeField]
    private RectTransform p3Rect;

    [SerializeField]
    private Sprite presetNormal;

    [SerializeField]
    private Sprite presetSelected;
    /// <summary>
    /// Index of the highlighted preset, from 0 to 2. The north button cycles onward from this
    /// value.
    /// </summary>
    private int presetSelectedId = 0;

    void Start()
    {
        SmartfoxManager.instance.presetChange += OnReceivePreset;
                
        RalveLixInputManager.NorthButton += OnNextPresetClicked;

        // The URL's query carries the passcode and the current mission id, so
        // DroneSettings.missionData must already be set when Start runs.
        StartCoroutine(LoadPresets(DroneSettings.GetUrl("Presets", DroneSettings.passcodeStr + "&missionId=" + DroneSettings.missionData.missionId)));

        p1Rect.GetComponent<Button>().onClick.AddListener(OnPreset1Clicked);
        p2Rect.GetComponent<Button>().onClick.AddListener(OnPreset2Clicked);
        p3Rect.GetComponent<Button>().onClick.AddListener(OnPreset3Clicked);
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.presetChange -= OnReceivePreset;
        RalveLixInputManager.NorthButton -= OnNextPresetClicked;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// If the request fails, presets stays null. Later selections then only change the highlight
    /// and send nothing.
    /// </summary>
    IEnumerator LoadPresets(string url)
    {
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        Debug.Log("mission presets requested");
        if (uwr.result == UnityWebRequest.Result.Success)
        {
            JSONObject jsonObj = new JSONObject(uwr.downloadHandler.text);
            presets = jsonObj;
            if(DroneSettings.isMainPilot)
            {
                // Only the main pilot pushes the first preset when loading finishes, so the room
                // starts on the same preset.
                SendPreset(0);
            }
        }
    }

    /// <summary>
    /// Wraps after the third preset: 0 goes to 1, 1 goes to 2, and 2 goes back to 0. It plays no
    /// click sound.
    /// </summary>
    private void OnNextPresetClicked()
    {
        presetSelectedId++;
        if(presetSelectedId>2)
        {
            presetSelectedId = 0;
        }
        SendPreset(presetSelectedId);
    }

    public void OnPreset1Clicked()
    {
        // Observers return here, before the click sound and the send.
        if (DroneSettings.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        SendPreset(0);
    }
    public void OnPreset2Clicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        SendPreset(1);
    }
    public void OnPreset3Clicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        SendPreset(2);
    }
    /// <summary>
    /// Sets the local index and highlight before the network send, so the highlight changes even
    /// when presets have not loaded.
    /// </summary>
    void SendPreset(int i)
    {
        presetSelectedId = i;
        // All three buttons are reset to the normal sprite first, so exactly one of them is
        // highlighted after the switch for an index from 0 to 2.
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;
        p1Rect.GetComponent<Image>().sprite = presetNormal;
        switch (presetSelectedId)
        {
            case 0:
                p1Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 1:
                p2Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 2:
                p3Rect.GetComponent<Image>().sprite = presetSelected;
                break;
        }

        if (presets != null)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutUtfString("pilot_preset_name",presets["info"][i]["pilot_preset_name"].str);
            sfso.PutInt("left_right_speed", (int)presets["info"][i]["forward_backward_speed"].n);
            sfso.PutInt("up_down_speed", (int)presets["info"][i]["up_down_speed"].n);
            sfso.PutInt("forward_backward_speed", (int)presets["info"][i]["left_right_speed"].n);
            sfso.PutInt("minimum_threshold", (int)presets["info"][i]["minimum_threshold"].n);
            sfso.PutInt("rotation_speed", (int)presets["info"][i]["rotation_speed"].n);
            sfso.PutInt("drone_max_speeds", (int)presets["info"][i]["drone_max_speeds"].n);
            sfso.PutInt("dead_zones", (int)presets["info"][i]["dead_zones"].n);
            // The index is included so receivers can highlight the same button.
            sfso.PutInt("index", i);
            SmartfoxManager.instance.SendPublicMessage("preset_change", sfso);
            Debug.Log("preset_change");
        }
    }

    /// <summary>
    /// Only the highlight follows the received index; presetSelectedId keeps its local value. An
    /// index outside 0 to 2 leaves every button unhighlighted.
    /// </summary>
    public void OnReceivePreset(ISFSObject sfso)
    {

        int id= sfso.GetInt("index");
        p1Rect.GetComponent<Image>().sprite = presetNormal;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;
        if (id == 0)
        {
            p1Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (id == 1)
        {
            p2Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (id == 2)
        {
            p3Rect.GetComponent<Image>().sprite = presetSelected;
        }
    }
}
