/// <summary>
/// Where the local user sits in the cockpit.
/// </summary>
public enum SeatPlace
{
    LEFT,
    RIGHT,
    BACK
}
