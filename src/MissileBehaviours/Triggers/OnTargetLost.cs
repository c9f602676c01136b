/*
 * Fires on every frame in which the required MissileController has no target, whether none was
 * assigned or the target object was destroyed, since Unity's bool check treats destroyed objects
 * as false.
 */
using UnityEngine;


namespace MissileBehaviours.Triggers
{
    [RequireComponent(typeof(MissileBehaviours.Controller.MissileController))]
    public class OnTargetLost : TriggerBase
    {
        MissileBehaviours.Controller.MissileController controller;

        void Awake()
        {
            controller = GetComponent<MissileBehaviours.Controller.MissileController>();
        }

        internal override void Update()
        {
            base.Update();

            if (!controller.Target)
            {
                FireTrigger(this, System.EventArgs.Empty);
            }
        }
    }
}
