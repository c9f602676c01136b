/*
 * Keeps a missile pointed along its own velocity so it arcs like a falling projectile. Each
 * physics step it reads lifetime, remaining fuel and velocity from the required MissileController
 * on the same object and hands back a look rotation; with activeOnceFuelGone set it stays idle
 * until fuel reaches zero.
 */
using MissileBehaviours.Enums;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace MissileBehaviours.Controller
{
    [RequireComponent(typeof(MissileController))]
    public class BallisticGuidance : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("If true, the guidance will only activate if the missile is out of fuel.")]
        bool activeOnceFuelGone = true;

        [SerializeField]
        [Tooltip("The time, in seconds, after which the guidance is activated")]
        float guidanceDelay;

        MissileController controller;


        void Awake()
        {
            controller = GetComponent<MissileController>();
        }

        void FixedUpdate()
        {
            // Both bounds must pass, so with guidanceDelay 0 the missile still waits until its
            // lifetime exceeds 0.1 s.
            if (guidanceDelay < controller.LifeTime && controller.LifeTime > .1f)
            {
                if (activeOnceFuelGone)
                {
                    if (controller.FuelRemaining <= 0f)
                    {
                        controller.Rotate(Quaternion.LookRotation(controller.Velocity.normalized));
                    }
                    else
                    {
                        return;
                    }
                }
                controller.Rotate(Quaternion.LookRotation(controller.Velocity.normalized));
            }
        }
    }
}
