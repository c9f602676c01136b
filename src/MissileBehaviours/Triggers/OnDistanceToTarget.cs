/*
 * Fires on every frame in which the missile's target lies within distance of this object, reading
 * the target from the MissileController required on the same object; with no target assigned, or
 * after it is destroyed, it does nothing.
 */
using MissileBehaviours.Controller;
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    [RequireComponent(typeof(MissileController))]
    public class OnDistanceToTarget : TriggerBase
    {
        [SerializeField]
        [Tooltip("The distance to the target at which the trigger fires.")]
        float distance = 2000f;

        MissileController controller;


        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>The distance.</value>
        public float Distance
        {
            get
            {
                return this.distance;
            }
            set
            {
                distance = value;
            }
        }


        void Awake()
        {
            controller = GetComponent<MissileController>();
        }

        internal override void Update()
        {
            // Must run first: it advances the lifetime that FireTrigger compares against
            // initialTime.
            base.Update();

            if (!controller.Target)
            {
                return;
            }

            if (Vector3.Distance(transform.position, controller.Target.position) <= distance)
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }        
    }
}
