using UnityEngine;

/// <summary>
/// The pointing line drawn from a remote crew member's avatar hand; hidden for privacy in gunner
/// mode.
/// </summary>
public class RemoteAvatarLine : MonoBehaviour
{
}
