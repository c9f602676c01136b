/*
 * Holds the UI references of one pilot-history row filled by LoadLeaderBoard.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LeaderBoardPilotItem : MonoBehaviour
{
    public TMP_Text date;
    public TMP_Text time;
    public TMP_Text race;
    public TMP_Text score;
}
