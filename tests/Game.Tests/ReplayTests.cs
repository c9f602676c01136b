/*
 * Plays a prepared drone track in the Replay scene and checks both what playback sends out and
 * what gets recorded. A setup hook on the Replay scene fills the played DroneData with four tracks
 * and subscribes to SmartfoxManager.updateMapPosition, collecting the room id of each call. The
 * test then loads the scene and waits until playback has used the last sample. It checks the
 * per-track counters and the collected room ids. It then presses C and reads the written data.json
 * back into a fresh DroneData to compare it with the played one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ReplayTests : GameTest
    {
        /// <summary>
        /// Rotation samples reuse the pos field for their three angles, so one helper builds every
        /// track's entries.
        /// </summary>
        private static DroneVector Sample(float time, float x, float y, float z) => new DroneVector { time = time, pos = new Vector3(x, y, z) };

        [Fact]
        public void PlayedTrackGoesOutThroughTheDispatchEventsAndIsRecordedToDataJson()
        {
            DroneSettings.roomID = 12;
            // The event lambda captures this variable and replaces the array on each call, so the
            // test sees every room id received.
            int[] rooms = new int[0];
            Scenes.Get("Replay").Setup = b =>
            {
                DroneData track = b.Get<PlayData>().data;
                track.dronePositions.AddRange(new[] { Sample(0.05f, -122.4f, 37.8f, 120f), Sample(0.1f, -122.5f, 37.9f, 130f) });
                track.droneRotations.Add(Sample(0.05f, 10f, 90f, 0f));
                track.dronePositionsfr.Add(Sample(0.15f, -122.6f, 38f, 140f));
                track.droneRotationsfr.AddRange(new[] { Sample(0.05f, 5f, 45f, 1f), Sample(0.2f, 6f, 46f, 2f) });
                // Each map update carries a room id, and the test expects it to be the one set on
                // DroneSettings.
                b.Get<SmartfoxManager>().updateMapPosition += (lon, lat, alt, roomId) => rooms = rooms.Append(roomId).ToArray();
            };
            SceneManager.LoadScene("Replay");
            PlayData player = null;
            // The fr rotation track holds the latest sample (0.2 s), so waiting for its counter to
            // reach 2 lets all tracks finish within the 3 s limit.
            Assert.True(RunUntil(() => (player = Find<PlayData>()) != null && player.rotDataPointfr == 2, 3f));
            // Each counter must equal the number of samples its track was given: 2, 1 and 1.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { player.positionDataPoint, player.rotDataPoint, player.positionDataPointfr });
            Assert.Equal(new[] { 12, 12 }, rooms);

            Engine.PressKey(KeyCode.C);
            string file = Path.Combine(Application.persistentDataPath, "data.json");
            // The file appears only after the C key press, so the test runs frames for up to 1 s
            // until it exists.
            Assert.True(RunUntil(() => File.Exists(file), 1f));
            DroneData recorded = ScriptableObject.CreateInstance<DroneData>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), recorded);

            DroneData played = player.data;
            // Only pos is compared here, because recorded times are checked separately below.
            Assert.Equal(played.dronePositions.Select(v => v.pos), recorded.dronePositions.Select(v => v.pos));
            Assert.Equal(played.droneRotations.Select(v => v.pos), recorded.droneRotations.Select(v => v.pos));
            Assert.Equal(played.dronePositionsfr.Select(v => v.pos), recorded.dronePositionsfr.Select(v => v.pos));
            Assert.Equal(played.droneRotationsfr.Select(v => v.pos), recorded.droneRotationsfr.Select(v => v.pos));
            Assert.All(recorded.dronePositions, v => Assert.True(v.time > 0 && v.dateTime.Length > 0));
            AssertNoErrors();
        }
    }
}
