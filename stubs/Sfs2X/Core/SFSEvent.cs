// Stand-in for the Sfs2X SFSEvent: the event names a SmartFox client raises.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    /// <summary>
    /// Only some of the Sfs2X SFSEvent names are defined here; the library class also has others,
    /// such as LOGOUT and ADMIN_MESSAGE.
    /// </summary>
    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string UDP_INIT = "udpInit";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_REMOVE = "roomRemove";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";

        public SFSEvent(string type, IDictionary<string, object> args = null) : base(type, args)
        {
        }
    }
}
