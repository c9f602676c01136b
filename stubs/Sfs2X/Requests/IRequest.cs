// Stand-in for the Sfs2X IRequest interface: something SmartFox.Send can send.
namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }
}
