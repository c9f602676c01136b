// Stand-in for the Sfs2X User entity: a user seen by this client, with its variables.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public class User
    {
        private readonly List<UserVariable> variables = new List<UserVariable>();

        internal User(int id, string name, bool isItMe)
        {
            Id = id;
            Name = name;
            IsItMe = isItMe;
        }

        public int Id { get; }

        public string Name { get; }

        public bool IsItMe { get; }

        public int PrivilegeId { get; set; }

        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public UserVariable GetVariable(string name)
        {
            return variables.Find(v => v.Name == name);
        }

        public List<UserVariable> GetVariables()
        {
            return new List<UserVariable>(variables);
        }

        // A variable whose value is null removes the variable of that name.
        public void SetVariable(UserVariable variable)
        {
            variables.RemoveAll(v => v.Name == variable.Name);
            if (!variable.IsNull())
            {
                variables.Add(variable);
            }
        }

        public override string ToString() => "[User: " + Name + ", Id: " + Id + "]";
    }
}
