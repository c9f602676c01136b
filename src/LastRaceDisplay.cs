/*
 * Fills a list with the results of the last race for the current mission, fetched as JSON from the
 * LastRace URL built from the passcode and mission id. The request runs on Start, and again
 * whenever the left-seat user changes on a client that is not the main pilot. Each load removes
 * the old rows and instantiates one LastRaceItem row per entry of the info array.
 */
using Sfs2X.Entities.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LastRaceDisplay : MonoBehaviour
{
    [SerializeField] GameObject LastRaceItemPrefab;
    [SerializeField] Transform listParent;
    void Start()
    {
        SmartfoxManager.onLeftUserUpdate += OnLeftUserLogin;
        StartCoroutine(LoadLastRace());
    }
    private void OnDestroy()
    {
        SmartfoxManager.onLeftUserUpdate -= OnLeftUserLogin;
    }
    void OnLeftUserLogin(int userID, string name, int avatarId)
    {
        if (!DroneSettings.isMainPilot)
        {
            StartCoroutine(LoadLastRace());
        }
    }

    IEnumerator LoadLastRace()
    {
        WWW myWWW = new WWW(DroneSettings.GetUrl("LastRace", DroneSettings.passcode + "&missionId=" + DroneSettings.missionData.missionId));
        yield return myWWW;

        // Old rows are cleared once the answer is in, so reloads that overlap never duplicate
        // entries.
        foreach (Transform n in listParent)
        {
            GameObject.Destroy(n.gameObject);
        }

        // On a request error, or a success value other than 1, the list stays empty and no retry
        // is made.
        if (string.IsNullOrEmpty(myWWW.error))
        {
            JSONObject obj = new JSONObject(myWWW.text);
            if (obj["success"].n == 1)
            {
                for (int i = 0; i < obj["info"].Count; i++)
                {
                    GameObject newObj = Instantiate(LastRaceItemPrefab) as GameObject;
                    LastRaceItem item = newObj.GetComponent<LastRaceItem>();

                    // Duration is whole seconds shown as m:ss: 125 gives 2 minutes and 5 seconds,
                    // "2:05". Rank is the position in the returned array plus one, so the server's
                    // order sets the ranking.
                    int time = (int)obj["info"][i]["duration"].n;
                    int minutes = time / 60;
                    int sec = time % 60;

                    item.time.text = string.Format("{0:0}:{1:00}", minutes, sec);
                    item.rank.text = (i + 1).ToString() ?? "";
                    item.nickName.text = obj["info"][i]["pilotName"].str;
                    item.rings.text = obj["info"][i]["ringsCollected"].n.ToString() ?? "";
                    newObj.transform.SetParent(listParent, false);
                }
            }
        }
    }
}
