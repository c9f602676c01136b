using UnityEngine;

/// <summary>
/// A live weapon in the AR scene: a missile, laser or flare shot, or an energy ball. A hit on
/// something damageable takes the weapon's damage points (weapon settings, by type) off its
/// health; only the main pilot's client applies it, as with energy balls, so that a shot shown on
/// every client counts once. The weapon is gone after a hit. It leaves ClientARObjectManager's
/// list when it is destroyed, so the radar stops showing it.
/// </summary>
public class Weapon : MonoBehaviour
{
    public WeaponType type;

    void OnCollisionEnter(Collision collision)
    {
        IDamageable target = collision.collider.GetComponentInParent<IDamageable>();
        if (target != null && DroneSettings.isMainPilot)
        {
            target.TakeDamage(-ClientARObjectManager.instance.GetWeaponSettings(type).max_damage_points);
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (ClientARObjectManager.instance != null)
        {
            ClientARObjectManager.instance.RemoveEnergyBall(this);
        }
    }
}
