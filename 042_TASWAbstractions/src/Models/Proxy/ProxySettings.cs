using TA.DB.Abstractions.Enums;

namespace TA.SW.Abstractions.Models.Proxy
{
    public class ProxySettings
    {
        public ConnectionProtocolType ConnectionProtocolType { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public AuthData AuthData { get; set; }
    }

    public class AuthData
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
