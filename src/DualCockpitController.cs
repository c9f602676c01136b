/// <summary>
/// Cockpit layout mode. In mode "1" the JSON menu leaves the laser pointer as it is.
/// </summary>
public static class DualCockpitController
{
    public static string mode = "0";
}
