/*
 * Fills a holder object with copies of a prefab spaced evenly along the path, rebuilding from
 * scratch each time the base class's TriggerUpdate calls PathUpdated. Each rebuild first removes
 * every existing child of the holder and then walks the path by distance.
 */
using UnityEngine;

namespace PathCreation.Examples {
	    [ExecuteInEditMode]
	    public class PathPlacer : PathSceneTool {
	        public GameObject prefab;
	        public GameObject holder;
	        public float spacing = 3;
	        const float minSpacing = .1f;

	        void Generate () {
	            if (pathCreator != null && prefab != null && holder != null) {
	                DestroyObjects ();

	                VertexPath path = pathCreator.path;

	                // The clamp is written back to the field, so a spacing of 0 or a negative one
	                // becomes 0.1 in the inspector as well.
	                spacing = Mathf.Max (minSpacing, spacing);
	                float dst = 0;

	                // Points start at distance 0 and stop before the end, so a path of length 10
	                // with spacing 3 gets copies at 0, 3, 6 and 9.
	                while (dst < path.length) {
	                    Vector3 point = path.GetPointAtDistance (dst);
	                    Quaternion rot = path.GetRotationAtDistance (dst);
	                    Instantiate (prefab, point, rot, holder.transform);
	                    dst += spacing;
	                }
	            }
	        }

	        void DestroyObjects () {
	            int numChildren = holder.transform.childCount;
	            // Counting down keeps each remaining child's index valid while children are
	            // removed immediately.
	            for (int i = numChildren - 1; i >= 0; i--) {
	                DestroyImmediate (holder.transform.GetChild (i).gameObject, false);
	            }
	        }

	        protected override void PathUpdated () {
	            if (pathCreator != null) {
	                Generate ();
	            }
	        }
	    }

}
