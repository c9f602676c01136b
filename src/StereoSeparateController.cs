/*
 * Relays OnDistanceChanged values to DistanceChanged subscribers; the empty default handler keeps
 * the call valid with none.
 */
using System;
using UnityEngine;

public class StereoSeparateController : MonoBehaviour
{
    public static event Action<float> DistanceChanged = (float a) => { };

    public void OnDistanceChanged(float value)
    {
        DistanceChanged(value);
    }
}
