// Stand-in for the Sfs2X SFSRoomVariable: a room variable; a non-persistent one goes when its owner leaves the room.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class SFSRoomVariable : BaseVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object value) : base(name, value)
        {
        }

        internal SFSRoomVariable(ISFSObject wire) : base(wire.GetUtfString("n"), ((SFSObject)wire).GetData("v"))
        {
            IsPersistent = wire.ContainsKey("p") && wire.GetBool("p");
        }

        public bool IsPersistent { get; set; }
    }
}
