using MissileBehaviours.Enums;
using UnityEngine;

namespace MissileBehaviours.Triggers
{
    /// <summary>
    /// Base class for all trigger scripts.
    /// </summary>
    public abstract class TriggerBase : MonoBehaviour
    {
        [SerializeField]
        [Tooltip(
            "Wether or not this script should be removed once the trigger fired. Note that this only happens when the trigger actually triggered another script. It will not be destroyed if no other script is listening."
        )]
        bool destroyWhenFired;

        [SerializeField]
        [Tooltip(
            "The minimum amount of time, in seconds, that need to pass before this trigger can fire."
        )]
        float initialTime;

        /// <summary>
        /// Seconds since the first Update, advanced only by base.Update.
        /// </summary>
        float lifeTime;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MissileBehaviours.Triggers.TriggerBase"/> is destroyed when fired.
        /// </summary>
        /// <value><c>true</c> if destroyed; otherwise, <c>false</c>.</value>
        public bool DestroyWhenFired
        {
            get
            {
                return destroyWhenFired;
            }
            set
            {
                destroyWhenFired = value;
            }
        }


        /// <summary>
        /// The Fired event is triggered when this trigger fires.
        /// </summary>
        public event System.EventHandler Fired;

        /// <summary>
        /// Subclasses must call this first. Because the lifeTime check is strict, even with
        /// initialTime 0 nothing fires before one frame has been added.
        /// </summary>
        internal virtual void Update()
        {
            lifeTime += Time.deltaTime;
        }

        internal void FireTrigger(object sender, System.EventArgs e)
        {
            // With no subscribers, nothing happens and the component is not destroyed.
            if (Fired != null && lifeTime > initialTime)
            {
                Fired(sender, e);
                if (destroyWhenFired)
                {
                    // Removes only this component; the GameObject stays.
                    Destroy(this);
                }
            }
        }
    }
}
