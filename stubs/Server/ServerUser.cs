// Stand-in game server: what the server knows of one logged-in user (a snapshot for tests).
using Sfs2X.Entities.Data;

namespace GameServer
{
    public sealed class ServerUser
    {
        public ServerUser(int id, string name, string zone, int roomId, ISFSObject loginParams)
        {
            Id = id;
            Name = name;
            Zone = zone;
            RoomId = roomId;
            LoginParams = loginParams;
        }

        public int Id { get; }

        public string Name { get; }

        public string Zone { get; }

        /// <summary>The joined room, 0 when none.</summary>
        public int RoomId { get; }

        /// <summary>The parameters the user logged in with.</summary>
        public ISFSObject LoginParams { get; }
    }
}
