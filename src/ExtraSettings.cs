/*
 * Manages extra flight settings (image category, hover time, return-home time and return-home
 * altitude) in free-flight mode. They are synced the same way as the boundary settings. Timing
 * dropdowns index into static tables, while the category dropdown is filled from a list downloaded
 * from the server and kept in the static categoryData. Changes enable Save and broadcast indices
 * as extrasettingsSync. OnSave sends the real values as extrasettings and, if a category was
 * picked, uploads it with a separate request. OnRoomVarUpdate maps stored room values back to
 * indices and runs again once the category list arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ExtraSettings : MonoBehaviour
{
    /// <summary>
    /// Seconds options used by both the hover-time and the return-home-time dropdowns.
    /// </summary>
    private static int[] returnhomeseconds = { 10, 20, 30, 40, 50, 60, 90, 120, 150, 180 };
    private static int[] returnHomealtlist = { 100, 150, 200, 250, 300, 350, 400 };

	public BoundaryDropDown imageCategoryDropdown;
    public BoundaryDropDown hoverTimeDropdown;
    public BoundaryDropDown returnHomeTimeDropdown;
    public BoundaryDropDown returnHomeAltitudeDropdown;
    public Button saveButton;

    int selectedcategory;
    int da;
    /// <summary>
    /// Downloaded category list, kept static so a later instance can reuse it. It is cleared in
    /// OnDestroy and on an unsuccessful response. The order of its info array defines the category
    /// dropdown's indices.
    /// </summary>
    public static JSONObject categoryData;
    /// <summary>
    /// Set when the user picks a category. OnSave uploads the choice only while this is set.
    /// </summary>
    bool imageCatChanged;
    /// <summary>
    /// Counts failed fetch attempts across restarts. It is never reset, so fetching stops after
    /// three failures in this instance's life.
    /// </summary>
    int retryCount;

    // Use this for initialization
    void Start()
    {
        // Outside free-flight mode nothing is set up, and OnDestroy skips the matching
        // unsubscribe.
        if (GameStateManager.IsFreeFlightMode) {
            AddOptionToDropdown(hoverTimeDropdown, returnhomeseconds, " s");
            AddOptionToDropdown(returnHomeTimeDropdown, returnhomeseconds, " s");
            AddOptionToDropdown(returnHomeAltitudeDropdown, returnHomealtlist, " ft");

            hoverTimeDropdown.OnValueChanged += this.OnValueChange;
            returnHomeTimeDropdown.OnValueChanged += this.OnValueChange;
            returnHomeAltitudeDropdown.OnValueChanged += this.OnValueChange;

            SmartfoxManager.OnExtraSettingsUpdate += this.OnRoomVarUpdate;
            SmartfoxPublicMessages.OnExtraSettingsSync += UpdateSFSObjectIndex;
            

            // Reuses a list already in memory, otherwise fetches one. Either path ends in
            // LoadImageCataory, which applies the stored category.
            if (categoryData != null ) {
                LoadImageCataory();
            }
            else {
                StartCoroutine(GetImageCategoryList());
            }
            // Applies the stored timing values now. The category part can only be applied once a
            // list exists.
            OnRoomVarUpdate();
        }
    }

    private void OnDestroy()
    {
        if (GameStateManager.IsFreeFlightMode)
        {
            SmartfoxManager.OnExtraSettingsUpdate -= this.OnRoomVarUpdate;
            SmartfoxPublicMessages.OnExtraSettingsSync -= UpdateSFSObjectIndex;
        }

        // Clearing the static list makes the next instance fetch it again.
        categoryData = null;
    }

    void AddOptionToDropdown(BoundaryDropDown dropdown, int[] array, string suffix) {
        List<string> temp = new List<string>(array.Length);
        for (int i = 0; i < array.Length; i++) {
			temp.Add(array[i].ToString() + suffix);
        }
        dropdown.SetList(temp);
    }

    /// <summary>
    /// Each failure, whether a network or HTTP error or a success value other than 1, waits 5
    /// seconds and then starts a fresh coroutine while retryCount is below 3. Failures one and two
    /// retry and the third stops, so at most three requests are made.
    /// </summary>
    IEnumerator GetImageCategoryList () 
	{
        string url = DroneSettings.GetUrl ("ImageCategory" , DroneSettings.leftPilotId.ToString ());

		using (UnityWebRequest uwr = UnityWebRequest.Get(url))
		{
			yield return uwr.SendWebRequest();
		    if (uwr.isNetworkError || uwr.isHttpError) 
            {
				Debug.Log("Error loading tImageCategory List");
                yield return new WaitForSeconds(5);
                retryCount++;

                if (retryCount < 3) {
                    StartCoroutine(GetImageCategoryList());
                }
            }
            else 
            {
                string response = uwr.downloadHandler.text;

                Debug.Log("image category  json " + response);

                categoryData = new JSONObject(response);
                // The body must carry success equal to 1. Otherwise the parsed data is discarded
                // so the rest of the class treats the list as not loaded.
                if(categoryData["success"].n == 1) {
                    LoadImageCataory();
                }
                else {
                    categoryData = null;
                    yield return new WaitForSeconds(5);
                    retryCount++;
                    
                    if (retryCount < 3) {
                        StartCoroutine(GetImageCategoryList());
                    }
                }
            }
        }
    }

    void LoadImageCataory() {

        // Builds display names in info order, so dropdown index i corresponds to info[i] and its
        // id.
        List<string> temp = new List<string>(categoryData["info"].Count);
        for (int i = 0; i < categoryData["info"].Count; i++) {
            string name = categoryData["info"][i]["catName"].str;
            temp.Add(name);
            imageCategoryDropdown.SetList(temp);
        }
        // Category changes are tracked only once a list has been loaded.
        imageCategoryDropdown.OnValueChanged += OnImageCatChanged;
        // Runs the room update again so the stored category id can now be matched to an index.
        OnRoomVarUpdate();
    }

    IEnumerator ImageCatUpload () {

        Debug.Log("ImageCatUpload");

        if (categoryData != null) {
            // Sends the selected category's id as pilotCatId. The response is not read.
            string id = categoryData["info"][imageCategoryDropdown.Value]["id"].str;
            string url = DroneSettings.GetUrl ("ImageCatUpload" , DroneSettings.pilotId.ToString() + "&pilotCatId=" + id );

            using (UnityWebRequest uwr = UnityWebRequest.Get(url))
            {
                yield return uwr.SendWebRequest();
            }
        }
    }

    void OnValueChange() {
        saveButton.interactable = true;
        SmartfoxManager.instance.SendPublicMessage("extrasettingsSync", GetSFSObjectIndex());
    }

    void OnImageCatChanged() {
        imageCatChanged = true;
        OnValueChange();
    }

    public void OnSave() {
        Debug.Log("On save");
        SmartfoxManager.instance.SendPublicMessage("extrasettings", GetSFSObjectValue());
        // The flag is cleared before the upload starts, so a later save without a new pick sends
        // no upload.
        if (imageCatChanged) {
            imageCatChanged = false;
            StartCoroutine(ImageCatUpload());
        }
    }


    /// <summary>
    /// Builds the saved values: the category id plus seconds and altitude looked up in the tables
    /// by index.
    /// </summary>
    private ISFSObject GetSFSObjectValue() {
        ISFSObject sfso = new SFSObject();
        int id = 0;
        if (categoryData != null) {
            // TryParse leaves id at 0 when the id string is not a number.
            int.TryParse(categoryData["info"][imageCategoryDropdown.Value]["id"].str, out id);
        }
        else if (SmartfoxManager.extraSettingsSFSO != null) {
            // Without a loaded list, the stored category is kept.
            id = SmartfoxManager.extraSettingsSFSO.GetInt("cat");
        }

        sfso.PutInt("cat", id);
        // Hover time reads from returnhomeseconds, the same table its dropdown was filled from.
        sfso.PutInt("dh", returnhomeseconds[hoverTimeDropdown.Value]);
        sfso.PutInt("dr", returnhomeseconds[returnHomeTimeDropdown.Value]);
        sfso.PutInt("ra", returnHomealtlist[returnHomeAltitudeDropdown.Value]);
        return sfso;
    }

    private ISFSObject GetSFSObjectIndex()
    {
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("cati", imageCategoryDropdown.Value);
        sfso.PutInt("dhi", hoverTimeDropdown.Value);
        sfso.PutInt("dri", returnHomeTimeDropdown.Value);
        sfso.PutInt("rai", returnHomeAltitudeDropdown.Value);
        return sfso;
    }


    private static bool IsIndexInRange(int index, int length)
    {
        return index >= 0 && index < length;
    }

    private void UpdateSFSObjectIndex(ISFSObject sfso)
    {
        // All three timing indices must be in range or the whole message is dropped. The category
        // index is checked separately below.
        if (!IsIndexInRange(sfso.GetInt("dhi"), returnhomeseconds.Length) ||
            !IsIndexInRange(sfso.GetInt("dri"), returnhomeseconds.Length) ||
            !IsIndexInRange(sfso.GetInt("rai"), returnHomealtlist.Length))
        {
            return;
        }
        // The category index is applied only when a list is loaded and the index fits it. The
        // timing values are applied either way.
        if (categoryData != null && IsIndexInRange(sfso.GetInt("cati"), categoryData["info"].Count)) {
            this.imageCategoryDropdown.Value = sfso.GetInt("cati");
        }
        this.hoverTimeDropdown.Value = sfso.GetInt("dhi");
        this.returnHomeTimeDropdown.Value = sfso.GetInt("dri");
        this.returnHomeAltitudeDropdown.Value = sfso.GetInt("rai");
    }

    void OnRoomVarUpdate() {
        Debug.Log("Extra settings Room var update");
        if (SmartfoxManager.extraSettingsSFSO != null) {
            // The stored category id is turned into text so it can be compared with the string ids
            // in the list.
            string id = SmartfoxManager.extraSettingsSFSO.GetInt("cat").ToString();
            int dh = Array.IndexOf(returnhomeseconds, SmartfoxManager.extraSettingsSFSO.GetInt("dh"));
            int dr = Array.IndexOf(returnhomeseconds, SmartfoxManager.extraSettingsSFSO.GetInt("dr"));
            int ra = Array.IndexOf(returnHomealtlist, SmartfoxManager.extraSettingsSFSO.GetInt("ra"));

            this.hoverTimeDropdown.Value = dh;
            this.returnHomeTimeDropdown.Value = dr;
            this.returnHomeAltitudeDropdown.Value = ra;

            if (categoryData != null) {
                // Linear search for the entry whose id matches. If none matches, the category
                // selection is left unchanged.
                for (int i = 0; i < categoryData["info"].Count; i++) {
                    if (id == categoryData["info"][i]["id"].str) {
                        this.imageCategoryDropdown.Value = i;
                        break;
                    }
                }
            }
        }
    }
}
