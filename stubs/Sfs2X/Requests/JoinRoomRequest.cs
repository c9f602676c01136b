// Stand-in for the Sfs2X JoinRoomRequest: joins a room by id, leaving the room joined before.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class JoinRoomRequest : BaseRequest
    {
        private readonly int roomId;

        public JoinRoomRequest(int roomId) : base("join")
        {
            this.roomId = roomId;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            msg.PutInt("r", roomId);
        }
    }
}
