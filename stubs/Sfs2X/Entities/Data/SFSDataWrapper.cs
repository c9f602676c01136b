// Stand-in for the Sfs2X SFSDataWrapper: one value of an SFSObject/SFSArray with its type.
namespace Sfs2X.Entities.Data
{
    internal sealed class SFSDataWrapper
    {
        public SFSDataWrapper(SFSDataType type, object data)
        {
            Type = type;
            Data = data;
        }

        public SFSDataType Type { get; }

        public object Data { get; }
    }
}
