// Stand-in for the Sfs2X PublicMessageRequest: a message to everyone in a room (the last joined one by default), sender included.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class PublicMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly ISFSObject parameters;
        private readonly Room targetRoom;

        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null) : base("pub")
        {
            this.message = message;
            this.parameters = parameters;
            this.targetRoom = targetRoom;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            msg.PutUtfString("m", message ?? "");
            if (parameters != null)
            {
                msg.PutSFSObject("p", parameters);
            }
            if (targetRoom != null)
            {
                msg.PutInt("r", targetRoom.Id);
            }
        }
    }
}
