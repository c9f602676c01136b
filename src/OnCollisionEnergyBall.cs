using MissileBehaviours.Triggers;
using System;
using UnityEngine;

/// <summary>
/// Fires its trigger when colliding with any object. This event is usually called by missile and will be handled by other objects,
/// for example to spawn a particle effect.
/// </summary>
public class OnCollisionEnergyBall : TriggerBase
{
    public AudioClip ballExplosionclip;

    [SerializeField, Tooltip("Additionally to the physics settings, this trigger can ignore collision on certain layers.")]
    private LayerMask collisionMask;

    public LayerMask CollisionMask
    {
        get
        {
            return collisionMask;
        }

        set
        {
            collisionMask = value;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Continues only when the other object's layer bit is set in collisionMask.
        if (collisionMask == (collisionMask | (1 << collision.gameObject.layer)))
        {
            FireTrigger(this, EventArgs.Empty);
            SoundManager.instance.PlayExplosion(ballExplosionclip,transform.position);
            // Only the main pilot's client reports the 0.2 shield change, keyed by the name of the
            // hit collider.
            if(DroneSettings.isMainPilot)
            {
                RacingController.instance.UpdateShield(collision.collider.name , .2f);
            }
            
        }
    }
}
