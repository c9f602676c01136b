// Stand-in for the Sfs2X SetRoomVariablesRequest: sets variables of a room (the last joined one by default).
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public class SetRoomVariablesRequest : BaseRequest
    {
        private readonly List<RoomVariable> variables;
        private readonly Room room;

        public SetRoomVariablesRequest(ICollection<RoomVariable> roomVariables, Room room = null) : base("rvars")
        {
            // This stub sends an empty collection as it is, while Sfs2X rejects a request that
            // names no variables.
            variables = new List<RoomVariable>(roomVariables);
            this.room = room;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            var list = new SFSArray();
            foreach (RoomVariable v in variables)
            {
                list.AddSFSObject(((BaseVariable)v).ToWire(v.IsPersistent));
            }
            msg.PutSFSArray("vars", list);
            if (room != null)
            {
                msg.PutInt("r", room.Id);
            }
        }
    }
}
