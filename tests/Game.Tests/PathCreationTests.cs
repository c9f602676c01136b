/*
 * Tests the path examples in the "PathCreation" scene. LoadPathScene stores a Setup that lays the
 * generator's waypoints on an open line at x 0, 10 and 20, adds each test's own changes, and
 * returns t0 as the missile tests do. One test checks a follower against speed times elapsed time
 * and its stop at the end. The other checks that a spawned follower stays on its own path and that
 * the placer puts out seven objects three units apart.
 */
using System;
using System.Linq;
using PathCreation;
using PathCreation.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PathCreationTests : GameTest
    {
        /// <summary>Loads the path scene with its generator's waypoints on a straight line (0,0,0) to (20,0,0), as the
        /// scene file places them; returns the game time before the scene's first frame.</summary>
        private static float LoadPathScene(Action<SceneBuild> more = null)
        {
            Scenes.Get("PathCreation").Setup = b =>
            {
                GeneratePathExample generator = b.Get<GeneratePathExample>();
                generator.closedLoop = false;
                // Three points on the x axis make a 20 unit open path.
                generator.waypoints = new[] { Point(0), Point(10), Point(20) };
                more?.Invoke(b);
            };
            // Run before reading t0, so elapsed time counts from the scene's first frame.
            Engine.Frame();
            float t0 = Time.time;
            SceneManager.LoadScene("PathCreation");
            Engine.Frame();
            return t0;
        }

        private static Transform Point(float x)
        {
            Transform t = new GameObject("waypoint").transform;
            t.position = new Vector3(x, 0, 0);
            return t;
        }

        [Fact]
        public void FollowerRunsTheWaypointPathAtItsSpeedAndStopsAtItsEnd()
        {
            float t0 = LoadPathScene(b =>
            {
                b.Get<PathFollower>().speed = 20;
                b.Get<PathFollower>().endOfPathInstruction = EndOfPathInstruction.Stop;
            });
            Transform follower = Find<PathFollower>().transform;

            RunUntil(() => Time.time - t0 >= 0.4f);
            // For example, at 0.4 s this gives 20 × 0.4 = 8, so x must lie between 7.9 and 8.1.
            float travelled = 20 * (Time.time - t0);
            Assert.InRange(follower.position.x, travelled - 0.1f, travelled + 0.1f);
            Assert.True(Vector3.Distance(follower.forward, Vector3.right) < 0.01f, "facing " + follower.forward);

            // The 20 units take 1 s at speed 20, so by 1.2 s Stop must hold the follower at the
            // path's end.
            RunUntil(() => Time.time - t0 >= 1.2f);
            Assert.True(Vector3.Distance(follower.position, new Vector3(20, 0, 0)) < 0.001f, "at " + follower.position);
            AssertNoErrors();
        }

        [Fact]
        public void SpawnerAndPlacerPutObjectsAlongThePaths()
        {
            LoadPathScene(b => b.Get<PathSpawner>().transform.position = new Vector3(0, 0, 50));
            PathCreator generated = Find<GeneratePathExample>().GetComponent<PathCreator>();

            // Single requires exactly one follower on a path other than the generated one.
            PathFollower spawned = UnityEngine.Object.FindObjectsOfType<PathFollower>().Single(f => f.pathCreator != generated);
            Assert.Equal(new Vector3(0, 0, 50), spawned.pathCreator.transform.position);
            // After 0.2 s of frames, along above 0.1 shows the spawned follower has left the start
            // of its path while staying on it.
            RunUntil(() => false, 0.2f);
            VertexPath spawnedPath = spawned.pathCreator.path;
            Vector3 at = spawned.transform.position;
            float along = spawnedPath.GetClosestDistanceAlongPath(at);
            Assert.True(along > 0.1f && Vector3.Distance(spawnedPath.GetPointAtDistance(along), at) < 0.01f, "spawned follower at " + at);

            PathPlacer placer = Find<PathPlacer>();
            placer.TriggerUpdate();
            // With two calls there are still 7 children, so the second call replaces the first set
            // of objects rather than adding to it.
            placer.TriggerUpdate();
            Transform holder = placer.holder.transform;
            Assert.Equal(7, holder.childCount);
            for (int i = 0; i < 7; i++)
            {
                // The expected points are x = 0, 3, … 18, spaced 3 apart along the 20 unit line.
                Assert.True(Vector3.Distance(holder.GetChild(i).position, new Vector3(3 * i, 0, 0)) < 0.01f, "placed " + holder.GetChild(i).position);
            }
            AssertNoErrors();
        }
    }
}
