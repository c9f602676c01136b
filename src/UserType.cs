/// <summary>
/// The role of the local user in a session. It is sent as an int ("ut"), so the order is shared
/// with the other clients.
/// </summary>
public enum UserType
{
    NONE,
    PILOT,
    MAIN_PILOT,
    COPILOT,
    OBSERVER,
    PUBLIC_OBSERVER,
    CAMERA_OBSERVER,
    WEB_PILOT
}
