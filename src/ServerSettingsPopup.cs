/*
 * Edits the private server address and whether a private server is used. Start loads both settings
 * from PlayerPrefs into static fields and the form, and opens the popup if private was selected.
 * Save writes them back and closes the popup after 0.3 seconds. Close updates the statics for this
 * session only, and Test sends a GET to the typed address and logs the result.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ServerSettingsPopup : MonoBehaviour
{
    [SerializeField]
    TMP_InputField inputField;

    [SerializeField]
    Toggle privateToggle;

    [SerializeField]
    GameObject popupObject;

    /// <summary>
    /// Holds 0 or 1 and mirrors the prs_selected key in PlayerPrefs; being static, it is shared
    /// across instances.
    /// </summary>
    public static int privateServerSelected = 0;

    Sfs2X.SmartFox sfs;

    public static string serverip;

    // Start is called before the first frame update
    void Start()
    {
        privateServerSelected = PlayerPrefs.GetInt("prs_selected", 0);
        serverip = PlayerPrefs.GetString("serverip", "127.0.0.1");
        inputField.text = serverip;
        Debug.Log($"{gameObject.activeSelf.ToString()}privateServerSelected {privateServerSelected.ToString()}");
        if (privateServerSelected == 1)
        {
            privateToggle.isOn = true;
            popupObject.SetActive(true);
            StartCoroutine(SetValue());
        }
    }

    /// <summary>
    /// Sets the toggle on again at the end of the frame, after the popup has been activated in
    /// Start.
    /// </summary>
    private IEnumerator SetValue()
    {
        yield return new WaitForEndOfFrame();
        privateToggle.isOn = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SaveClicked()
    {
        Debug.Log("savestarted");
        serverip = inputField.text;
        privateServerSelected = privateToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("prs_selected", privateServerSelected);
        PlayerPrefs.SetString("serverip", serverip);
        PlayerPrefs.Save();
        Debug.Log("saved");
        StartCoroutine(DisableMenu());
    }

    private IEnumerator DisableMenu()
    {
        yield return new WaitForSeconds(0.3f);
        popupObject.SetActive(false);
    }

    public void CloseClicked()
    {
        // Unlike SaveClicked, this writes nothing to PlayerPrefs, so the next Start reloads the
        // saved values.
        privateServerSelected = privateToggle.isOn ? 1 : 0;
        serverip = inputField.text;
        popupObject.SetActive(false);
    }

    public void TestClicked()
    {
        StartCoroutine(ServerCheck());
    }

    private IEnumerator ServerCheck()
    {
        string url = "http://" + inputField.text + "/";

        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Server Error");
            }
            else
            {
                string text = uwr.downloadHandler.text;
                Debug.Log("string " + text);
            }
        }
    }

    public void ResetClicked()
    {
        inputField.text = "";
    }
}
