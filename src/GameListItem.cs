/*
 * Holds the button, label and room id for one entry in a room list.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameListItem:MonoBehaviour
{

    public Button button;
    public Text nameLabel;
    public int roomId;
}
