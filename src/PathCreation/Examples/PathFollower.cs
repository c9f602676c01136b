// Main script for moving an obejct along the path.

using UnityEngine;

namespace PathCreation.Examples {
	    public class PathFollower : MonoBehaviour {
	        public PathCreator pathCreator;
	        public EndOfPathInstruction endOfPathInstruction;
	        public float speed = 5;
	        float distanceTravelled;

	        /// <summary>
	        /// Subscription happens only here, so a pathCreator assigned after Start gets no change
	        /// notifications.
	        /// </summary>
	        void Start () {
	            if (pathCreator != null) {
	                // Subscribed to the pathUpdated event so that we're notified if the path changes during the game
	                pathCreator.pathUpdated += OnPathChanged;
	            }
	        }

	        void Update () {
	            if (pathCreator != null) {
	                // Distance grows without bound. endOfPathInstruction decides what happens past
	                // the path's length. Example: speed 5 over 2 s adds 10 units.
	                distanceTravelled += speed * Time.deltaTime;
	                transform.position = pathCreator.path.GetPointAtDistance (distanceTravelled, endOfPathInstruction);
	                transform.rotation = pathCreator.path.GetRotationAtDistance (distanceTravelled, endOfPathInstruction);
	            }
	        }

	        // If the path changes during the game, update the distance travelled so that the follower's position on the new path
	        // is as close as possible to its position on the old path
	        void OnPathChanged() {
	            distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath (transform.position);
	        }
	    }
}
