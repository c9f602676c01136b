/*
 * Fires its trigger on every frame in which this object's world-space height is at or above the
 * configured height, not just on the frame it crosses it.
 */
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    public class OnHeight : TriggerBase
    {
        [SerializeField]
        [Tooltip(
            "The height at which the trigger fires."
        )]
        float height = 2000f;

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }


        internal override void Update()
        {
            // Advances the base lifetime so the initialTime gate in FireTrigger can open.
            base.Update();

            if (this.transform.position.y >= height)
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }

        
    }
}
