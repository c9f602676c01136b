// Stand-in for the Sfs2X variable base: a named, typed value (null, bool, int, double, string, SFSObject or SFSArray).
using Sfs2X.Entities.Data;
using Sfs2X.Exceptions;

namespace Sfs2X.Entities.Variables
{
    public abstract class BaseVariable
    {
        private readonly SFSDataWrapper value;

        protected BaseVariable(string name, object val)
        {
            Name = name;
            value = Wrap(val);
        }

        internal BaseVariable(string name, SFSDataWrapper wrapped)
        {
            Name = name;
            value = wrapped;
        }

        public string Name { get; }

        public bool IsNull() => value.Data == null;

        /// <summary>
        /// The Sfs2X class also has GetDoubleValue, GetSFSArrayValue and Value/Type properties;
        /// this stub does not, so a double or SFSArray value stored by Wrap has no typed getter.
        /// </summary>
        public int GetIntValue() => (int)value.Data;
        public bool GetBoolValue() => (bool)value.Data;
        public string GetStringValue() => (string)value.Data;
        public ISFSObject GetSFSObjectValue() => (ISFSObject)value.Data;

        // Wire form shared with the server: {n: name, v: typed value, p: persistent}.
        internal SFSObject ToWire(bool persistent)
        {
            var o = new SFSObject();
            o.PutUtfString("n", Name);
            o.Put("v", value);
            o.PutBool("p", persistent);
            return o;
        }

        private static SFSDataWrapper Wrap(object val)
        {
            switch (val)
            {
                case null: return new SFSDataWrapper(SFSDataType.NULL, null);
                case bool b: return new SFSDataWrapper(SFSDataType.BOOL, b);
                case int i: return new SFSDataWrapper(SFSDataType.INT, i);
                case double d: return new SFSDataWrapper(SFSDataType.DOUBLE, d);
                case float f: return new SFSDataWrapper(SFSDataType.DOUBLE, (double)f);
                case string s: return new SFSDataWrapper(SFSDataType.UTF_STRING, s);
                case ISFSObject o: return new SFSDataWrapper(SFSDataType.SFS_OBJECT, o);
                case ISFSArray a: return new SFSDataWrapper(SFSDataType.SFS_ARRAY, a);
                default: throw new SFSError("Unsupported variable type: " + val.GetType().Name);
            }
        }

        public override string ToString() => "[Var: " + Name + "]";
    }
}
