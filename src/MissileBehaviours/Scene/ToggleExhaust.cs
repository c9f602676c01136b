/*
 * Drives the exhaust particle rate from the MissileController found on this object or a parent:
 * while it accelerates, emission per distance equals the throttle, otherwise zero. With no
 * controller the rate stays at its initial zero.
 */
using MissileBehaviours.Controller;
using UnityEngine;


namespace MissileBehaviours.Scene
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ToggleExhaust : MonoBehaviour
    {

        ParticleSystem exhaust;

        MissileController controller;

        ParticleSystem.EmissionModule emission;
        ParticleSystem.MinMaxCurve rate;

        void Awake()
        {
            emission = GetComponent<ParticleSystem>().emission;
            rate = new ParticleSystem.MinMaxCurve(0);
            controller = GetComponentInParent<MissileController>();
        }

        void Update()
        {
            if (controller)
            {
                if (controller.IsAccelerating)
                {
                    rate.constantMax = controller.Throttle;
                }
                else
                {
                    rate.constantMax = 0;
                }
            }
            // EmissionModule is a handle to the live particle system, so assigning through this
            // copy takes effect.
            emission.rateOverDistance = rate;
        }
    }
}
