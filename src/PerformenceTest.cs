using UnityEngine;

/// <summary>
/// References to the heavy scene parts, kept so they can be found and switched while measuring
/// performance.
/// </summary>
public static class PerformenceTest
{
    public static GameObject cockpit;
    public static GameObject cockpitSeat;
    public static GameObject dissonace;
    public static GameObject buttonsLeft;
}
