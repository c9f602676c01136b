/*
 * Relays OnZoomChanged values to ZoomChanged subscribers; the empty default handler keeps the call
 * valid with none.
 */
using System;
using UnityEngine;

public class StereoZoomControl : MonoBehaviour
{
    public static event Action<float> ZoomChanged = (float a) => { };

    public void OnZoomChanged(float value)
    {
        ZoomChanged(value);
    }
}
