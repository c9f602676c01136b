// Stand-in for the Sfs2X ExtensionRequest: a command for the server side; the stand-in server hands it on to the other users of the room.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class ExtensionRequest : BaseRequest
    {
        private readonly string extCmd;
        private readonly ISFSObject parameters;
        private readonly Room room;
        private readonly bool useUDP;

        public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null, bool useUDP = false) : base("ext")
        {
            this.extCmd = extCmd;
            this.parameters = parameters;
            this.room = room;
            this.useUDP = useUDP;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            msg.PutUtfString("cmd", extCmd ?? "");
            msg.PutSFSObject("p", parameters ?? new SFSObject());
            msg.PutBool("udp", useUDP);
            if (room != null)
            {
                msg.PutInt("r", room.Id);
            }
        }
    }
}
