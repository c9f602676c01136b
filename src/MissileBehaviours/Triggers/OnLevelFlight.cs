/*
 * Fires on every frame in which the object's pitch lies within marginOfError degrees of
 * horizontal.
 */
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    public class OnLevelFlight : TriggerBase
    {
        [SerializeField]
        [Tooltip("The margin of error in degrees.")]
        float marginOfError = 1f;

        /// <summary>
        /// Gets or sets the margin of error.
        /// </summary>
        /// <value>The margin of error.</value>
        public float MarginOfError
        {
            get
            {
                return marginOfError;
            }
            set
            {
                marginOfError = value;
            }
        }

        
        internal override void Update()
        {
            base.Update();

            // eulerAngles reports pitch in the 0 to 360 range, so a pitch of -0.5 degrees reads as
            // 359.5; with margin 1 the second range catches it, while the first catches 0.5.
            var xRot = transform.rotation.eulerAngles.x;
            if ((xRot < marginOfError && xRot > -marginOfError) || (xRot > 360f - marginOfError && xRot < 360f + marginOfError))
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }
        
    }
}
