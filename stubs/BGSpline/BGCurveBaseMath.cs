// Stand-in for BansheeGz BGSpline's BansheeGz.BGSpline.Curve.BGCurveBaseMath: positions and tangents along a curve's points (a polyline through them) by share of its length.
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    public class BGCurveBaseMath
    {
        public enum Field
        {
            Position,
            Tangent
        }

        readonly BGCurve curve;
        readonly Transform fallback;

        internal BGCurveBaseMath(BGCurve curve, Transform fallback)
        {
            this.curve = curve;
            this.fallback = fallback;
        }

        /// <summary>
        /// The position (or the unit tangent) at a share of the curve's length; the ratio is
        /// clamped to 0..1. A curve without points is its object's position.
        /// </summary>
        public Vector3 CalcByDistanceRatio(Field field, float distanceRatio)
        {
            List<Vector3> points = curve != null ? curve.WorldPoints() : new List<Vector3>();
            if (points.Count == 0)
            {
                return field == Field.Position ? (fallback != null ? fallback.position : Vector3.zero) : Vector3.forward;
            }
            if (points.Count == 1)
            {
                return field == Field.Position ? points[0] : Vector3.forward;
            }

            float total = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                total += Vector3.Distance(points[i - 1], points[i]);
            }
            float target = Mathf.Clamp01(distanceRatio) * total;

            float walked = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                float seg = Vector3.Distance(points[i - 1], points[i]);
                if (walked + seg >= target || i == points.Count - 1)
                {
                    if (field == Field.Tangent)
                    {
                        Vector3 d = points[i] - points[i - 1];
                        return d.sqrMagnitude > 0f ? d.normalized : Vector3.forward;
                    }
                    float t = seg > 0f ? Mathf.Clamp01((target - walked) / seg) : 0f;
                    return Vector3.Lerp(points[i - 1], points[i], t);
                }
                walked += seg;
            }
            return points[points.Count - 1];
        }
    }
}
