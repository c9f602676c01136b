/*
 * Fetches the video stream list for the current room after login, unless it is already loaded, and
 * keeps it in a static field that all readers share. Requests that fail, and replies whose success
 * value is not 1, are retried every five seconds until one succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Sfs2X.Entities.Data;
using Sfs2X.Core;

public class VideoStreamsList : MonoBehaviour
{
    public static JSONObject streams;
    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onLogin+=OnLogin;
    }
   
    void OnDestroy()
    {
        SmartfoxManager.onLogin-=OnLogin;
    }

    void OnLogin()
    {
        // streams is static, so it survives scene reloads and later logins reuse the data already
        // received.
        if(streams==null)
        StartCoroutine(LoadStreamData());
    }

    IEnumerator LoadStreamData() 
    {
        string url;

        url=DroneSettings.GetUrl("VideoStreams", DroneSettings.roomID.ToString()??"");

        
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Error");
                yield return new WaitForSeconds(5);
                // The retry runs as a new coroutine while this one ends and disposes of its
                // request.
                StartCoroutine(LoadStreamData());
            }
            else 
            {
                JSONObject jsonData=new JSONObject(uwr.downloadHandler.text);
                int success = (int)jsonData["success"].n;
                Debug.Log("success "+success);

                if(success==1)
                {
                    streams=jsonData["info"];
                }
                else
                {
                    yield return new WaitForSeconds(5);
                    StartCoroutine(LoadStreamData());
                }
            }
        }
        yield return null;
    }
}
