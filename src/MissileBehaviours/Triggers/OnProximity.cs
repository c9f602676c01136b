/*
 * Fires on every frame in which any collider on the layers in collisionMask overlaps a sphere of
 * radius proximityDistance around this object.
 */
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    public class OnProximity : TriggerBase
    {
        [SerializeField]
        [Tooltip("The layers to consider for the proximity check.")]
        LayerMask collisionMask;

        [SerializeField]
        [Tooltip("The maximum distance to an object before the trigger fires.")]
        float proximityDistance;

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


        internal override void Update()
        {
            base.Update();

            // An empty mask matches no layer, so nothing is found and the trigger never fires; any
            // nonempty result, even a single collider, fires it.
            if (Physics.OverlapSphere(transform.position, proximityDistance, collisionMask).Length != 0)
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }
        
    }
}
