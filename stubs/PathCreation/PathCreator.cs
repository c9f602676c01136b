// Stand-in for the PathCreation library's PathCreator component: holds a bezier path and gives its world-space vertex path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public class PathCreator : MonoBehaviour
    {
        /// <summary>Raised when the path is replaced.</summary>
        public event Action pathUpdated;

        [SerializeField]
        BezierPath bezierPathData;

        VertexPath vertexPath;
        Vector3 builtPosition;
        Quaternion builtRotation;
        Vector3 builtScale;

        /// <summary>The path's points, relative to this object's transform.</summary>
        public BezierPath bezierPath
        {
            get
            {
                if (bezierPathData == null)
                {
                    // Until a path is given, a short curve in front of the object.
                    bezierPathData = new BezierPath(new List<Vector3>
                    {
                        new Vector3(-2f, 0f, 0f),
                        new Vector3(0f, 0f, 2f),
                        new Vector3(2f, 0f, 0f)
                    }, false, PathSpace.xyz);
                }
                return bezierPathData;
            }
            set
            {
                bezierPathData = value;
                vertexPath = null;
                if (pathUpdated != null)
                {
                    pathUpdated();
                }
            }
        }

        /// <summary>The path in world space; rebuilt after the path or this object's transform changes.</summary>
        public VertexPath path
        {
            get
            {
                Transform t = transform;
                if (vertexPath == null || t.position != builtPosition || t.rotation != builtRotation || t.localScale != builtScale)
                {
                    vertexPath = new VertexPath(bezierPath, t);
                    builtPosition = t.position;
                    builtRotation = t.rotation;
                    builtScale = t.localScale;
                }
                return vertexPath;
            }
        }
    }
}
