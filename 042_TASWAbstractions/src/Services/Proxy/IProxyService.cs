/*
 * A disposable contract to read, store or delete proxy settings, and to test a connection
 * asynchronously with given settings, cancellable through a token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TA.SW.Abstractions.Models.Proxy;

namespace TA.SW.Abstractions.Services.Proxy
{
    public interface IProxyService : IDisposable
    {
        ProxySettings GetProxySettings();
        void AddOrUpdateProxySettings(ProxySettings proxySettings);
        bool DeleteProxySettings();
        Task CheckConnection(ProxySettings proxySettings, CancellationToken token);
    }
}
