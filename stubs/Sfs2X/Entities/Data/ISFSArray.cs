// Stand-in for the Sfs2X ISFSArray interface: typed, ordered list of values.
namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// The Sfs2X interface also has GetBool, GetLong, GetShort and more; this stub does not.
    /// </summary>
    public interface ISFSArray
    {
        int Size();
        int Count { get; }
        bool IsNull(int index);

        int GetInt(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        ISFSObject GetSFSObject(int index);

        void AddNull();
        void AddInt(int value);
        void AddFloat(float value);
        void AddDouble(double value);
        void AddUtfString(string value);
        void AddSFSObject(ISFSObject value);

        string ToJson();
    }
}
