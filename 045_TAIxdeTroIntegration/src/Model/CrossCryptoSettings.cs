/*
 * Builds the crypto library's settings when constructed, from the "CrossCryptoSettings"
 * configuration section and the optimization config. Proxy settings are read later, on the first
 * access of ProxySettings, through a Lazy. It converts the initial proxy data once and caches the
 * result, even when that result is null.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Cryptography.X509Certificates;
using TA.Services.Interfaces.Proxy;
using Telbenix.Optimization.Abstractions;
using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Integration.Model;

/// <summary>
/// Настройки библиотеки кросскриптографии
/// </summary>
public class CrossCryptoSettings : ICrossCryptoSettings
{
    private readonly Lazy<IProxySettings> _lazyProxySettings;
    private readonly ILogger<CrossCryptoSettings> _logger;

    /// <summary>
    /// Инициализирует новый экземпляр <see cref="CrossCryptoSettings"/>
    /// </summary>
    public CrossCryptoSettings(
        IConfiguration configuration,
        IInitialProxy initialProxy,
        ILogger<CrossCryptoSettings> logger,
        IConfig optimizationConfig)
    {
        _logger = logger;

        var section = configuration.GetSection("CrossCryptoSettings");

        TspServerAddress = section.GetValue("TspServerAddress", "http://tsp.example/TSP/tsp.srf");
        // Enum.Parse is case-sensitive and throws for a name that is not a StoreLocation member,
        // so a bad value fails construction. CurrentUser is used when the key is absent.
        StoreLocationDefault = Enum.Parse<StoreLocation>(
            section.GetValue("StoreLocationDefault", nameof(StoreLocation.CurrentUser)));
        MaxFileSizeInMemory = optimizationConfig.MaxFileSizeInMemory;
        TempFilePath = optimizationConfig.TempFolderPath;
        DisableCheckPrivateKeyDateValidity = section.GetValue("DisableCheckPrivateKeyDateValidity", false);

        var alwaysInMemory = optimizationConfig.AlwaysInMemory;
        // AlwaysInMemory overrides the configured limit with int.MaxValue, the largest size the
        // field can express.
        if (alwaysInMemory)
        {
            MaxFileSizeInMemory = int.MaxValue;
        }

        _lazyProxySettings = new Lazy<IProxySettings>(() => LoadProxySettings(initialProxy));
    }

    public string TempFilePath { get; set; }

    public IProxySettings ProxySettings => _lazyProxySettings.Value;

    public string TspServerAddress { get; set; }
    
    public int? MaxFileSizeInMemory { get; set; }
    
    public StoreLocation? StoreLocationDefault { get; }
    
    public bool? DisableCheckPrivateKeyDateValidity { get; set; }

    private IProxySettings LoadProxySettings(IInitialProxy initialProxy)
    {
        try
        {
            var proxySettings = initialProxy.RawSettings;
            // When no raw proxy is configured, there are no proxy settings.
            if (proxySettings == null)
            {
                return null;
            }

            var txSettings = new ProxySettings
            {
                Url = proxySettings.Address.ToString()
            };

            // Credentials are copied only when authentication data exists; otherwise Login and
            // Password stay null.
            if (proxySettings.AuthData != null)
            {
                txSettings.Login = proxySettings.AuthData.Login;
                txSettings.Password = proxySettings.AuthData.Password;
            }

            return txSettings;
        }
        catch (Exception e)
        {
            // Any conversion error is logged and yields null, so a faulty proxy configuration does
            // not reach callers as an exception.
            _logger.LogError(e, "Ошибка при попытке получить и преобразовать настройки прокси для крипто либы!");
        }

        return null;
    }
}
