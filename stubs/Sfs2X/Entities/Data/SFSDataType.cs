// Stand-in for the Sfs2X SFSDataType: the value types an SFSObject/SFSArray can hold.
namespace Sfs2X.Entities.Data
{
    internal enum SFSDataType : byte
    {
        NULL,
        BOOL,
        BYTE,
        INT,
        FLOAT,
        DOUBLE,
        UTF_STRING,
        BOOL_ARRAY,
        BYTE_ARRAY,
        INT_ARRAY,
        FLOAT_ARRAY,
        SFS_ARRAY,
        SFS_OBJECT,
    }
}
