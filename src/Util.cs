using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Small helpers shared by the UI and network code.
/// </summary>
public static class Util
{
    /// <summary>
    /// Builds an EventTrigger entry that calls a method with no arguments for the given event.
    /// </summary>
    public static EventTrigger.Entry CreateEntry(EventTriggerType type, UnityAction call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener((data) =>
        {
            call.Invoke();
        });

        return entry;
    }

    /// <summary>
    /// Reads a number stored as float, double or int.
    /// </summary>
    public static float GetFloatValue(ISFSObject sfso, string key)
    {
        return SmartfoxManager.getFloatValue(sfso, key);
    }

    /// <summary>
    /// Reads the array element at index, stored as float, double or int.
    /// </summary>
    public static float GetValueAtIndex(ISFSArray array, int index)
    {
        return SmartfoxManager.getFloatValue(array, index);
    }

    /// <summary>
    /// One value per element; a null element gives null, so a missing reading stays apart from 0.
    /// </summary>
    public static float?[] GetSFSArrayFloatsNulls(ISFSArray array)
    {
        float?[] values = new float?[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            if (array.IsNull(i))
            {
                values[i] = null;
            }
            else
            {
                values[i] = GetValueAtIndex(array, i);
            }
        }
        return values;
    }

    /// <summary>
    /// Point at distance from the origin. Yaw is the turn about the up axis, in radians, with 0
    /// straight ahead (+z); pitch is the angle down from straight up, in radians, so about 1.57 is
    /// level with the origin.
    /// </summary>
    public static Vector3 GetSphericalToCartesian(float yaw, float pitch, float distance)
    {
        float horizontal = distance * Mathf.Sin(pitch);
        return new Vector3(
            horizontal * Mathf.Sin(yaw),
            distance * Mathf.Cos(pitch),
            horizontal * Mathf.Cos(yaw));
    }
}
