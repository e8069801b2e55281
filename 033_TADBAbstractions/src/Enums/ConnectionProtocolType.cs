/*
 * Proxy protocol kinds, numbered implicitly from zero starting at Http.
 */
namespace TA.DB.Abstractions.Enums
{
    public enum ConnectionProtocolType
    {
        Http,
        Socks4,
        Socks4a,
        Socks5
    }
}
