// Stand-in for the Sfs2X buddy-list namespace (imported by the program; nothing in it is called).
namespace Sfs2X.Requests.Buddylist
{
    public enum BuddyOnlineState
    {
        ONLINE,
        OFFLINE,
    }
}
