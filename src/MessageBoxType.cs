/// <summary>
/// Colour of the warning message box.
/// </summary>
public enum MessageBoxType
{
    GREEN,
    YELLOW,
    RED
}
