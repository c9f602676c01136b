/*
 * Counts frame time since the component started updating and fires once the count reaches time;
 * with repeat it restarts from zero after each firing, otherwise it keeps firing on every later
 * frame.
 */
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    public class OnTime : TriggerBase
    {
        [SerializeField]
        [Tooltip(
            "The time after which the trigger fires."
        )]
        float time = 10f;

        [SerializeField]
        [Tooltip(
            "Wether or not the timer should start over once it fired. Note that this will not work if DestroyWhenFired is true."
        )]
        bool repeat;

        float elapsedTime;

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>The time.</value>
        public float TheTime
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:MissileBehaviours.Triggers.OnTime"/> repeat.
        /// </summary>
        /// <value><c>true</c> if repeat; otherwise, <c>false</c>.</value>
        public bool Repeat
        {
            get
            {
                return repeat;
            }
            set
            {
                repeat = value;
            }
        }
        

        internal override void Update()
        {
            base.Update();

            elapsedTime += Time.deltaTime;

            // Example: time 10 with 0.02 s frames reaches the limit on the 500th frame; with
            // repeat, any overshoot past 10 is discarded, so intervals run slightly long.
            if (elapsedTime >= time)
            {
                if (repeat)
                {
                    // The reset happens before FireTrigger, so a firing suppressed by initialTime
                    // or by missing listeners still restarts the timer.
                    elapsedTime = 0f;
                }
                FireTrigger(this, System.EventArgs.Empty);
            }
        }        
    }
}
