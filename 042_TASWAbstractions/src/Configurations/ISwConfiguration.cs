/*
 * A read-only configuration contract holding two service base URLs, many relative paths and a help
 * link as strings, a proxy timeout, a cleanup flag and nested notifier timing.
 */
using System;

namespace TA.SW.Abstractions.Configurations
{
    public interface ISwConfiguration
    {
        string InstallationServiceUrl { get; }
        string InstallationServiceUrlBackend { get; }
        string LogStatsUrlPath { get; }
        string SetupProxyServerUrlPath { get; }
        string AgentCheckUrlPath { get; }
        string PingUrlPath { get; }
        string AutoImportUrlPath { get; }
        string ChangeAutoImportDirPath { get; }
        string ReAuthAutoImportPath { get; }
        string AutoSignUrlPath { get; }
        string CertExpireAutoSignPath { get; }
        string CryptoErrorAutoSignPath { get; }
        string AuthErrorAutoSignPath { get; }
        string CertNotFoundAutoSignPath { get; }
        string TariffExpiredAutoSignPath { get; }
        string EnterCSPLicenseHelpUrl { get; }
        /// <summary>
        /// This is already a TimeSpan, so any conversion from seconds belongs to the
        /// implementation.
        /// </summary>
        TimeSpan ProxyRequestTimeoutFromSeconds { get; }
        bool ShouldCleanupCpInstallFiles { get; }
        string STIGetConfigProxyPath { get; }
        ITokenUpdateNotifierSettings TokenUpdateNotifierSettings { get; }
    }

    /// <summary>
    /// A separate settings group reached through TokenUpdateNotifierSettings; its single value is
    /// an interval.
    /// </summary>
    public interface ITokenUpdateNotifierSettings
    {
        TimeSpan BetweenCheckTime { get; }
    }
}
