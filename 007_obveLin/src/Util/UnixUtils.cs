/*
 * Checks whether any line of /etc/hosts contains both the given IP and hostname as plain
 * substrings, so commented-out lines also match.
 */
using System.IO;
using System.Linq;

namespace obveLin.Util;

internal static class UnixUtils
{
    public const string LOCALHOST_IP = "127.0.0.1";
    public const string QUARONEX_HOSTNAME = "objectMount";
    
    public static bool EtcHostsHasEntry(string ip, string hostname)
    {
        return File.ReadLines("/etc/hosts").Any(line => line.Contains(ip) && line.Contains(hostname));
    }
}
