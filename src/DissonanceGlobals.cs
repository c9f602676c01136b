/// <summary>
/// Values shared by the voice integration.
/// </summary>
public static class DissonanceGlobals
{
    /// <summary>
    /// SmartFox user id of the local user, set on login.
    /// </summary>
    public static int LocaluserID;
}
