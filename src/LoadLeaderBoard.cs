/*
 * Runs the race-mode results screen with three panels: the last race, the mission leaderboard and
 * the pilot's own history, the latter two each with an all list and a recent list. Once the game
 * mode is known, it starts four HTTP loads, each of which rebuilds its list from the info array. A
 * load retries up to a shared limit when the request fails or the JSON lacks success 1. Panel
 * choices made by a non-observer are encoded as an integer state and broadcast as a LeaderState
 * public message. OnReceiveState applies such a state to the toggles and panels, so other clients
 * show the same view.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadLeaderBoard : MonoBehaviour
{
    public GameObject leaderBoard, leaderBoardPilot, LastRaceObject;
    public Toggle leaderBoardToggle, leaderBoardPilotToggle, lastRaceToggle;
    //leaderboard
    public Transform leaderBoardParent;
    public Transform leaderBoardRecentParent;
    public Toggle leaderBoardAll;
    public Toggle leaderBoardRecent;
    public GameObject leaderBoardItemPrefab;
    public GameObject leaderBoardItemCollectionPrefab;
    public GameObject headerLeaderboard, headerLeaderboardCollection;

    //leaderboard pilot
    public Sprite[]  AvatarSprites;
    public Transform leaderBoardPilotParent;
    public Transform leaderBoardPilotRecentParent;
    public Toggle leaderBoardPilotAll;
    public Toggle leaderBoardPilotRecent;
    public GameObject leaderBoardPilotItemPrefab;

    /// <summary>
    /// Failure counters: one shared by both leaderboard lists and one by both pilot lists. They are
    /// never reset, so each pair gets at most four retries in total.
    /// </summary>
    int loadCount;
    int loadCountPilot;
    private bool isBoardsLoading;
    void Start()
    {
        // Outside race mode the component switches its own object off and skips all loading and
        // subscriptions.
        if (!GameStateManager.IsRaceMode)
        {
            gameObject.SetActive(false);
            return;
        }
        // Last race is the panel shown first.
        lastRaceToggle.isOn = true;
        SmartfoxManager.onLeftUserUpdate += OnLeftUserLogin;
        StartCoroutine(LoabBoards());

        SmartfoxManager.instance.onLeaderBoardStatus += OnReceiveState;
    }
    void OnLeftUserLogin(int userID, string name, int avatarId)
    {
        if (!DroneSettings.isMainPilot)
        {
            StartCoroutine(LoabBoards());
        }
    }
    IEnumerator LoabBoards()
    {
        // Waits frame by frame until the game mode is set, because LoadBoard picks its header and
        // row prefab by the mode.
        while (GameStateManager.gameMode == "")
        {
            yield return null;
        }
        StartCoroutine(LoadLeaderBoards());
        // The recent lists use the same endpoint with "&recent" appended to the query argument.
        StartCoroutine(LoadBoardPilot(DroneSettings.GetUrl("LeaderboardPilot", DroneSettings.passcodeStr ?? ""), leaderBoardPilotParent));
        StartCoroutine(LoadBoardPilot(DroneSettings.GetUrl("LeaderboardPilot", DroneSettings.passcodeStr + "&recent"), leaderBoardPilotRecentParent));
    }
    private void OnDestroy()
    {
        SmartfoxManager.instance.onLeaderBoardStatus -= OnReceiveState;
        SmartfoxManager.onLeftUserUpdate -= OnLeftUserLogin;
    }

    IEnumerator LoadLeaderBoards()
    {
        isBoardsLoading = true;
        while (true)
        {
            // Leaderboard URLs need the mission id, so loading waits until mission data exists
            // with a nonzero id. The pilot lists, keyed by passcode, start without waiting.
            if (DroneSettings.missionData != null && DroneSettings.missionData.missionId != 0)
                break;
            yield return null;
        }

        StartCoroutine(LoadBoard(DroneSettings.GetUrl("Leaderboard", DroneSettings.missionData.missionId.ToString() ?? ""), leaderBoardParent));
        StartCoroutine(LoadBoard(DroneSettings.GetUrl("Leaderboard", DroneSettings.missionData.missionId + "&recent"), leaderBoardRecentParent));
    }
    public void SendLeaderBoardState()
    {
        // Maps the toggles onto one code. The main leaderboard gives 0 for all or 1 for recent,
        // the pilot board gives 2 or 3, and anything else, the last-race panel, gives 5. The -1
        // start value is always replaced.
        int state = -1;
        if (leaderBoardToggle.isOn)
        {
            if (leaderBoardAll.isOn)
            {
                state = 0;
            }
            else
            {
                state = 1;
            }
        }
        else if (leaderBoardPilotToggle.isOn)
        {
            if (leaderBoardPilotAll.isOn)
            {
                state = 2;
            }
            else
            {
                state = 3;
            }
        }
        else
        {
            state = 5;
        }

        ISFSObject sfso = new SFSObject();
        sfso.PutInt("state", state);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("LeaderState", sfso));
        //0 - leaderboard all
        //1 - leaderboard recent
        //2 - leaderboard pilot all
        //3 - leaderbaord pilot recent
    }
    public void OnReceiveState(ISFSObject sfso)
    {
        int state = sfso.GetInt("state");

        // Last race is hidden first, so each branch below only needs to reveal its own panel.
        LastRaceObject.SetActive(false);

        // 5 shows only the last-race panel. Every code other than 0, 1 and 5 falls into the pilot
        // branch, where 2 means the all list and any other value the recent list.
        if (state == 5)
        {
            lastRaceToggle.isOn = true;
            LastRaceObject.SetActive(true);
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(false);
            return;
        }

        if (state == 0 || state == 1)
        {
            leaderBoardToggle.isOn = true;
            leaderBoard.SetActive(true);
            leaderBoardPilot.SetActive(false);
            if (state == 0)
            {
                leaderBoardAll.isOn = true;
                leaderBoardParent.gameObject.SetActive(true);
                leaderBoardRecentParent.gameObject.SetActive(false);
            }
            else
            {
                leaderBoardParent.gameObject.SetActive(false);
                leaderBoardRecentParent.gameObject.SetActive(true);
                leaderBoardRecent.isOn = true;
            }
        }
        else
        {
            leaderBoardPilotToggle.isOn = true;
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(true);
            if (state == 2)
            {
                leaderBoardPilotParent.gameObject.SetActive(true);
                leaderBoardPilotRecentParent.gameObject.SetActive(false);
                leaderBoardPilotAll.isOn = true;
            }
            else
            {
                leaderBoardPilotParent.gameObject.SetActive(false);
                leaderBoardPilotRecentParent.gameObject.SetActive(true);
                leaderBoardPilotRecent.isOn = true;
            }
        }
    }
    public void OnBoardChange()
    {
        // Observers return at once, so these handlers never switch panels or broadcast a
        // LeaderState for them; their view changes only through OnReceiveState.
        if (DroneSettings.isObserver)
            return;
        if (lastRaceToggle.isOn)
        {
            LastRaceObject.SetActive(true);
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(false);
        }
        else if (leaderBoardToggle.isOn)
        {
            leaderBoard.SetActive(true);
            leaderBoardPilot.SetActive(false);
            LastRaceObject.SetActive(false);
        }
        else
        {
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(true);
            LastRaceObject.SetActive(false);
        }
        // Broadcasting after the local change lets other clients mirror this view.
        SendLeaderBoardState();
    }
    public void OnLeaderBoardChange()
    {
        if (DroneSettings.isObserver)
            return;
        if (leaderBoardAll.isOn)
        {
            leaderBoardParent.gameObject.SetActive(true);
            leaderBoardRecentParent.gameObject.SetActive(false);
        }
        else
        {
            leaderBoardParent.gameObject.SetActive(false);
            leaderBoardRecentParent.gameObject.SetActive(true);
        }
        SendLeaderBoardState();
    }
    public void OnLeaderBoardPilotChange()
    {
        if (DroneSettings.isObserver)
            return;
        if (leaderBoardPilotAll.isOn)
        {
            leaderBoardPilotParent.gameObject.SetActive(true);
            leaderBoardPilotRecentParent.gameObject.SetActive(false);
        }
        else
        {
            leaderBoardPilotParent.gameObject.SetActive(false);
            leaderBoardPilotRecentParent.gameObject.SetActive(true);
        }
        SendLeaderBoardState();
    }
    /// <summary>
    /// Rebuilds one leaderboard list from url. The header and row prefab follow the mode:
    /// collection mode shows items collected plus a COMPLETE or PARTIAL status, other modes show
    /// the shield score. Each row's avatar value must be a valid index into AvatarSprites.
    /// </summary>
    IEnumerator LoadBoard(string url, Transform listParent)
    {
        WWW myWWW = new WWW(url);
        yield return myWWW;
        Debug.Log("mission " + url);
        // Clearing once the answer is in keeps a retry or a reload that overlaps another from
        // adding duplicate rows.
        foreach (Transform n in listParent)
        {
            GameObject.Destroy(n.gameObject);
        }

        if (string.IsNullOrEmpty(myWWW.error))
        {
            JSONObject obj = new JSONObject(myWWW.text);

            GameObject prefab;
            if (GameStateManager.gameMode == GameStateManager.CollectionMode)
            {
                headerLeaderboard.SetActive(false);
                headerLeaderboardCollection.SetActive(true);
                prefab = leaderBoardItemCollectionPrefab;
            }
            else
            {
                headerLeaderboard.SetActive(true);
                headerLeaderboardCollection.SetActive(false);
                prefab = leaderBoardItemPrefab;
            }
            if (obj["success"].n == 1)
            {
                for (int i = 0; i < obj["info"].Count; i++)
                {
                    GameObject newObj = Instantiate(prefab) as GameObject;
                    LeaderBoardItem item = newObj.GetComponent<LeaderBoardItem>();
                    item.date.text = obj["info"][i]["date"].str ?? "";
                    item.rank.text = obj["info"][i]["rank"].n.ToString() ?? "";
                    item.nickName.text = obj["info"][i]["nickName"].str;
                    item.avatar.sprite = AvatarSprites[(int)obj["info"][i]["avatar"].n];

                    // Seconds become m:ss: 75 gives "1:15".
                    int time = (int)obj["info"][i]["duration"].n;
                    int minutes = time / 60;
                    int sec = time % 60;

                    item.time.text = string.Format("{0:0}:{1:00}", minutes, sec);
                    newObj.transform.SetParent(listParent, false);
                    
                    
                    if(GameStateManager.gameMode == GameStateManager.CollectionMode)
                    {
                        item.score.text = obj["info"][i]["items_collected"].n.ToString() ?? "";
                        if((int)obj["info"][i]["raceSuccess"].n == 1)
                        {
                            item.status.text = "COMPLETE";
                        }
                        else
                        {
                            item.status.text = "PARTIAL";
                            // Only partial runs get a colour; complete runs keep the prefab's
                            // colour.
                            item.status.color = Color.yellow;
                        }
                    }
                    else
                    {
                        item.score.text = obj["info"][i]["shield_score"].n.ToString() ?? "";
                    }
                }
            }
            else
            {
                // Retry: a new coroutine repeats the same request at once and this one ends.
                // Example: three failures on the all list and one on the recent list bring
                // loadCount to 4. The next failure on either makes it 5, and no more retries
                // start.
                loadCount++;
                if (loadCount < 5)
                {
                    StartCoroutine(LoadBoard(url, listParent));
                    yield break;
                }
            }
        }
        else
        {
            // A request error counts against the same limit as a failed success flag.
            loadCount++;
            if (loadCount < 5)
            {
                StartCoroutine(LoadBoard(url, listParent));
                yield break;
            }
        }
    }


    /// <summary>
    /// Same pattern as LoadBoard for the pilot's history rows, with its own retry counter.
    /// </summary>
    IEnumerator LoadBoardPilot(string url, Transform listParent)
    {
        WWW myWWW = new WWW(url);
        yield return myWWW;
        Debug.Log("mission " + url);
        foreach (Transform n in listParent)
        {
            GameObject.Destroy(n.gameObject);
        }

        if (string.IsNullOrEmpty(myWWW.error))
        {
            JSONObject obj = new JSONObject(myWWW.text);
            if (obj["success"].n == 1)
            {
                for (int i = 0; i < obj["info"].Count; i++)
                {
                    GameObject newObj = Instantiate(leaderBoardPilotItemPrefab) as GameObject;
                    LeaderBoardPilotItem item = newObj.GetComponent<LeaderBoardPilotItem>();
                    item.date.text = obj["info"][i]["date"].str ?? "";
                    
                    int time = (int)obj["info"][i]["duration"].n;
                    int minutes = time / 60;
                    int sec = time % 60;

                    // A raceSuccess of 2 shows "-:--" in place of the time; any other value shows
                    // m:ss.
                    if((int)obj["info"][i]["raceSuccess"].n == 2)
                    {
                        item.time.text = "-:--";
                    }
                    else
                    {
                        item.time.text = string.Format("{0:0}:{1:00}", minutes, sec);
                    }

                    item.race.text = obj["info"][i]["raceName"].str ?? "";
                    item.score.text = obj["info"][i]["shieldScore"].n.ToString() ?? "";

                    newObj.transform.SetParent(listParent, false);
                }
            }
            else
            {
                loadCountPilot++;
                if (loadCountPilot < 5)
                {
                    StartCoroutine(LoadBoardPilot(url, listParent));
                    yield break;
                }
            }
        }
        else
        {
            loadCountPilot++;
            if (loadCountPilot < 5)
            {
                StartCoroutine(LoadBoardPilot(url, listParent));
                yield break;
            }
        }
    }
}
