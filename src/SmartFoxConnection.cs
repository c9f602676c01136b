using Sfs2X;

/// <summary>
/// Keeps the SmartFox connection made on one screen so that the next scene can use it.
/// </summary>
public static class SmartFoxConnection
{
    private static SmartFox connection;

    public static SmartFox Connection
    {
        get { return connection; }
        set { connection = value; }
    }

    public static bool IsInitialized
    {
        get { return connection != null; }
    }
}
