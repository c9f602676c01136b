// Stand-in for the Sfs2X PrivateMessageRequest: a message to one user by id; the sender gets it too.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class PrivateMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly int recipientId;
        private readonly ISFSObject parameters;

        public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null) : base("priv")
        {
            this.message = message;
            this.recipientId = recipientId;
            this.parameters = parameters;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            msg.PutUtfString("m", message ?? "");
            msg.PutInt("to", recipientId);
            if (parameters != null)
            {
                msg.PutSFSObject("p", parameters);
            }
        }
    }
}
