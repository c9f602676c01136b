/*
 * Tests the missile behaviours in the "Missiles" scene. Each trigger fires only after its 0.3 s
 * initial time and only while its condition holds. Ground collision fires once, ballistic guidance
 * keeps the nose along the velocity, and the dreadnought launches from a turning silo.
 * LoadMissiles stores a Setup callback that removes thrust and applies each test's placements,
 * then loads the scene. It then records every Fired of each trigger as seconds since t0. Contacts
 * are built by hand and delivered through OnCollisionEnter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MissileBehaviours.Controller;
using MissileBehaviours.Scene;
using MissileBehaviours.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MissileTests : GameTest
    {
        /// <summary>
        /// Keys are the trigger components found right after loading; each list holds the seconds
        /// since t0 at which that trigger fired.
        /// </summary>
        private readonly Dictionary<TriggerBase, List<float>> fired = new Dictionary<TriggerBase, List<float>>();

        /// <summary>Loads the missile scene (each trigger on its own missile, all with initial time 0.3 s), with
        /// the placements given; counts each trigger's Fired (what the reacting behaviours listen to). Returns the
        /// game time before the scene's first frame.</summary>
        private float LoadMissiles(Action<SceneBuild> place)
        {
            // The callback is kept on the scene's entry and applied when "Missiles" is loaded
            // below, so it has to be set before LoadScene.
            Scenes.Get("Missiles").Setup = b =>
            {
                // The trigger and guidance missiles hold still (no thrust) unless a test moves them.
                foreach (Component c in b.Components.Where(x => x is TriggerBase || x is BallisticGuidance))
                {
                    MissileController m = c.GetComponent<MissileController>();
                    if (m != null) m.Force = 0;
                }
                place(b);
            };
            // One frame is run before reading Time.time, so t0 is the game time just before the
            // scene's first frame.
            Engine.Frame();
            float t0 = Time.time;
            SceneManager.LoadScene("Missiles");
            Engine.Frame();
            foreach (TriggerBase t in UnityEngine.Object.FindObjectsOfType<TriggerBase>())
            {
                // A fresh list for each trigger; the triggers of a newly loaded scene are new
                // keys.
                fired[t] = new List<float>();
                // Since C# 5 each foreach iteration captures its own t, so every handler writes
                // into its own trigger's list.
                t.Fired += (s, e) => fired[t].Add(Time.time - t0);
            }
            return t0;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the trigger of that type was not in the scene when it
        /// loaded.
        /// </summary>
        private List<float> Fired<T>() where T : TriggerBase => fired[Find<T>()];

        private static GameObject At(string name, Vector3 position, int layer = 0)
        {
            // Layer 0 is the bit covered by a CollisionMask of 1; the layer 5 used later lies
            // outside it.
            GameObject go = new GameObject(name) { layer = layer };
            go.transform.position = position;
            return go;
        }

        // A contact as the physics engine reports it to the object hit.
        private static void Hit(Component missile, GameObject other)
        {
            // Reuses the object's collider, or adds a BoxCollider when it has none.
            Collider collider = other.GetComponent<Collider>() ?? other.AddComponent<BoxCollider>();
            // The non-public constructor that takes a single Collider is called through
            // reflection.
            Collision contact = (Collision)Activator.CreateInstance(typeof(Collision), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { collider }, null);
            // SendMessage calls OnCollisionEnter on every component of the missile's GameObject.
            missile.SendMessage("OnCollisionEnter", contact);
        }

        [Fact]
        public void EachTriggerFiresOnItsConditionAfterTheInitialTime()
        {
            Transform target = null, lostTarget = null;
            GameObject near = null;
            float t0 = LoadMissiles(b =>
            {
                // Each placement makes one condition true from the start. OnHeight sits at 60,
                // OnDistanceToTarget is 5 units from its target (200 against 205), and OnProximity
                // is 1 unit from a sphere collider on layer 0.
                b.Get<OnHeight>().transform.position = new Vector3(0, 60, 0);
                b.Get<OnDistanceToTarget>().transform.position = new Vector3(200, 0, 0);
                target = At("target", new Vector3(205, 0, 0)).transform;
                b.Get<OnDistanceToTarget>().GetComponent<MissileController>().Target = target;
                lostTarget = At("lost target", new Vector3(0, 0, 500)).transform;
                b.Get<OnProximity>().transform.position = new Vector3(100, 0, 0);
                b.Get<OnProximity>().CollisionMask = 1;
                near = At("near", new Vector3(101, 0, 0));
                near.AddComponent<SphereCollider>();
                b.Get<OnCollision>().CollisionMask = 1;
            });
            TriggerBase[] all = fired.Keys.Where(t => !(t is OnGroundCollision)).ToArray();
            // Seven triggers besides ground collision; the count changes if the scene gains or
            // loses one.
            Assert.Equal(7, all.Length);

            // Every condition holds from the start, but nothing fires within the initial time.
            RunUntil(() => Time.time - t0 >= 0.1f);
            // At 0.1 s, still inside the 0.3 s initial time, even a direct hit must not fire.
            Hit(Find<OnCollision>(), At("wall", new Vector3(0, 0, 1)));
            Assert.All(all, t => Assert.Empty(fired[t]));

            RunUntil(() => Time.time - t0 >= 0.4f);
            Hit(Find<OnCollision>(), At("wall", new Vector3(0, 0, 1)));
            Engine.Frame();
            // A minimum above 0.3 shows that no trigger fired early, while a count above zero
            // shows that each fired at some point.
            Assert.All(all, t => Assert.True(fired[t].Count > 0 && fired[t].Min() > 0.3f, t.GetType().Name + " fired at " + string.Join(", ", fired[t])));

            // Conditions no longer met: nothing more fires (the time trigger, past its time, goes on).
            Find<OnHeight>().transform.position = Vector3.zero;
            target.position = new Vector3(200, 0, 300);
            Find<OnTargetLost>().GetComponent<MissileController>().Target = lostTarget;
            Find<OnLevelFlight>().transform.rotation = Quaternion.Euler(30, 0, 0);
            near.transform.position = new Vector3(110, 0, 0);
            // Cleared, so that only firings after the changes count.
            foreach (List<float> times in fired.Values) times.Clear();
            Hit(Find<OnCollision>(), At("ui", new Vector3(0, 0, 1), 5));
            // A condition that never holds simply runs 0.2 s of frames; the false result is
            // ignored.
            RunUntil(() => false, 0.2f);
            Assert.All(all.Where(t => !(t is OnTime)), t => Assert.True(fired[t].Count == 0, t.GetType().Name + " fired again"));
            Assert.NotEmpty(Fired<OnTime>());

            // The lost target is lost once more when it is destroyed.
            UnityEngine.Object.Destroy(lostTarget.gameObject);
            Assert.True(RunUntil(() => Fired<OnTargetLost>().Count > 0, 1f));
            AssertNoErrors();
        }

        [Fact]
        public void GroundCollisionFiresOnceBelowGround()
        {
            // Starts 5 units up.
            float t0 = LoadMissiles(b => b.Get<OnGroundCollision>().transform.position = new Vector3(0, 5, 0));
            RunUntil(() => Time.time - t0 >= 0.35f);
            // Once past the initial time (0.35 s against 0.3 s), it is put one unit below ground
            // level and left there until 0.8 s, yet it may fire only once.
            Find<OnGroundCollision>().transform.position = new Vector3(0, DroneSettings.groundLevel - 1, 0);
            RunUntil(() => Time.time - t0 >= 0.8f);
            Assert.Single(Fired<OnGroundCollision>());
            AssertNoErrors();
        }

        [Fact]
        public void BallisticGuidanceTurnsTheNoseAlongTheVelocity()
        {
            float t0 = LoadMissiles(b => { });
            MissileController missile = Find<BallisticGuidance>().GetComponent<MissileController>();
            // Before any frame runs, the missile points along forward and has no thrust.
            Assert.Equal(Vector3.forward, missile.transform.forward);

            RunUntil(() => Time.time - t0 >= 1.2f);
            // By 1.2 s it must be falling faster than 5 per second, with the nose within 2 degrees
            // of the flight direction.
            Assert.True(missile.Velocity.y < -5f, "falling at " + missile.Velocity);
            Assert.True(Vector3.Angle(missile.transform.forward, missile.Velocity) < 2f, "nose " + missile.transform.forward + ", flight " + missile.Velocity);
            AssertNoErrors();
        }

        [Fact]
        public void DreadnoughtFiresFromItsSilosAndTheMissilesShowExhaustAndTrails()
        {
            // A static setting; the finally block sets it back to true even when an assertion
            // throws.
            SpawnMissiles.trailsVisible = false;
            try
            {
                float t0 = LoadMissiles(b => { });
                FireDreadnought dreadnought = Find<FireDreadnought>();
                Transform silo = Find<FlyingCircles>().transform;

                Engine.PressKey(KeyCode.Space);
                MissileController fired = null;
                // The assignment inside the lambda keeps the missile it found for the next
                // assertion; it is the one aimed at the dreadnought's target.
                Assert.True(RunUntil(() => (fired = UnityEngine.Object.FindObjectsOfType<MissileController>().FirstOrDefault(m => m.Target != null && m.Target == dreadnought.target)) != null, 1f));
                // The launched missile starts within one unit of the silo.
                Assert.True(Vector3.Distance(fired.transform.position, silo.position) < 1f);

                RunUntil(() => Time.time - t0 >= 0.5f);
                // The silo turns at 90 degrees per second: at 0.5 s its yaw must lie between 44
                // and 46.
                Assert.InRange(silo.eulerAngles.y, 90 * (Time.time - t0) - 1, 90 * (Time.time - t0) + 1);
                // A rateOverDistance of 1 shows the exhaust is on, while the trails stay off
                // because trailsVisible is false.
                Assert.Equal(1f, Find<ToggleExhaust>().GetComponent<ParticleSystem>().emission.rateOverDistance.constantMax);
                Assert.False(Find<ToggleTrails>().GetComponent<TrailRenderer>().enabled);
                AssertNoErrors();
            }
            finally
            {
                SpawnMissiles.trailsVisible = true;
            }
        }
    }
}
