// Stand-in for the Sfs2X ISFSObject interface: typed key/value container.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// The Sfs2X interface also has GetLong/PutLong, GetShort/PutShort, GetKeys and Size; this stub
    /// does not.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool IsNull(string key);

        bool GetBool(string key);
        byte GetByte(string key);
        int GetInt(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        ByteArray GetByteArray(string key);
        int[] GetIntArray(string key);
        float[] GetFloatArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);

        void PutBool(string key, bool value);
        void PutByte(string key, byte value);
        void PutInt(string key, int value);
        void PutFloat(string key, float value);
        void PutDouble(string key, double value);
        void PutUtfString(string key, string value);
        void PutBoolArray(string key, bool[] value);
        void PutByteArray(string key, ByteArray value);
        void PutIntArray(string key, int[] value);
        void PutFloatArray(string key, float[] value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);

        string ToJson();
        ByteArray ToBinary();
    }
}
