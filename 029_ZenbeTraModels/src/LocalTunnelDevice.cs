/*
 * Reads a UUID and an IP from a comma-separated list of key=value pairs.
 */
using System.Linq;

namespace ZenbeTra.Models
{
    public class LocalTunnelDevice
    {
        #region Properties
        public string UUID { get; private set; }
        public string IP { get; private set; }
        #endregion

        #region Constructors

        public LocalTunnelDevice(string val)
        {
            foreach (var s in val.Split(','))
            {
                var p = s.Split('=').ToArray();
                if (p[0] == "uuid")
                    UUID = p[1];
                if (p[0] == "ip")
                    IP = p[1];
            }
        }
        #endregion
    }
}
