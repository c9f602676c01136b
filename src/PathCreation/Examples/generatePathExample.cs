/*
 * Builds a Bezier path through the waypoint transforms at start, closed or open per closedLoop, in
 * full 3D, and assigns it to the sibling PathCreator.
 */
using UnityEngine;

namespace PathCreation.Examples {
	    [RequireComponent(typeof (PathCreator))]
	    public class GeneratePathExample : MonoBehaviour {
	        public bool closedLoop = true;
	        public Transform[] waypoints;

	        void Start () {
	            if (waypoints.Length > 0) {
	                BezierPath bezierPath = new BezierPath (waypoints, closedLoop, PathSpace.xyz);
	                GetComponent<PathCreator> ().bezierPath = bezierPath;
	            }
	        }
	    }
}
