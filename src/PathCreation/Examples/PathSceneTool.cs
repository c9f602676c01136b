using UnityEngine;
using System;

namespace PathCreation.Examples {
	    // Base class for classes which can be used to create objects/effects etc. along the length of a path.
	    [ExecuteInEditMode]
	    public abstract class PathSceneTool : MonoBehaviour {
	        /// <summary>
	        /// Subclasses react through PathUpdated, and TriggerUpdate runs it on demand. The path
	        /// getter throws when pathCreator is null.
	        /// </summary>
	        public PathCreator pathCreator;
	        public bool autoUpdate = true;

	        protected VertexPath path {
	            get {
	                return pathCreator.path;
	            }
	        }

	        public event Action onDestroyed;

	        public void TriggerUpdate () {
	            PathUpdated ();
	        }

	        /// <summary>
	        /// Listeners are told when this tool is destroyed.
	        /// </summary>
	        protected virtual void OnDestroy () {
	            if (onDestroyed != null) {
	                onDestroyed ();
	            }
	        }

	        protected abstract void PathUpdated ();
	    }
}
