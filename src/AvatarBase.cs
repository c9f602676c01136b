/*
 * Stores the latest awakened AvatarBase in a static Instance field.
 */
using UnityEngine;

public class AvatarBase : MonoBehaviour
{
    public static AvatarBase Instance;
    void Awake()
    {
        Instance = this;
    }
}
