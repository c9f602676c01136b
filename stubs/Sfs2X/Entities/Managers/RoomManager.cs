// Stand-in for the Sfs2X room manager: the rooms of the zone this client knows.
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
    public class RoomManager
    {
        private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();

        public List<Room> GetRoomList()
        {
            return new List<Room>(rooms.Values);
        }

        internal Room GetRoomById(int id)
        {
            return rooms.TryGetValue(id, out Room r) ? r : null;
        }

        internal void Add(Room room)
        {
            rooms[room.Id] = room;
        }

        internal void Clear()
        {
            rooms.Clear();
        }
    }
}
