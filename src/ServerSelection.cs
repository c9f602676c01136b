/// <summary>
/// Bandwidth limits, in megabits per second, that choose the video quality after the download test.
/// </summary>
public static class ServerSelection
{
    /// <summary>
    /// At or above this the full quality stream is used.
    /// </summary>
    public static int thresholdNormal = 20;

    /// <summary>
    /// Above this, and below thresholdNormal, the intermediate stream is used; at or below it the
    /// low one.
    /// </summary>
    public static int thresholdLow = 10;
}
