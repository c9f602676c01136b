// Stand-in for the Sfs2X ByteArray: a holder for a block of bytes carried in SFSObject/SFSArray.
namespace Sfs2X.Util
{
    public class ByteArray
    {
        public ByteArray(byte[] bytes)
        {
            Bytes = bytes ?? new byte[0];
        }

        public byte[] Bytes { get; }

        public int Length => Bytes.Length;
    }
}
