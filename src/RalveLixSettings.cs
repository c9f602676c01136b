using UnityEngine;

/// <summary>
/// Build settings asset read by the main menu.
/// </summary>
public class RalveLixSettings : ScriptableObject
{
    /// <summary>
    /// Build number sent with the version check.
    /// </summary>
    public int buildId;
}
