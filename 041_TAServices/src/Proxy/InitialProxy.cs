/*
 * Loads proxy settings from the first ProxyParams record on first use and turns them into an
 * IWebProxy. Both values sit behind Lazy, and LazyWebProxy reads the settings Lazy, so the
 * database is queried at most once, whichever member is touched first. With no record, RawSettings
 * and LazyWebProxy.Value are both null.
 */
using System;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;
using TA.Services.Interfaces.Proxy;
using ProxySettings = TA.Services.Interfaces.Proxy.Models.ProxySettings;
using AuthData = TA.Services.Interfaces.Proxy.Models.AuthData;

namespace TA.Services.Proxy
{
    public class InitialProxy : IInitialProxy
    {
        private readonly ILogger<InitialProxy> _logger;
        private readonly Lazy<ProxySettings> _proxySettings;
        
        public InitialProxy(IServiceScopeFactory serviceScopeFactory, ILogger<InitialProxy> logger)
        {
            _logger = logger;
            _proxySettings = new Lazy<ProxySettings>(() => InitProxySettings(serviceScopeFactory));
            LazyWebProxy = new Lazy<IWebProxy>(InitProxy);
        }

        public ProxySettings RawSettings => _proxySettings.Value;
        
        public Lazy<IWebProxy> LazyWebProxy { get; }

        private ProxySettings InitProxySettings(IServiceScopeFactory serviceScopeFactory)
        {
            // A fresh scope supplies the repository and is disposed when the method returns, so
            // services resolved from it are released with it.
            using var scope = serviceScopeFactory.CreateScope();
            
            // A missing repository registration and an empty table both lead to the null branch
            // below.
            var proxyParams = scope.ServiceProvider.GetService<IRepository<ProxyParams>>()?.FirstOrDefault();

            if (proxyParams == null)
            {
                _logger.LogInformation("Настройки прокси не заданы. Будут использоваться параметры по умолчанию!");

                return null;
            }
            
            var proxySettings = new ProxySettings
            {
                Address = new UriBuilder(proxyParams.ConnectionProtocolType.ToString(), proxyParams.Address, proxyParams.Port).Uri
            };

            // Credentials are attached only when a login is present, so a password without a login
            // is dropped.
            if (proxyParams.Login != null)
            {
                proxySettings.AuthData = new AuthData { Login = proxyParams.Login, Password = proxyParams.Password };
            }

            _logger.LogInformation($"Настройки прокси, которые будут использоваться [{proxySettings}]");

            return proxySettings;
        }

        private IWebProxy InitProxy()
        {
            var rawProxy = _proxySettings.Value;

            if (rawProxy == null)
            {
                return null;
            }

            var proxy = new WebProxy { Address = rawProxy.Address };
            
            if (rawProxy.AuthData != null)
            {
                proxy.Credentials = new NetworkCredential(rawProxy.AuthData.Login, rawProxy.AuthData.Password);
            }

            return proxy;
        }
    }
}
