/*
 * Lists scheduled missions fetched over HTTP whenever the panel is enabled. OnEnable starts the
 * download and moves gamepad focus to the close button. The coroutine clears earlier rows and
 * requests the ScheduleLoader URL; if the JSON reply's success field is 1, it creates one
 * ScheduleItem row per info entry. Closing hides the panel and hands focus to an optional
 * highlight object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Runtime.ConstrainedExecution;

public class ScheduleLoader : MonoBehaviour
{
    List<GameObject> items = new List<GameObject>();
    [SerializeField]
    GameObject scheduleItemPrefab;

    [SerializeField]
    Transform contentParent;

    [SerializeField]
    Sprite activeSprite;

    [SerializeField]
    GameObject closeGamepadHighlight;

    [SerializeField]
    GameObject closeButtonObject;

    private void OnEnable()
    {
        StartCoroutine(LoadActiveMissions());
        GameStateManager.instace.SelectGamePadButton(closeButtonObject);
    }

    public void OnCloseClicked()
    {
        this.gameObject.SetActive(false);
        // When no highlight object is set, the gamepad selection is left unchanged.
        if (closeGamepadHighlight != null)
        {
            GameStateManager.instace.SelectGamePadButton(closeGamepadHighlight);
        }
    }
    private IEnumerator LoadActiveMissions()
    {
        // Rows from the previous opening are destroyed first, so reopening the panel does not
        // duplicate them.
        foreach (GameObject g in items)
        {
            Destroy(g);
        }
        items.Clear();

        using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("ScheduleLoader", "")))
        {
            yield return uwr.SendWebRequest();

            // On failure only a log line is written, and the list stays empty.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Error loading active missions");
            }
            else
            {
                var jsondata = new JSONObject(uwr.downloadHandler.text);

                if (jsondata["success"].n == 1)
                {
                    for (int i = 0; i < jsondata["info"].Count; i++)
                    {
                        JSONObject item = jsondata["info"][i];
                        var go = Instantiate(scheduleItemPrefab, contentParent);
                        var scheduleItem = go.GetComponent<ScheduleItem>();
                        scheduleItem.modeText.text = item["scheduled_mode"].str;
                        scheduleItem.dateText.text = item["scheduled_date"].str;
                        scheduleItem.timeText.text = item["scheduled_time"].str;
                        // Any status other than SCHEDULED swaps in the active sprite and resizes
                        // the icon to fit it.
                        if (item["scheduled_status"].str != "SCHEDULED")
                        {
                            scheduleItem.iconImage.sprite = activeSprite;
                            scheduleItem.iconImage.SetNativeSize();
                        }
                        items.Add(go);
                    }
                }
            }
        }
    }
}
/// <summary>
/// Holds references to one row's text fields and icon, which the loader fills.
/// </summary>
public class ScheduleItem : MonoBehaviour
{
    public TMP_Text modeText;
    public TMP_Text dateText;
    public TMP_Text timeText;
    public Image iconImage;

}
