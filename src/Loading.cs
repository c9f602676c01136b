/*
 * Runs the startup screen. It loads stored settings and shows the terms and privacy window until
 * the user has agreed once. About three seconds after start it switches to the loading scene, but
 * not while the settings popup is open. The agreement is kept in player preferences, so later
 * launches skip the window. If a private server was chosen, its address replaces the drone host
 * and base URL before the scene changes.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sfs2X.Entities.Data;
using Network;
using UnityEngine.Networking;

public class Loading : MonoBehaviour
{
    [SerializeField]
    private GameObject settingsPopup;

    [SerializeField]
    private GameObject TC_PrivacypolicyWindow;

    public static float timeStamp;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("start");
        // The three-second delay in Update counts from this time, measured in Time.time seconds.
        timeStamp=Time.time;

        LocalDataStore.Instance.Load();
       

        tc=PlayerPrefs.GetInt(privacypolicyTag, 0);   
        if(tc==1) TC_PrivacypolicyWindow.SetActive(false);
        else TC_PrivacypolicyWindow.SetActive(true);
        
        
        Debug.Log("start end");
    }
    private string privacypolicyTag="pv";
    // Update is called once per frame

    private int tc;
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.I))
        {
            settingsPopup.SetActive(true);
        }

        if(XRManager.Instance.GetLeftUp(XRManager.Button.Menu))
        {
            settingsPopup.SetActive(true);
        }

        if(settingsPopup.activeSelf)return;

        if(tc==1 && ( Time.time-timeStamp)>3 )
        {
           
            LoadNext();
        }
    }

    public void AgreeAndContinue()
    {
         TC_PrivacypolicyWindow.SetActive(false);
         PlayerPrefs.SetInt(privacypolicyTag, 1);
         PlayerPrefs.Save();
         tc=1;
    }

    public void NotAgreeAndExit()
    {
        Application.Quit();
    }

     public static void LoadNext()
    {
        Debug.Log("load  next");
         // A value of 1 marks a private server choice, and its address is used for both the host
         // and an http base URL with a trailing slash.
         if(ServerSettingsPopup.privateServerSelected==1)
        {
            DroneSettings.host=ServerSettingsPopup.serverip;
            DroneSettings.baseUrl="http://"+ServerSettingsPopup.serverip+"/";
        }
        ServerLocationSettings.Instance.Load();
        SceneManager.LoadScene("LoadingScene");
        Debug.Log("load  next 1");
    }
    
}
