using UnityEngine;

/// <summary>
/// A live weapon in the AR scene, such as an energy ball. It leaves ClientARObjectManager's list
/// when it is destroyed, so the radar stops showing it.
/// </summary>
public class Weapon : MonoBehaviour
{
    void OnDestroy()
    {
        if (ClientARObjectManager.instance != null)
        {
            ClientARObjectManager.instance.RemoveEnergyBall(this);
        }
    }
}
