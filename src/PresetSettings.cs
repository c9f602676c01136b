/*
 * Holds three speed presets, each with rotation, left-right, forward-backward and up-down values
 * kept in 0..100, for a settings popup. Saved presets and read-only defaults are loaded over HTTP
 * at start, and Save posts all three presets back as a JSON array. Button handlers set a step of
 * -1, 0 or +1 that is either applied once or, while a button is held, reapplied by Update every
 * 0.2 s. Each applied step refreshes the label, enables Save and broadcasts the full state, which
 * ReceiveState applies on other clients. The gap between value and previousValue is what Reset
 * discards and Save commits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PresetSettings : MonoBehaviour
{
    /// <summary>
    /// One adjustable setting: the live value, the last loaded or saved value, the time of the last
    /// applied step, and the step that the press, release and Update code use for repeating.
    /// </summary>
    struct PresetValue
    {
        public int value;
        public int previousValue;
        public float timeStamp;
        public int increament;

        /// <summary>
        /// True when the live value differs from the last loaded or saved one.
        /// </summary>
        public bool IsChanged(){
            return !(value == previousValue);
        }

        /// <summary>
        /// Adds the step and clamps the result to 0..100, so 100 with +1 stays 100 and 0 with -1
        /// stays 0. Because this is a struct, calling it through p[i].field changes the array
        /// element in place rather than a copy.
        /// </summary>
        public int UpdateValue()
        {
            value = value + increament;
            value = Mathf.Clamp(value, 0, 100);
            return value;
         }
    }

    /// <summary>
    /// One preset: the server id that Save sends back, plus its four speeds. It is stored in arrays
    /// and edited in place through p[i].
    /// </summary>
    struct Preset
    {
        public int id;
        public PresetValue rotationSpeed;
        public PresetValue leftRightSpeed;
        public PresetValue forwardBackwardSpeed;
        public PresetValue upDownSpeed;
    }

    /// <summary>
    /// Made non-interactable while the popup is open under gamepad control, and made interactable
    /// again when the popup closes.
    /// </summary>
    public CanvasGroup mainCanvasGroup;

    [SerializeField]
    GameObject presetsObject;
    [SerializeField]
    Text rotationSpeedText;
    [SerializeField]
    Text leftRightSpeedText;
    [SerializeField]
    Text upDownSpeedText;
    [SerializeField]
    Text forwardBackSpeedText;

    /// <summary>
    /// These labels show the defaults of the selected preset next to its live values.
    /// </summary>
    [SerializeField]
    Text rotationSpeedTextDefault;
    [SerializeField]
    Text leftRightSpeedTextDefault;
    [SerializeField]
    Text upDownSpeedTextDefault;
    [SerializeField]
    Text forwardBackSpeedTextDefault;

    /// <summary>
    /// The button images of the three presets; the highlight sprite marks the one that is selected.
    /// </summary>
    [SerializeField]
    Image p1Image;
    [SerializeField]
    Image p2Image;
    [SerializeField]
    Image p3Image;
    [SerializeField]
    Sprite presetNormal;
    [SerializeField]
    Sprite presetHighlight;

    /// <summary>
    /// The warning is shown when the main pilot closes with unsaved edits. Whether saveButton is
    /// interactable is the only unsaved-changes flag.
    /// </summary>
    [SerializeField]
    GameObject savePopup;
    [SerializeField]
    GameObject closeWarningPopup;
    [SerializeField]
    Button saveButton;
    [SerializeField]
    Button resetButton;
    [SerializeField]
    Button closeButton;
    [SerializeField]
    TabControl tabControl;
    [SerializeField]
    GameObject leftRightObject;
    [SerializeField]
    GameObject upDownObject;

    /// <summary>
    /// p holds the editable presets at indexes 0..2, and presetDefaults holds the reference values
    /// shown beside them.
    /// </summary>
    Preset[] p = new Preset[3];
    Preset[] presetDefaults = new Preset[3];

    /// <summary>
    /// presetSelected is the index that is edited and shown; presetNext is the requested index,
    /// which OpenNextPreset copies in. Both index p, so they must stay in 0..2: ReceiveState
    /// range-checks its input and the click handlers use constants.
    /// </summary>
    public int presetSelected = 0;
    public int presetNext = 0;
    /// <summary>
    /// The tab id most recently chosen, either here or by a remote client; it is included in every
    /// broadcast state.
    /// </summary>
    int currentTabSelected = 0;

    /// <summary>
    /// Only the main pilot can open the popup through the settings button, and other users lose
    /// Save and Reset. Saved presets are requested only outside robot mode and for non-observers,
    /// while defaults are requested in every case.
    /// </summary>
    private void Start()
    {
        if(DroneSettings.isMainPilot)
        {
            SettingsButton.OnClicked += OpenPresetsPopup;
        } else
        {            
            saveButton.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(false);
        }

        // The mission id is appended to the query, so the presets that load belong to the current
        // mission.
        if(!GameStateManager.IsRobotMode && !DroneSettings.isObserver)
            StartCoroutine(LoadPresets(DroneSettings.GetUrl("Presets", DroneSettings.passcodeStr + "&missionId=" + DroneSettings.missionData.missionId)));
        
        StartCoroutine(LoadPresetsDefaults(DroneSettings.GetUrl("PresetsDefaults", "")));

        tabControl.OnTabSelect += OnTabSelected;
        SmartfoxManager.OnPresetState += ReceiveState;

        presetsObject.SetActive(false);

        // In discovery mode the left-right and up-down rows are hidden.
        if (GameStateManager.IsDiscoveryMode && leftRightObject != null)
        {
            leftRightObject.SetActive(false);
            upDownObject.SetActive(false);
        }

    }

    /// <summary>
    /// Removes the handlers from the static events so that a destroyed instance is no longer
    /// called. In C#, removing a handler that was never added does nothing.
    /// </summary>
    void OnDestroy()
    {
        SettingsButton.OnClicked -= OpenPresetsPopup;
        SmartfoxManager.OnPresetState -= ReceiveState;
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// A tab change made locally is broadcast to other clients; observers never send.
    /// </summary>
    void OnTabSelected(int tabid)
    {
        if (DroneSettings.isObserver)
            return;

        currentTabSelected = tabid;

        SendState();
    }

    /// <summary>
    /// Applies a state message from another client: popup visibility, tab, selection, then all
    /// twelve values. These values go into value only, so previousValue and the Save button are
    /// left as they were.
    /// </summary>
    void ReceiveState(Sfs2X.Entities.Data.ISFSObject presetTab)
    {
        Debug.Log("ReceiveState");

        presetsObject.SetActive(presetTab.GetBool("state"));
        currentTabSelected = presetTab.GetInt("tab");

        tabControl.OnTabSelected(currentTabSelected);

        int receivedPreset = presetTab.GetInt("presetSelected");
        // A preset index outside 0..2 is ignored, and the previous presetNext is kept.
        if (receivedPreset >= 0 && receivedPreset < p.Length)
            presetNext = receivedPreset;

        // If any read throws, the loop stops there. Values already read are kept, the rest keep
        // their old values, and OpenNextPreset still runs.
        try
        {
            for (int i = 0; i < 3; i++)
            {
                p[i].rotationSpeed.value = presetTab.GetByte("pr" + i);
                p[i].leftRightSpeed.value = presetTab.GetByte("plr" + i);
                p[i].forwardBackwardSpeed.value = presetTab.GetByte("pfb" + i);
                p[i].upDownSpeed.value = presetTab.GetByte("pud" + i);
            }
        }
        catch(Exception)
        {
            
        }
            

        // Refreshes the highlight and labels so they show the selection and values just received.
        OpenNextPreset();
    }

    /// <summary>
    /// Broadcasts the whole state. The key names pr, plr, pfb and pud plus the preset index must
    /// match what ReceiveState reads, and the values travel as bytes.
    /// </summary>
    public void SendState()
    {
        if (DroneSettings.isObserver)
            return;

        var state = new Sfs2X.Entities.Data.SFSObject();

        state.PutBool("state", this.presetsObject.activeSelf);
        state.PutInt("tab", currentTabSelected);
        state.PutInt("presetSelected", presetSelected);

        for (int i = 0; i < 3; i++)
        {
            state.PutByte("pr" + i, (byte)p[i].rotationSpeed.value);
            state.PutByte("plr" + i, (byte)p[i].leftRightSpeed.value);
            state.PutByte("pfb" + i, (byte)p[i].forwardBackwardSpeed.value);
            state.PutByte("pud" + i, (byte)p[i].upDownSpeed.value);
        }

        SmartfoxManager.instance.SendPublicMessage("presetTab", state);
    }

    /// <summary>
    /// OpenNextPreset runs before SendState, so the broadcast carries the newly selected index.
    /// </summary>
    public void P1Clicked()
    {
        if (DroneSettings.isObserver)
            return;

        presetNext = 0;
        OpenNextPreset();
        SendState();
    }

    public void P2Clicked()
    {
        if (DroneSettings.isObserver)
            return;

        presetNext = 1;
        OpenNextPreset();
        SendState();
    }

    public void P3Clicked()
    {
        if (DroneSettings.isObserver)
            return;

        presetNext = 2;
        OpenNextPreset();
        SendState();
    }


    //=============Rotation Speed================

    public void RotationSpeedIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;

        // Pressing sets the step, and Update then applies it every 0.2 s until Release sets it
        // back to 0. timeStamp is not touched here, so if the last step was more than 0.2 s ago
        // the first repeat happens on the next frame.
        p[presetSelected].rotationSpeed.increament = 1;
    }

    public void RotationSpeedIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.increament = 0;
    }

    public void RotationSpeedDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.increament = -1;
    }

    public void RotationSpeedDecreaseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.increament = 0;
    }

    /// <summary>
    /// A single step: the step is set, applied once, then cleared so that Update does not repeat
    /// it; for example 50 becomes 51.
    /// </summary>
    public void RotationSpeedIncrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.increament = 1;
        RotationSpeedUpdate();
        p[presetSelected].rotationSpeed.increament = 0;
    }

    public void RotationSpeedDecrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.increament = -1;
        RotationSpeedUpdate();
        p[presetSelected].rotationSpeed.increament = 0;
    }

    /// <summary>
    /// Records the time for the hold-repeat check, applies the clamped step, shows the result,
    /// marks the preset unsaved by enabling Save and broadcasts. The other three *Update methods
    /// follow the same pattern.
    /// </summary>
    void RotationSpeedUpdate()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].rotationSpeed.timeStamp = Time.time;
        rotationSpeedText.text = p[presetSelected].rotationSpeed.UpdateValue().ToString();
        saveButton.interactable = true;

        SendState();
    }

    //=============LeftRight Speed================

    public void LeftRightSpeedIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;

        // Left-right speed uses the same press, release and single-step pattern as rotation.
        p[presetSelected].leftRightSpeed.increament = 1;
    }

    public void LeftRightSpeedIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.increament = 0;
    }

    public void LeftRightSpeedDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.increament = -1;
    }

    public void LeftRightSpeedDecreaseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.increament = 0;
    }

    public void LeftRightSpeedIncrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.increament = 1;
        LeftRightSpeedUpdate();
        p[presetSelected].leftRightSpeed.increament = 0;
    }

    public void LeftRightSpeedDecrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.increament = -1;
        LeftRightSpeedUpdate();
        p[presetSelected].leftRightSpeed.increament = 0;
    }

    void LeftRightSpeedUpdate()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].leftRightSpeed.timeStamp = Time.time;
        leftRightSpeedText.text = p[presetSelected].leftRightSpeed.UpdateValue().ToString();
        saveButton.interactable = true;

        SendState();
    }

    //=============ForwardBack Speed================
    public void ForwardBackSpeedIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;

        // Forward-backward speed uses the same press, release and single-step pattern as rotation.
        p[presetSelected].forwardBackwardSpeed.increament = 1;
    }

    public void ForwardBackSpeedIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    public void ForwardBackSpeedDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.increament = -1;
    }

    public void ForwardBackSpeedDecreaseRlease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    public void ForwardBackSpeedIncrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.increament = 1;
        ForwardBackSpeedUpdate();
        p[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    public void ForwardBackSpeedDecrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.increament = -1;
        ForwardBackSpeedUpdate();
        p[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    void ForwardBackSpeedUpdate()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].forwardBackwardSpeed.timeStamp = Time.time;
        forwardBackSpeedText.text = p[presetSelected].forwardBackwardSpeed.UpdateValue().ToString();
        saveButton.interactable = true;

        SendState();
    }


    //==============UpDown Speed================
    public void UpDownSpeedIncresePressed()
    {
        if (DroneSettings.isObserver)
            return;

        // Up-down speed uses the same press, release and single-step pattern as rotation.
        p[presetSelected].upDownSpeed.increament = 1;
    }

    public void UpDownSpeedIncreseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.increament = 0;
    }

    public void UpDownSpeedDecreasePressed()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.increament = -1;
        // Unlike the other press handlers, this one enables Save as soon as the button is pressed.
        saveButton.interactable = true;
    }

    public void UpDownSpeedDecreaseRelease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.increament = 0;
    }

    public void UpdownSpeedIncrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.increament = 1;
        UpdownSpeedUpdate();
        p[presetSelected].upDownSpeed.increament = 0;
    }

    public void UpdownSpeedDecrease()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.increament = -1;
        UpdownSpeedUpdate();
        p[presetSelected].upDownSpeed.increament = 0;
    }

    void UpdownSpeedUpdate()
    {
        if (DroneSettings.isObserver)
            return;

        p[presetSelected].upDownSpeed.timeStamp = Time.time;
        upDownSpeedText.text = p[presetSelected].upDownSpeed.UpdateValue().ToString();
        SendState();

        saveButton.interactable = true;
    }

    /// <summary>
    /// Hold-repeat for the selected preset: each value whose step is nonzero gets another step once
    /// more than 0.2 s has passed since its last one. That is about 5 steps a second, so holding
    /// from 0 takes roughly 20 s to reach 100. Observers skip this.
    /// </summary>
    void Update()
    {

        if (DroneSettings.isObserver)
            return;

        if (p[presetSelected].upDownSpeed.increament != 0 && (Time.time - p[presetSelected].upDownSpeed.timeStamp) > 0.2f)
        {
            UpdownSpeedUpdate();
        }

        if (p[presetSelected].rotationSpeed.increament != 0 && (Time.time - p[presetSelected].rotationSpeed.timeStamp) > 0.2f)
        {
            RotationSpeedUpdate();
        }

        if (p[presetSelected].leftRightSpeed.increament != 0 && (Time.time - p[presetSelected].leftRightSpeed.timeStamp) > 0.2f)
        {
            LeftRightSpeedUpdate();
        }

        if (p[presetSelected].forwardBackwardSpeed.increament != 0 && (Time.time - p[presetSelected].forwardBackwardSpeed.timeStamp) > 0.2f)
        {
            ForwardBackSpeedUpdate();
        }
    }


    /// <summary>
    /// Under gamepad control the main canvas is disabled so that input stays on the popup. The new
    /// visibility is broadcast.
    /// </summary>
    public void OpenPresetsPopup()
    {
        if(GameStateManager.IsGamePadActive && mainCanvasGroup != null)
            mainCanvasGroup.interactable = false;

        presetsObject.SetActive(true);
        SendState();
    }

    /// <summary>
    /// If the main pilot has unsaved edits, the warning is shown and the method returns, so the
    /// popup stays open and the canvas stays disabled. Otherwise the popup is hidden; only the main
    /// pilot broadcasts that.
    /// </summary>
    public void ClosePresetPopup()
    {
        if (DroneSettings.isMainPilot)
        {
            if (saveButton.interactable)
            {
                closeWarningPopup.SetActive(true);
                return;
            }
            else
            {
                presetsObject.SetActive(false);
                SendState();
            }
        }
        else
        {
            presetsObject.SetActive(false);
        }

        // Gives control back to the main canvas and puts gamepad focus on the settings button.
        if (GameStateManager.IsGamePadActive && mainCanvasGroup != null)
        {
            mainCanvasGroup.interactable = true;
            GameStateManager.instace.SelectGamePadButton(SettingsButton.settingsButtonObject);
        }
    }

    /// <summary>
    /// Clears all three highlights, copies presetNext into presetSelected, highlights the matching
    /// button and refreshes the labels.
    /// </summary>
    void OpenNextPreset()
    {
        p1Image.sprite = presetNormal;
        p2Image.sprite = presetNormal;
        p3Image.sprite = presetNormal;

        presetSelected = presetNext;

        switch (presetSelected)
        {
            case 0:
                p1Image.sprite = presetHighlight;
                break;
            case 1:
                p2Image.sprite = presetHighlight;
                break;
            case 2:
                p3Image.sprite = presetHighlight;
                break;
        }

        SetSelectedPresetText();
    }

    /// <summary>
    /// Reverts all three presets, not only the selected one, to their last loaded or saved values.
    /// It then turns the unsaved flag off and broadcasts.
    /// </summary>
    public void ResetSelectPreset()
    {
        for (int i = 0; i < 3; i++)
        {
            p[i].forwardBackwardSpeed.value = p[i].forwardBackwardSpeed.previousValue;
            p[i].upDownSpeed.value = p[i].upDownSpeed.previousValue;
            p[i].leftRightSpeed.value = p[i].leftRightSpeed.previousValue;
            p[i].rotationSpeed.value = p[i].rotationSpeed.previousValue;
        }

        SetSelectedPresetText();
        DisableSaveButton();
        SendState();
    }

    void DisableSaveButton()
    {
        saveButton.interactable = false;
    }

    /// <summary>
    /// Commits every live value as previousValue and builds an array of objects holding id and the
    /// four speeds, then posts it. Save is disabled straight away, without waiting for the request
    /// to finish.
    /// </summary>
    public void SaveSelectPresets()
    {
        JSONObject allPreset = new JSONObject(JSONObject.Type.ARRAY);

        for (int i = 0; i < 3; i++)
        {

            p[i].forwardBackwardSpeed.previousValue = p[i].forwardBackwardSpeed.value;
            p[i].upDownSpeed.previousValue = p[i].upDownSpeed.value;
            p[i].leftRightSpeed.previousValue = p[i].leftRightSpeed.value;
            p[i].rotationSpeed.previousValue = p[i].rotationSpeed.value;

            JSONObject preset = new JSONObject();
            preset.AddField("id", p[i].id);
            preset.AddField("forward_backward_speed", p[i].forwardBackwardSpeed.value);
            preset.AddField("up_down_speed", p[i].upDownSpeed.value);
            preset.AddField("left_right_speed", p[i].leftRightSpeed.value);
            preset.AddField("rotation_speed", p[i].rotationSpeed.value);

            allPreset.Add(preset);
        }

        StartCoroutine(Post(DroneSettings.GetUrl("PresetSave", ""), allPreset.ToString()));

        DisableSaveButton();
    }

    /// <summary>
    /// Sends the JSON as a raw UTF-8 body with a JSON content type and only logs the response code.
    /// A failed request does not bring the unsaved state back.
    /// </summary>
    IEnumerator Post(string url, string bodyJsonString)
    {

        Debug.Log(bodyJsonString);

        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
        request.uploadHandler = (UploadHandler)new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.SendWebRequest();

        Debug.Log("Status Code: " + request.responseCode);
    }

    /// <summary>
    /// Shows the selected preset's live values beside its defaults. It is called after loading,
    /// after a selection change and after a reset.
    /// </summary>
    void SetSelectedPresetText()
    {
        leftRightSpeedText.text = p[presetSelected].leftRightSpeed.value.ToString();
        upDownSpeedText.text = p[presetSelected].upDownSpeed.value.ToString();
        forwardBackSpeedText.text = p[presetSelected].forwardBackwardSpeed.value.ToString();
        rotationSpeedText.text = p[presetSelected].rotationSpeed.value.ToString();

        leftRightSpeedTextDefault.text = presetDefaults[presetSelected].leftRightSpeed.value.ToString();
        upDownSpeedTextDefault.text = presetDefaults[presetSelected].upDownSpeed.value.ToString();
        forwardBackSpeedTextDefault.text = presetDefaults[presetSelected].forwardBackwardSpeed.value.ToString();
        rotationSpeedTextDefault.text = presetDefaults[presetSelected].rotationSpeed.value.ToString();
    }

    /// <summary>
    /// Expects an "info" array of at least three objects with numeric fields, and casting the float
    /// .n truncates it. On a network or HTTP error only a log is written, and the defaults keep
    /// their zero struct values.
    /// </summary>
    IEnumerator LoadPresetsDefaults(string url)
    {
        using (UnityWebRequest myWWW = UnityWebRequest.Get(url))
        {
            yield return myWWW.SendWebRequest();
            
            if ((myWWW.isNetworkError || myWWW.isHttpError)){
                Debug.Log("Error loading presets defaults");
            }
            else
            {
                JSONObject allPreset = new JSONObject(myWWW.downloadHandler.text);

                for (int i = 0; i < 3; i++)
                {
                    presetDefaults[i].forwardBackwardSpeed.value = (int)allPreset["info"][i]["forward_backward_speed"].n;
                    presetDefaults[i].upDownSpeed.value = (int)allPreset["info"][i]["up_down_speed"].n;
                    presetDefaults[i].leftRightSpeed.value = (int)allPreset["info"][i]["left_right_speed"].n;
                    presetDefaults[i].rotationSpeed.value = (int)allPreset["info"][i]["rotation_speed"].n;
                    presetDefaults[i].id = (int)allPreset["info"][i]["id"].n;
                }

                SetSelectedPresetText();
            }
        }
    }

    /// <summary>
    /// On success both value and previousValue are set, so the loaded presets count as saved, and
    /// the ids kept here are sent back by Save. On error nothing changes.
    /// </summary>
    IEnumerator LoadPresets(string url)
    {
        WWW myWWW = new WWW(url);
        yield return myWWW;

        Debug.Log("mission " + url);

        if (string.IsNullOrEmpty(myWWW.error))
        {
            JSONObject allPreset = new JSONObject(myWWW.text);

            for (int i = 0; i < 3; i++)
            {
                p[i].forwardBackwardSpeed.previousValue = p[i].forwardBackwardSpeed.value = (int)allPreset["info"][i]["forward_backward_speed"].n;
                p[i].upDownSpeed.previousValue = p[i].upDownSpeed.value = (int)allPreset["info"][i]["up_down_speed"].n;
                p[i].leftRightSpeed.previousValue = p[i].leftRightSpeed.value = (int)allPreset["info"][i]["left_right_speed"].n;
                p[i].rotationSpeed.previousValue = p[i].rotationSpeed.value = (int)allPreset["info"][i]["rotation_speed"].n;
                p[i].id = (int)allPreset["info"][i]["id"].n;
            }

            SetSelectedPresetText();
            DisableSaveButton();
        }

    }

    /// <summary>
    /// Closes only the warning and returns gamepad focus to the close button; the popup stays open
    /// with its edits.
    /// </summary>
    public void ClosePopupCancel()
    {
        closeWarningPopup.SetActive(false);

        GameStateManager.instace.SelectGamePadButton(closeButton.gameObject);
    }

    /// <summary>
    /// Hides the popup and throws away the edits. ResetSelectPreset also broadcasts the state,
    /// which is now hidden, before control goes back to the main canvas.
    /// </summary>
    public void ClosePopupCloseAnyWay()
    {
        closeWarningPopup.SetActive(false);
        presetsObject.SetActive(false);
        ResetSelectPreset();

        if (GameStateManager.IsGamePadActive && mainCanvasGroup != null)
        {
            mainCanvasGroup.interactable = true;
            GameStateManager.instace.SelectGamePadButton(SettingsButton.settingsButtonObject);
        }
    }
}
