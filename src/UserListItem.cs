/*
 * Holds the Text label that UserList fills with each user's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserListItem : MonoBehaviour
{
    public Text userName;
}
