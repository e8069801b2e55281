/*
 * An IInitialProxy with no proxy. Both members return null, so LazyWebProxy itself is null, not a
 * Lazy that holds null.
 */
using System;
using System.Net;
using TA.Services.Interfaces.Proxy;
using TA.Services.Interfaces.Proxy.Models;

namespace TA.Services.Proxy
{
    public class FakeInitialProxy : IInitialProxy
    {
        public ProxySettings RawSettings => null;
        public Lazy<IWebProxy> LazyWebProxy => null;
    }
}
