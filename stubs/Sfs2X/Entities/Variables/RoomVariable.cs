// Stand-in for the Sfs2X RoomVariable interface.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    /// <summary>
    /// Lacks the real IsPrivate and GetDoubleValue members.
    /// </summary>
    public interface RoomVariable
    {
        string Name { get; }
        bool IsPersistent { get; set; }
        bool IsNull();
        int GetIntValue();
        bool GetBoolValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
    }
}
