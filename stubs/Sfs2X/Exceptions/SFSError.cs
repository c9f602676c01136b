// Stand-in for the Sfs2X SFSError: an error raised by the client for a bad request.
using System;

namespace Sfs2X.Exceptions
{
    public class SFSError : Exception
    {
        public SFSError(string message) : base(message)
        {
        }
    }
}
