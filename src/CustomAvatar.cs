using UnityEngine;

/// <summary>
/// Root of an avatar model shown in a cockpit seat for a crew member.
/// </summary>
public class CustomAvatar : MonoBehaviour
{
}
