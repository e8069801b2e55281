/*
 * Proxy connection settings: protocol, address, port, login and password; unlike the other models,
 * its Id is an int.
 */
using TA.DB.Abstractions.Enums;

namespace TA.DB.Abstractions.Models
{
    public class ProxyParams
    {
        public int Id { get; set; }

        public ConnectionProtocolType ConnectionProtocolType { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
