// Stand-in for the Sfs2X EventListenerDelegate: the signature of an event listener.
namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);
}
