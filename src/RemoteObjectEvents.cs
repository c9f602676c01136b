/*
 * Static hub of events that telemetry code raises and scene components subscribe to: ultrasonic
 * readings, joint angles, targets, force vectors and robot position. Each event starts with an
 * empty delegate, so raising one with no subscribers does not throw.
 */
using System;
using UnityEngine;

public class RemoteObjectEvents : MonoBehaviour
{
    public static event Action<Nullable<float>[]> UltrasonicEvent = delegate { };
    /// <summary>
    /// Raises UltrasonicEvent; a null entry marks a missing reading.
    /// </summary>
    public static void RaiseSensorDataEvent(Nullable<float>[] values)
    {
        UltrasonicEvent(values);
    }
    public static event Action<string,float[]> JointDataEvent = delegate { };
    public static void RaiseJointDataEvent(string name, float[] angles)
    {
        JointDataEvent(name, angles);
    }

    public static event Action<string, float[], float[], float[]> TargetEvent = delegate { };

    public static void RaiseTargetEvent(string name, float[] config, float[] worldtf,float[] basetf)
    {
        TargetEvent(name, config, worldtf,basetf);
    }

    public static event Action<string, float[]> ForceVectorEvent = delegate { };

    public static void RaiseForceVectorEvent(string name, float[] data)
    {
        ForceVectorEvent(name, data);
    }

    public static event Action<float[]> robotPositionUpdate = delegate { };
    public static void RaiseRobotPosition(float[] data)
    {
        robotPositionUpdate(data);
    }
}
