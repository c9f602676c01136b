/// <summary>
/// Headset state shared with the room: whether a head-mounted display is in use.
/// </summary>
public static class OVRTemp
{
    public static bool isHmdPresent;
}
