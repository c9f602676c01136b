using UnityEngine;

/// <summary>
/// One recorded sample: a vector, the game time it was taken and the wall-clock time as text.
/// </summary>
[System.Serializable]
public struct DroneVector
{
    public Vector3 pos;
    public float time;
    public string dateTime;
}
