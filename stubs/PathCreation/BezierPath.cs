// Stand-in for the PathCreation library's BezierPath: a smooth chain of cubic bezier segments through anchor points (control points set automatically).
using System;
using System.Collections.Generic;
using PathCreation.Utility;
using UnityEngine;

namespace PathCreation
{
    [Serializable]
    public class BezierPath
    {
        // Anchors and their control points: a0, c, c, a1, c, c, a2 … (and, when closed, c, c back to a0).
        [SerializeField]
        List<Vector3> points = new List<Vector3>();

        [SerializeField]
        bool isClosed;

        [SerializeField]
        PathSpace space = PathSpace.xyz;

        /// <summary>A path through the transforms' current positions, in order.</summary>
        public BezierPath(Transform[] transforms, bool isClosed = false, PathSpace space = PathSpace.xyz)
        {
            var anchors = new List<Vector3>();
            foreach (Transform t in transforms)
            {
                anchors.Add(t.position);
            }
            Build(anchors, isClosed, space);
        }

        internal BezierPath(IList<Vector3> anchors, bool isClosed, PathSpace space)
        {
            Build(anchors, isClosed, space);
        }

        internal bool IsClosed
        {
            get { return isClosed; }
        }

        internal PathSpace Space
        {
            get { return space; }
        }

        int NumAnchors
        {
            get { return points.Count == 0 ? 0 : (points.Count + (isClosed ? 0 : 2)) / 3; }
        }

        int NumSegments
        {
            get { return isClosed ? NumAnchors : Math.Max(0, NumAnchors - 1); }
        }

        void Build(IList<Vector3> anchorsIn, bool closed, PathSpace pathSpace)
        {
            space = pathSpace;
            var anchors = new List<Vector3>();
            foreach (Vector3 a in anchorsIn)
            {
                anchors.Add(Flatten(a));
            }
            isClosed = closed && anchors.Count > 2;
            points = new List<Vector3>();
            int n = anchors.Count;
            if (n == 0)
            {
                return;
            }
            int segments = isClosed ? n : n - 1;
            for (int i = 0; i < n; i++)
            {
                points.Add(anchors[i]);
                if (i < segments)
                {
                    // Catmull-Rom tangents turned into bezier controls; the ends of an open path
                    // use the end point itself as the missing neighbour.
                    Vector3 prev = Anchor(anchors, i - 1);
                    Vector3 p0 = anchors[i];
                    Vector3 p1 = Anchor(anchors, i + 1);
                    Vector3 next = Anchor(anchors, i + 2);
                    points.Add(p0 + (p1 - prev) / 6f);
                    points.Add(p1 - (next - p0) / 6f);
                }
            }
        }

        Vector3 Anchor(List<Vector3> anchors, int i)
        {
            int n = anchors.Count;
            if (isClosed)
            {
                return anchors[((i % n) + n) % n];
            }
            return anchors[Mathf.Clamp(i, 0, n - 1)];
        }

        Vector3 Flatten(Vector3 p)
        {
            if (space == PathSpace.xy)
            {
                p.z = 0f;
            }
            else if (space == PathSpace.xz)
            {
                p.y = 0f;
            }
            return p;
        }

        /// <summary>The curve sampled into points (local space) about `spacing` apart; closed paths end where they start.</summary>
        internal List<Vector3> Sample(float spacing)
        {
            var result = new List<Vector3>();
            if (points.Count == 0)
            {
                return result;
            }
            result.Add(points[0]);
            for (int s = 0; s < NumSegments; s++)
            {
                Vector3 a0 = points[s * 3];
                Vector3 c0 = points[s * 3 + 1];
                Vector3 c1 = points[s * 3 + 2];
                Vector3 a1 = points[(s * 3 + 3) % points.Count];
                float estimate = CubicBezierUtility.EstimateCurveLength(a0, c0, c1, a1);
                int steps = Mathf.Clamp(Mathf.CeilToInt(estimate / spacing), 1, 500);
                for (int k = 1; k <= steps; k++)
                {
                    result.Add(CubicBezierUtility.EvaluateCurve(a0, c0, c1, a1, k / (float)steps));
                }
            }
            return result;
        }
    }
}
