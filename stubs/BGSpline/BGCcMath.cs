// Stand-in for BansheeGz BGSpline's BansheeGz.BGSpline.Components.BGCcMath component: gives the math over the BGCurve on the same object.
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    public class BGCcMath : MonoBehaviour
    {
        BGCurveBaseMath math;

        public BGCurveBaseMath Math
        {
            get
            {
                if (math == null)
                {
                    math = new BGCurveBaseMath(GetComponent<BGCurve>(), transform);
                }
                return math;
            }
        }
    }
}
