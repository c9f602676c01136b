// Stand-in for the Sfs2X BaseEvent: an event type with its parameters (keys as the client fills them).
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary<string, object> args = null)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }

        public string Type { get; }

        public IDictionary<string, object> Params { get; set; }

        public override string ToString() => Type;
    }
}
