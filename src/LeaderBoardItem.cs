/*
 * Holds the UI references of one leaderboard row, which LoadLeaderBoard fills from the leaderboard
 * JSON.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LeaderBoardItem : MonoBehaviour
{
    public TMP_Text rank;
    public Image avatar;
    public TMP_Text nickName;
    public TMP_Text time;
    public TMP_Text score;
    public TMP_Text date;
    public TMP_Text status;
}
