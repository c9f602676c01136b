// Stand-in for the Sfs2X SFSArray: a typed, ordered list; wrong-type reads throw InvalidCastException.
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Unlike the Sfs2X class, there is no static NewInstance factory here, so arrays are built
    /// with new.
    /// </summary>
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> data = new List<SFSDataWrapper>();

        internal IEnumerable<SFSDataWrapper> Elements => data;

        internal void Add(SFSDataWrapper value)
        {
            data.Add(value ?? new SFSDataWrapper(SFSDataType.NULL, null));
        }

        private void Add(SFSDataType type, object value)
        {
            Add(new SFSDataWrapper(value == null ? SFSDataType.NULL : type, value));
        }

        private object Get(int index) => data[index].Data;

        public int Size() => data.Count;
        public int Count => data.Count;
        public bool IsNull(int index) => Get(index) == null;

        public int GetInt(int index) => (int)Get(index);
        public float GetFloat(int index) => (float)Get(index);
        public double GetDouble(int index) => (double)Get(index);
        public string GetUtfString(int index) => (string)Get(index);
        public ISFSObject GetSFSObject(int index) => (ISFSObject)Get(index);

        public void AddNull() => Add(SFSDataType.NULL, null);
        public void AddInt(int value) => Add(SFSDataType.INT, value);
        public void AddFloat(float value) => Add(SFSDataType.FLOAT, value);
        public void AddDouble(double value) => Add(SFSDataType.DOUBLE, value);
        public void AddUtfString(string value) => Add(SFSDataType.UTF_STRING, value);
        public void AddSFSObject(ISFSObject value) => Add(SFSDataType.SFS_OBJECT, value);

        public string ToJson() => SFSCodec.ToJson(this);

        public override string ToString() => ToJson();
    }
}
