// Stand-in for the PathCreation library's PathCreation.Utility bezier math: evaluating cubic bezier segments.
using UnityEngine;

namespace PathCreation.Utility
{
    public static class CubicBezierUtility
    {
        /// <summary>Point at t (0..1) on the cubic bezier a0, c0, c1, a1.</summary>
        public static Vector3 EvaluateCurve(Vector3 a0, Vector3 c0, Vector3 c1, Vector3 a1, float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1f - t;
            return a0 * (u * u * u) + c0 * (3f * u * u * t) + c1 * (3f * u * t * t) + a1 * (t * t * t);
        }

        /// <summary>A cheap upper-bound estimate of the segment's length (chord and control net).</summary>
        public static float EstimateCurveLength(Vector3 a0, Vector3 c0, Vector3 c1, Vector3 a1)
        {
            float net = Vector3.Distance(a0, c0) + Vector3.Distance(c0, c1) + Vector3.Distance(c1, a1);
            float chord = Vector3.Distance(a0, a1);
            return (net + chord) / 2f;
        }
    }
}
