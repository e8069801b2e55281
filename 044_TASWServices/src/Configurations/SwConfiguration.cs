using Microsoft.Extensions.Configuration;
using TA.SW.Abstractions.Configurations;

namespace TA.SW.Services.Configurations;

/// <summary>
/// Settings of the software services, bound from the "SwConfiguration" section.
/// </summary>
public class SwConfiguration : ISwConfiguration
{
    public SwConfiguration(IConfiguration configuration)
    {
        configuration.GetSection(nameof(SwConfiguration)).Bind(this);
    }

    public string InstallationServiceUrl { get; set; }
    public string InstallationServiceUrlBackend { get; set; }
    public string LogStatsUrlPath { get; set; }
    public string SetupProxyServerUrlPath { get; set; }
    public string AgentCheckUrlPath { get; set; }
    public string PingUrlPath { get; set; }
    public string AutoImportUrlPath { get; set; }
    public string ChangeAutoImportDirPath { get; set; }
    public string ReAuthAutoImportPath { get; set; }
    public string AutoSignUrlPath { get; set; }
    public string CertExpireAutoSignPath { get; set; }
    public string CryptoErrorAutoSignPath { get; set; }
    public string AuthErrorAutoSignPath { get; set; }
    public string CertNotFoundAutoSignPath { get; set; }
    public string TariffExpiredAutoSignPath { get; set; }
    public string EnterCSPLicenseHelpUrl { get; set; }
    public int ProxyRequestTimeoutSeconds { get; set; } = 30;
    public TimeSpan ProxyRequestTimeoutFromSeconds => TimeSpan.FromSeconds(ProxyRequestTimeoutSeconds);
    public bool ShouldCleanupCpInstallFiles { get; set; }
    public string STIGetConfigProxyPath { get; set; }
    public TokenUpdateNotifierSettings TokenUpdateNotifier { get; set; } = new();
    ITokenUpdateNotifierSettings ISwConfiguration.TokenUpdateNotifierSettings => TokenUpdateNotifier;
}

public class TokenUpdateNotifierSettings : ITokenUpdateNotifierSettings
{
    public TimeSpan BetweenCheckTime { get; set; } = TimeSpan.FromHours(1);
}
