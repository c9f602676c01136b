// Stand-in for the Sfs2X SFSUserVariable: a user variable, seen by the users in the same rooms.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class SFSUserVariable : BaseVariable, UserVariable
    {
        public SFSUserVariable(string name, object value) : base(name, value)
        {
        }

        internal SFSUserVariable(ISFSObject wire) : base(wire.GetUtfString("n"), ((SFSObject)wire).GetData("v"))
        {
        }
    }
}
