/*
 * Holds the UI references of one last-race row, which LastRaceDisplay fills.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LastRaceItem : MonoBehaviour
{
    public TMP_Text rank;
    public Image avatar;
    public TMP_Text nickName;
    public TMP_Text rings;
    public TMP_Text time;
}
