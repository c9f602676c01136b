// Stand-in for the Sfs2X LoginRequest: logs into a zone (the config's zone when none is named) with parameters.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class LoginRequest : BaseRequest
    {
        private readonly string userName;
        private readonly string password;
        private readonly string zoneName;
        private readonly ISFSObject parameters;

        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null) : base("login")
        {
            this.userName = userName;
            this.password = password;
            this.zoneName = zoneName;
            this.parameters = parameters;
        }

        internal override void Fill(SFSObject msg, SmartFox sfs)
        {
            msg.PutUtfString("un", userName ?? "");
            msg.PutUtfString("pw", password ?? "");
            // If no zone is given here or in the config, this stub sends an empty name, while the
            // Sfs2X client rejects the request as missing a zone.
            msg.PutUtfString("zn", string.IsNullOrEmpty(zoneName) ? sfs.Config?.Zone ?? "" : zoneName);
            msg.PutSFSObject("p", parameters ?? new SFSObject());
        }
    }
}
