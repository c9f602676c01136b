using UnityEngine;

namespace PathCreation.Examples {
	    // Simple example showing how to spawn objects along a path.
	    // When the scene starts, a path and a follower are created at each of the assigned spawnPoints.
	    public class PathSpawner : MonoBehaviour {
	        public PathCreator pathPrefab;
	        public PathFollower followerPrefab;
	        public Transform[] spawnPoints;

	        /// <summary>
	        /// Each spawn point gets its own path instance. The follower keeps its prefab position
	        /// and is given the path before its Start runs, so it subscribes to path changes.
	        /// </summary>
	        void Start () {
	            foreach (Transform point in spawnPoints) {
	                PathCreator path = Instantiate (pathPrefab, point.position, point.rotation);
	                PathFollower follower = Instantiate (followerPrefab);
	                follower.pathCreator = path;
	            }
	        }
	    }

}
