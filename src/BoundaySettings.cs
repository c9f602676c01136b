/*
 * Lets users pick boundary limits (takeoff altitude, min and max altitude, boundary width, map
 * scale) from dropdowns and keeps them in step across clients. Each dropdown's Value is an index
 * into a static option table. Any change enables Save and broadcasts the indices as
 * boundarysettingsSync, which peers apply through UpdateSFSObjectIndex. OnSave sends the real
 * values as boundarysettings, and when the stored room values change, OnRoomVarUpdate maps them
 * back to indices. Handlers are subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.UI;

public class BoundaySettings : MonoBehaviour
{

    /// <summary>
    /// Option tables, one per dropdown: the dropdown index selects the entry at that position.
    /// Peers send only indices, so every client must share this exact order.
    /// </summary>
    private static float[] mapscale = { 1f, 1.25f, 1.5f, 2.0f, 5.0f, 10.0f };
    private static int[] bounarywidth = { 100, 250,500,750, 1000, 2500, 5000, 10000, 15000, 15000, 20000, 25000 };
    private static int[] takeoffaltlist = { 50, 75, 100, 125, 150, 175, 200 };
    private static int[] minaltlist = { -200, -175, -150, -125, -100, -75, -50, -25, 0, 25, 50, 75, 100, 125, 150, 175, 200 };
    private static int[] maxaltlist = { 100, 125,150,175, 200, 225, 250,300,325,350,375,400, 500, 600, 700,800, 900 };


    public BoundaryDropDown takeOffDropdown;
    public BoundaryDropDown minAltitudeDropdown;
    public BoundaryDropDown maxAltitudeDropdown;
    public BoundaryDropDown boundaryWidthDropdown;
    public BoundaryDropDown mapScaleDropdown;
    public Button saveButton;

    /// <summary>
    /// Takeoff index restored when a new takeoff choice falls outside the current min-max band. It
    /// is set only from the room values in OnRoomVarUpdate.
    /// </summary>
    int prevTakeoffIndex;

    // Use this for initialization
    void Start()
    {
        // Map scales are shown as plain numbers, without the ft suffix that AddOptionToDropdown
        // gives the other lists.
        List<string> temp = new List<string>(mapscale.Length);
        for (int i = 0; i < mapscale.Length; i++)
        {
            temp.Add(mapscale[i].ToString());
        }
        this.mapScaleDropdown.SetList(temp);

        AddOptionToDropdown(takeOffDropdown , takeoffaltlist);
        AddOptionToDropdown(minAltitudeDropdown , minaltlist);
        AddOptionToDropdown(maxAltitudeDropdown , maxaltlist);
        AddOptionToDropdown(boundaryWidthDropdown , bounarywidth);

        // Takeoff has its own handler so it can be checked against the altitude band before
        // anything is broadcast.
        takeOffDropdown.OnValueChanged += OnTakeoffValueChanged;
        mapScaleDropdown.OnValueChanged += OnValueChange;
        minAltitudeDropdown.OnValueChanged += OnValueChange;
        maxAltitudeDropdown.OnValueChanged += OnValueChange;
        boundaryWidthDropdown.OnValueChanged += OnValueChange;

        SmartfoxManager.OnBoundarySettingsUpdate += this.OnRoomVarUpdate;
        SmartfoxPublicMessages.OnBoundarySettingsSync += UpdateSFSObjectIndex;

        // Applies any room values already stored, so the dropdowns start from them instead of
        // waiting for the next update.
        OnRoomVarUpdate();
    }

    private void OnDestroy()
    {
        SmartfoxManager.OnBoundarySettingsUpdate -= this.OnRoomVarUpdate;
        SmartfoxPublicMessages.OnBoundarySettingsSync -= UpdateSFSObjectIndex;
    }

    void OnEnable()
    {
      }

    void AddOptionToDropdown(BoundaryDropDown dropdown, int[] array) {
        List<string> temp = new List<string>(array.Length);
        for (int i = 0; i < array.Length; i++) {
           temp.Add(array[i].ToString() + " ft");
        }
        dropdown.SetList(temp);
    }

    void OnTakeoffValueChanged() {
        // Takeoff must lie within the selected band, bounds included. With min index 8 (0 ft) and
        // max index 0 (100 ft), takeoff 50 is accepted. With min index 12 (100 ft), takeoff 50 is
        // reverted.
        int takeoffalt = takeoffaltlist[takeOffDropdown.Value];
        if (takeoffalt >= minaltlist[minAltitudeDropdown.Value] && takeoffalt <= maxaltlist[maxAltitudeDropdown.Value]) {
            OnValueChange();
        } else {
            takeOffDropdown.Value = prevTakeoffIndex;
        }
    }

    void OnValueChange() {
        // Any change enables Save and sends only the raw indices to other clients. The real values
        // go out only from OnSave.
        saveButton.interactable = true;
        SmartfoxManager.instance.SendPublicMessage("boundarysettingsSync", GetSFSObjectIndex());
    }

    public void OnSave() {
        Debug.Log("On save");
        SmartfoxManager.instance.SendPublicMessage("boundarysettings", GetSFSObjectValue());
    }


    /// <summary>
    /// Converts the selected indices into real values for the save message. Map scale goes out as a
    /// double.
    /// </summary>
    private ISFSObject GetSFSObjectValue() {
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("wd", bounarywidth[boundaryWidthDropdown.Value]);
        sfso.PutInt("maxa", maxaltlist[maxAltitudeDropdown.Value]);
        sfso.PutInt("mina", minaltlist[minAltitudeDropdown.Value]);
        sfso.PutInt("ta", takeoffaltlist[takeOffDropdown.Value]);
        sfso.PutDouble("ms", mapscale[mapScaleDropdown.Value]);
        return sfso;
    }

    /// <summary>
    /// Index snapshot for live sync. Receivers look these up in their own copies of the same
    /// tables.
    /// </summary>
    private ISFSObject GetSFSObjectIndex()
    { 
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("wdi", boundaryWidthDropdown.Value);
        sfso.PutInt("maxai", maxAltitudeDropdown.Value);
        sfso.PutInt("minai", minAltitudeDropdown.Value);
        sfso.PutInt("tai", takeOffDropdown.Value);
        sfso.PutInt("msi", mapScaleDropdown.Value);
        return sfso;
    }


    private static bool IsIndexInRange(int index, int length)
    {
        return index >= 0 && index < length;
    }

    /// <summary>
    /// All or nothing: if any of the five indices falls outside its table, the whole message is
    /// ignored, so no dropdown is left half-updated.
    /// </summary>
    private void UpdateSFSObjectIndex(ISFSObject sfso)
    {
        if (!IsIndexInRange(sfso.GetInt("wdi"), bounarywidth.Length) ||
            !IsIndexInRange(sfso.GetInt("maxai"), maxaltlist.Length) ||
            !IsIndexInRange(sfso.GetInt("minai"), minaltlist.Length) ||
            !IsIndexInRange(sfso.GetInt("tai"), takeoffaltlist.Length) ||
            !IsIndexInRange(sfso.GetInt("msi"), mapscale.Length))
        {
            return;
        }
        this.boundaryWidthDropdown.Value = sfso.GetInt("wdi");
        this.maxAltitudeDropdown.Value = sfso.GetInt("maxai");
        this.minAltitudeDropdown.Value = sfso.GetInt("minai");
        this.takeOffDropdown.Value = sfso.GetInt("tai");
        this.mapScaleDropdown.Value = sfso.GetInt("msi");
    }

    void OnRoomVarUpdate() {
        Debug.Log("Boundary Room var update");
        if (SmartfoxManager.boundarySFSO != null) {
            // Maps stored values back to indices by exact match. For example, wd 750 gives index
            // 3.
            int bw = Array.IndexOf(bounarywidth,SmartfoxManager.boundarySFSO.GetInt("wd"));
            int maxAlt = Array.IndexOf(maxaltlist, SmartfoxManager.boundarySFSO.GetInt("maxa"));
            int minAlt =  Array.IndexOf(minaltlist, SmartfoxManager.boundarySFSO.GetInt("mina"));
            int takeoff = Array.IndexOf(takeoffaltlist, SmartfoxManager.boundarySFSO.GetInt("ta"));
            // Map scale is stored as a double and cast to float to match the float table. Values
            // such as 1.25 and 1.5 convert exactly.
            int mapScale = Array.IndexOf(mapscale, (float)SmartfoxManager.boundarySFSO.GetDouble("ms"));

            this.takeOffDropdown.Value = takeoff;
            this.mapScaleDropdown.Value = mapScale;
            this.minAltitudeDropdown.Value = minAlt;
            this.maxAltitudeDropdown.Value = maxAlt;
            this.boundaryWidthDropdown.Value = bw;
            // Records the stored takeoff index as the fallback used by OnTakeoffValueChanged.
            this.prevTakeoffIndex = takeoff;
        }

    }
}
