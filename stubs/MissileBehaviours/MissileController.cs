// Stand-in for the MissileBehaviours asset's MissileBehaviours.Controller.MissileController: a missile that burns fuel for thrust, turns toward its Target, and flies under the drag, mass and gravity of its Rigidbody.
using MissileBehaviours.Enums;
using UnityEngine;

namespace MissileBehaviours.Controller
{
    public class MissileController : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Thrust force while fuel lasts.")]
        float force = 100f;

        [SerializeField]
        [Tooltip("Seconds of burn at full throttle.")]
        float fuel = 5f;

        [SerializeField]
        [Tooltip("How fast, in degrees per second, the missile can turn.")]
        float turnRate = 120f;

        [SerializeField]
        float throttle = 1f;

        [SerializeField]
        Transform target;

        Rigidbody body;
        Vector3 velocity;
        float lifeTime;
        float fuelUsed;
        MissileStage stage = MissileStage.Boost;

        static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>Thrust force, applied along the nose while fuel remains.</summary>
        public float Force
        {
            get { return force; }
            set { force = value; }
        }

        /// <summary>What the missile steers toward; null flies unguided.</summary>
        public Transform Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>Seconds since launch.</summary>
        public float LifeTime
        {
            get { return lifeTime; }
        }

        /// <summary>Seconds of burn left at the current throttle.</summary>
        public float FuelRemaining
        {
            get { return Mathf.Max(0f, fuel - fuelUsed); }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
        }

        public bool IsAccelerating
        {
            get { return stage == MissileStage.Boost && force > 0f && throttle > 0f; }
        }

        public float Throttle
        {
            get { return throttle; }
        }

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        /// <summary>Turns the nose toward a rotation, no faster than the turn rate allows in one step.</summary>
        public void Rotate(Quaternion rotation)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, turnRate * Time.deltaTime);
        }

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return;
            }
            lifeTime += dt;

            float mass = body != null ? Mathf.Max(body.mass, 0.0001f) : 1f;
            float drag = body != null ? Mathf.Max(body.drag, 0f) : 0f;
            bool gravity = body != null && body.useGravity;

            // Steering: the nose turns toward the target and the flight path turns with it (the
            // body's lift), keeping the speed.
            if (target)
            {
                Vector3 toTarget = target.position - transform.position;
                if (toTarget.sqrMagnitude > 1e-6f)
                {
                    Rotate(Quaternion.LookRotation(toTarget));
                    float speed = velocity.magnitude;
                    if (speed > 0f)
                    {
                        velocity = Vector3.RotateTowards(velocity, toTarget, turnRate * Mathf.Deg2Rad * dt, 0f).normalized * speed;
                    }
                }
            }

            Vector3 acceleration = Vector3.zero;
            if (stage == MissileStage.Boost)
            {
                if (FuelRemaining > 0f && force > 0f && throttle > 0f)
                {
                    acceleration += transform.forward * (force * throttle / mass);
                    fuelUsed += dt * throttle;
                }
                if (FuelRemaining <= 0f)
                {
                    stage = MissileStage.Coast;
                }
            }
            if (gravity)
            {
                acceleration += Gravity;
            }

            velocity += acceleration * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            transform.position += velocity * dt;
        }
    }
}
