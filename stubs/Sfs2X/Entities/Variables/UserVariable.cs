// Stand-in for the Sfs2X UserVariable interface.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    /// <summary>
    /// Lacks the real GetDoubleValue member.
    /// </summary>
    public interface UserVariable
    {
        string Name { get; }
        bool IsNull();
        int GetIntValue();
        bool GetBoolValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
    }
}
