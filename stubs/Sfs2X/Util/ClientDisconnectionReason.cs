// Stand-in for the Sfs2X ClientDisconnectionReason: the "reason" values of CONNECTION_LOST.
namespace Sfs2X.Util
{
    public static class ClientDisconnectionReason
    {
        public const string MANUAL = "manual";
        public const string KICK = "kick";
        public const string UNKNOWN = "unknown";
    }
}
