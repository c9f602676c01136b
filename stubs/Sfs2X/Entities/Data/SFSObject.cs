// Stand-in for the Sfs2X SFSObject: a typed key/value container; wrong-type reads throw InvalidCastException.
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// The Sfs2X class also offers a static NewInstance factory; this stub does not, so objects are
    /// built with new.
    /// </summary>
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> data = new Dictionary<string, SFSDataWrapper>();

        /// <summary>
        /// Reads only bytes in this stub's own encoding, as written by ToBinary; unlike the Sfs2X
        /// method, it cannot parse data from a real SmartFox server.
        /// </summary>
        public static SFSObject NewFromBinaryData(ByteArray ba)
        {
            return SFSCodec.Decode(ba.Bytes);
        }

        internal IEnumerable<KeyValuePair<string, SFSDataWrapper>> Entries => data;

        internal void Put(string key, SFSDataWrapper value)
        {
            data[key] = value ?? new SFSDataWrapper(SFSDataType.NULL, null);
        }

        internal SFSDataWrapper GetData(string key)
        {
            return data.TryGetValue(key, out SFSDataWrapper w) ? w : null;
        }

        // A missing key gives null: a reference-type getter returns it, a value-type getter throws on unboxing.
        private object Get(string key)
        {
            return GetData(key)?.Data;
        }

        private void Put(string key, SFSDataType type, object value)
        {
            Put(key, new SFSDataWrapper(value == null ? SFSDataType.NULL : type, value));
        }

        public bool ContainsKey(string key) => data.ContainsKey(key);
        public bool IsNull(string key) => Get(key) == null;

        public bool GetBool(string key) => (bool)Get(key);
        public byte GetByte(string key) => (byte)Get(key);
        public int GetInt(string key) => (int)Get(key);
        public float GetFloat(string key) => (float)Get(key);
        public double GetDouble(string key) => (double)Get(key);
        public string GetUtfString(string key) => (string)Get(key);
        public ByteArray GetByteArray(string key) => (ByteArray)Get(key);
        public int[] GetIntArray(string key) => (int[])Get(key);
        public float[] GetFloatArray(string key) => (float[])Get(key);
        public ISFSObject GetSFSObject(string key) => (ISFSObject)Get(key);
        public ISFSArray GetSFSArray(string key) => (ISFSArray)Get(key);

        public void PutBool(string key, bool value) => Put(key, SFSDataType.BOOL, value);
        public void PutByte(string key, byte value) => Put(key, SFSDataType.BYTE, value);
        public void PutInt(string key, int value) => Put(key, SFSDataType.INT, value);
        public void PutFloat(string key, float value) => Put(key, SFSDataType.FLOAT, value);
        public void PutDouble(string key, double value) => Put(key, SFSDataType.DOUBLE, value);
        public void PutUtfString(string key, string value) => Put(key, SFSDataType.UTF_STRING, value);
        public void PutBoolArray(string key, bool[] value) => Put(key, SFSDataType.BOOL_ARRAY, value);
        public void PutByteArray(string key, ByteArray value) => Put(key, SFSDataType.BYTE_ARRAY, value);
        public void PutIntArray(string key, int[] value) => Put(key, SFSDataType.INT_ARRAY, value);
        public void PutFloatArray(string key, float[] value) => Put(key, SFSDataType.FLOAT_ARRAY, value);
        public void PutSFSObject(string key, ISFSObject value) => Put(key, SFSDataType.SFS_OBJECT, value);
        public void PutSFSArray(string key, ISFSArray value) => Put(key, SFSDataType.SFS_ARRAY, value);

        public string ToJson() => SFSCodec.ToJson(this);
        /// <summary>
        /// Produces the stub's private binary form rather than the SmartFox protocol bytes that the
        /// Sfs2X ToBinary gives.
        /// </summary>
        public ByteArray ToBinary() => new ByteArray(SFSCodec.Encode(this));

        public override string ToString() => ToJson();
    }
}
