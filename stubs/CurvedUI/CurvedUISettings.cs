// Stand-in for the CurvedUI asset's CurvedUI.CurvedUISettings component (headless, bends nothing): holds the ring fill of a curved canvas.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        [SerializeField]
        [Range(0f, 1f)]
        float ringFill = 1f;

        /// <summary>Share (0..1) of a full ring that the curved canvas covers.</summary>
        public float RingFill
        {
            get { return ringFill; }
            set { ringFill = Mathf.Clamp01(value); }
        }
    }
}
