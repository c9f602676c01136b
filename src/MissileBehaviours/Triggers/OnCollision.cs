/*
 * Fires its trigger when this object's collider hits anything on a layer included in
 * collisionMask, on top of whatever the physics layer matrix already allows.
 */
using MissileBehaviours.Controller;
using UnityEngine;
using UnityEngine.Events;


namespace MissileBehaviours.Triggers
{
    public class OnCollision : TriggerBase
    {

        [SerializeField]
        [Tooltip("Additionally to the physics settings, this trigger can ignore collision on certain layers.")]
        LayerMask collisionMask;

        /// <summary>
        /// Gets or sets the collision mask.
        /// </summary>
        /// <value>The collision mask.</value>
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

        void OnCollisionEnter(Collision collision)
        {
            // Tests the layer's bit in the mask: layer 8 gives 256, and the AND equals 256 only if
            // bit 8 is set, so an empty mask never fires.
            if (((1 << collision.gameObject.layer) & collisionMask) == 1 << collision.gameObject.layer)
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }
    }
}
