using UnityEngine;

/// <summary>
/// Root of an avatar model shown in a cockpit seat for a crew member, with the parts that follow
/// the crew member's head and hands.
/// </summary>
public class CustomAvatar : MonoBehaviour
{
    public Transform head;
    public Transform handRight;
    public Transform handLeft;
}
