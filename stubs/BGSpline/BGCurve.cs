// Stand-in for BansheeGz BGSpline's BansheeGz.BGSpline.Curve.BGCurve component: the curve's points, in the object's local space.
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    public class BGCurve : MonoBehaviour
    {
        [SerializeField]
        List<Vector3> points = new List<Vector3>();

        /// <summary>The curve's points in world space, in order.</summary>
        internal List<Vector3> WorldPoints()
        {
            var result = new List<Vector3>(points.Count);
            foreach (Vector3 p in points)
            {
                result.Add(transform.position + transform.rotation * Vector3.Scale(transform.localScale, p));
            }
            return result;
        }
    }
}
