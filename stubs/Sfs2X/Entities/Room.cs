// Stand-in for the Sfs2X Room entity: a room known to this client, with its users and variables.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// In Sfs2X, Room is an interface implemented by SFSRoom; here it is a concrete class with an
    /// internal constructor, so only stub code can create rooms.
    /// </summary>
    public class Room
    {
        private readonly List<User> users = new List<User>();
        private readonly List<RoomVariable> variables = new List<RoomVariable>();

        internal Room(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public bool IsGame { get; internal set; }

        public bool IsHidden { get; internal set; }

        public bool IsPasswordProtected { get; internal set; }

        public List<User> UserList => new List<User>(users);

        public User GetUserById(int id)
        {
            return users.Find(u => u.Id == id);
        }

        public bool ContainsUser(User user)
        {
            return users.Contains(user);
        }

        public RoomVariable GetVariable(string name)
        {
            return variables.Find(v => v.Name == name);
        }

        public List<RoomVariable> GetVariables()
        {
            return new List<RoomVariable>(variables);
        }

        internal void SetVariable(RoomVariable variable)
        {
            variables.RemoveAll(v => v.Name == variable.Name);
            if (!variable.IsNull())
            {
                variables.Add(variable);
            }
        }

        internal void AddUser(User user)
        {
            if (!users.Contains(user))
            {
                users.Add(user);
            }
        }

        internal void RemoveUser(User user)
        {
            users.Remove(user);
        }

        public override string ToString() => "[Room: " + Name + ", Id: " + Id + "]";
    }
}
