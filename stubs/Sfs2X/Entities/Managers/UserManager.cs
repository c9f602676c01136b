// Stand-in for the Sfs2X user manager: the users this client knows, one object per user id.
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
    public class UserManager
    {
        private readonly Dictionary<int, User> users = new Dictionary<int, User>();

        public List<User> GetUserList()
        {
            return new List<User>(users.Values);
        }

        internal User GetUserById(int id)
        {
            return users.TryGetValue(id, out User u) ? u : null;
        }

        internal void Add(User user)
        {
            users[user.Id] = user;
        }

        internal void Remove(User user)
        {
            users.Remove(user.Id);
        }

        internal void Clear()
        {
            users.Clear();
        }
    }
}
