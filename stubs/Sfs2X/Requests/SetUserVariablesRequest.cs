// Stand-in for the Sfs2X SetUserVariablesRequest: sets this user's variables for the users who share a room with it.
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public class SetUserVariablesRequest : BaseRequest
    {
        private readonly List<UserVariable> variables;

        public SetUserVariablesRequest(ICollection<UserVariable> userVariables) : base("uvars")
        {
            variables = new List<UserVariable>(userVariables);
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            var list = new SFSArray();
            foreach (UserVariable v in variables)
            {
                list.AddSFSObject(((BaseVariable)v).ToWire(false));
            }
            msg.PutSFSArray("vars", list);
        }
    }
}
