/*
 * Shows room seat statistics taken from "cockpitSeatsCount" network messages: crew, observers,
 * unmuted voices and raised hands. The listener is added in Start and removed in OnDestroy.
 */
using Network;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;

public class HandRaiseCounts : MonoBehaviour
{
    // Start is called before the first frame update
    [SerializeField]
    private TMP_Text crewCountText;
    [SerializeField]
    private TMP_Text observerCountText;

    [SerializeField]
    private TMP_Text activeVoiceCountText;

    [SerializeField]
    private TMP_Text handRaiseCountText;


    void Start()
    {
        NetworkManager.Instance.AddMessageListener("cockpitSeatsCount", OnCockpitSeatsUpdate);
    }

    private void OnDestroy()
    {
        NetworkManager.Instance.RemoveMessageListener("cockpitSeatsCount", OnCockpitSeatsUpdate);
    }

    private void OnCockpitSeatsUpdate(BaseEvent evt)
    {
        var the_data = (SFSObject)evt.Params["data"];

        int privateCount = 0;

        // Pilot and copilot envoys
        if (the_data.ContainsKey("privateCrewCnt")) {
            privateCount = the_data.GetInt("privateCrewCnt");
        }

        // The crew total adds the optional private count. For example, crewCnt 5 plus
        // privateCrewCnt 2 shows 7, and when the key is absent 0 is added.
        crewCountText.text = (the_data.GetInt("crewCnt") + privateCount).ToString();
        observerCountText.text = the_data.GetInt("observerCnt").ToString();
        activeVoiceCountText.text = the_data.GetInt("unmutedCnt").ToString();
        handRaiseCountText.text = the_data.GetInt("handRaiseCnt").ToString();
    }
}
