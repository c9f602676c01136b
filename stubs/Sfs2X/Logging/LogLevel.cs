// Stand-in for the Sfs2X logging levels (the namespace is imported by the program; nothing in it is called).
namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        DEBUG = 100,
        INFO = 200,
        WARN = 300,
        ERROR = 400,
    }
}
