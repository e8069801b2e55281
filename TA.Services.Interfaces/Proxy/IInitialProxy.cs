using System;
using System.Net;
using TA.Services.Interfaces.Proxy.Models;

namespace TA.Services.Interfaces.Proxy
{
    /// <summary>
    /// The proxy stored in the agent's database; both members are null when none is set.
    /// </summary>
    public interface IInitialProxy
    {
        ProxySettings RawSettings { get; }
        Lazy<IWebProxy> LazyWebProxy { get; }
    }
}

namespace TA.Services.Interfaces.Proxy.Models
{
    public class ProxySettings
    {
        public Uri Address { get; set; }
        public AuthData AuthData { get; set; }

        public override string ToString()
        {
            return $"Address: {Address}, Login: {AuthData?.Login}";
        }
    }

    public class AuthData
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
