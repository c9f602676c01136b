/// <summary>
/// The simulator location chosen from the menu, as an Addressables key. Empty or null means the
/// default environment.
/// </summary>
public static class SimulatorMenu
{
    public static string locationResource;
}
