// Stand-in for the Sfs2X ConfigData: where to connect. Host may carry a port as "host:port", which then wins over Port.
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host = "127.0.0.1";
        public int Port = 9933;
        public string Zone = "";
    }
}
