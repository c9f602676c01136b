// Stand-in for the PathCreation library's VertexPath: a path as a world-space polyline, with points, rotations and distances along it.
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public class VertexPath
    {
        readonly Vector3[] points;
        readonly Vector3[] tangents;
        readonly float[] cumulativeLengths;
        readonly Vector3 normal;
        readonly bool isClosed;

        /// <summary>Total length of the path in world units.</summary>
        public readonly float length;

        /// <summary>Builds the world-space path of a bezier path placed by a transform (null: as is).</summary>
        internal VertexPath(BezierPath bezierPath, Transform transform, float vertexSpacing = 0.05f)
        {
            // In this stub the vertices are sampled at an even spacing, while the PathCreation
            // library places them by a maximum angle error and a minimum vertex distance, so
            // vertex counts and positions differ.
            List<Vector3> local = bezierPath.Sample(Mathf.Max(0.001f, vertexSpacing));
            if (local.Count == 1)
            {
                // A one-point path is a segment of length 0, so lookups need no special case.
                local.Add(local[0]);
            }
            isClosed = bezierPath.IsClosed;
            normal = bezierPath.Space == PathSpace.xy ? Vector3.back : Vector3.up;

            points = new Vector3[local.Count];
            for (int i = 0; i < local.Count; i++)
            {
                Vector3 p = local[i];
                if (transform != null)
                {
                    p = transform.position + transform.rotation * Vector3.Scale(transform.localScale, p);
                }
                points[i] = p;
            }

            cumulativeLengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                cumulativeLengths[i] = cumulativeLengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            }
            length = points.Length > 0 ? cumulativeLengths[points.Length - 1] : 0f;

            tangents = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 before = points[i > 0 ? i - 1 : (isClosed && points.Length > 2 ? points.Length - 2 : 0)];
                Vector3 after = points[i < points.Length - 1 ? i + 1 : (isClosed && points.Length > 2 ? 1 : points.Length - 1)];
                Vector3 t = after - before;
                tangents[i] = t.sqrMagnitude > 1e-12f ? t.normalized : Vector3.forward;
            }
        }

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (points.Length == 0)
            {
                return Vector3.zero;
            }
            int i;
            float t;
            Locate(dst, endOfPathInstruction, out i, out t);
            return Vector3.Lerp(points[i], points[i + 1], t);
        }

        /// <summary>
        /// Private in this stub; the PathCreation library makes GetDirectionAtDistance public.
        /// </summary>
        Vector3 GetDirectionAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (points.Length == 0)
            {
                return Vector3.forward;
            }
            int i;
            float t;
            Locate(dst, endOfPathInstruction, out i, out t);
            Vector3 d = Vector3.Lerp(tangents[i], tangents[i + 1], t);
            return d.sqrMagnitude > 1e-12f ? d.normalized : tangents[i];
        }

        /// <summary>Looks along the path, with the path space's up (y, or -z for xy paths) as up.</summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (points.Length == 0)
            {
                return Quaternion.identity;
            }
            Vector3 direction = GetDirectionAtDistance(dst, endOfPathInstruction);
            // In this stub, up is one fixed axis for the whole path, while the library takes up
            // from per-vertex normals that turn with the path, so rotations can differ on twisting
            // 3D paths.
            Vector3 up = normal;
            if (Mathf.Abs(Vector3.Dot(direction, up)) > 0.999f)
            {
                up = Vector3.forward;
            }
            return Quaternion.LookRotation(direction, up);
        }

        /// <summary>The distance along the path of the path point nearest to a world point.</summary>
        public float GetClosestDistanceAlongPath(Vector3 worldPoint)
        {
            if (points.Length == 0)
            {
                return 0f;
            }
            float best = float.MaxValue;
            float bestDistance = 0f;
            for (int i = 0; i < points.Length - 1; i++)
            {
                Vector3 a = points[i];
                Vector3 ab = points[i + 1] - a;
                float segLengthSq = ab.sqrMagnitude;
                float t = segLengthSq > 0f ? Mathf.Clamp01(Vector3.Dot(worldPoint - a, ab) / segLengthSq) : 0f;
                float d = (a + ab * t - worldPoint).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    bestDistance = cumulativeLengths[i] + (cumulativeLengths[i + 1] - cumulativeLengths[i]) * t;
                }
            }
            return bestDistance;
        }

        // The segment (points i, i+1) and the fraction t along it at a distance.
        void Locate(float dst, EndOfPathInstruction end, out int index, out float t)
        {
            index = 0;
            t = 0f;
            if (length <= 0f)
            {
                return;
            }

            switch (end)
            {
                case EndOfPathInstruction.Loop:
                    dst = Mathf.Repeat(dst, length);
                    break;
                case EndOfPathInstruction.Reverse:
                    dst = Mathf.PingPong(dst, length);
                    break;
                default:
                    dst = Mathf.Clamp(dst, 0f, length);
                    break;
            }

            int lo = 0;
            int hi = points.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (cumulativeLengths[mid] <= dst)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            index = lo;
            float seg = cumulativeLengths[lo + 1] - cumulativeLengths[lo];
            t = seg > 0f ? Mathf.Clamp01((dst - cumulativeLengths[lo]) / seg) : 0f;
        }
    }
}
