// Stand-in for the Sfs2X request base: turns a request into one message of the client/server wire form.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public abstract class BaseRequest : IRequest
    {
        private readonly string command;

        protected BaseRequest(string command)
        {
            this.command = command;
        }

        internal SFSObject ToMessage(SmartFox sfs)
        {
            var msg = new SFSObject();
            msg.PutUtfString("c", command);
            Fill(msg, sfs);
            return msg;
        }

        internal abstract void Fill(SFSObject msg, SmartFox sfs);
    }
}
