using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models.AutoSign;
using TA.OS.AutoSign.Abstractions.Models.DB;

namespace TA.OS.AutoSign.Abstractions.Config
{
    /// <summary>The "AutoSignConfig" section of the agent's settings.</summary>
    public interface IAutoSignConfig
    {
        bool IsEnabled { get; }
        TimeSpan TimesBetweenRequest { get; }
        int MaxServerErrorForOneOrg { get; }
        TimeSpan TimeOfDelayAfterServerError { get; }
        bool NeedCheckCPLicense { get; }
    }
}

namespace TA.OS.AutoSign.Abstractions.Models.DB
{
    /// <summary>One organisation's auto-sign data, converted from its database settings.</summary>
    public class OrgData
    {
        public Guid Id { get; set; }
        public string AccessToken { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsExpired { get; set; }
        public Guid OSAbonentId { get; set; }
        public string OrgName { get; set; }
        public CertData Cert { get; set; }

        public override string ToString() => $"Id={Id}, OSAbonentId={OSAbonentId}, OrgName={OrgName}, CertThumb={Cert?.Thumb}";
    }

    public class CertData
    {
        public Guid Id { get; set; }
        public string Thumb { get; set; }
        public string Body { get; set; }
        public DateTime ExpireDate { get; set; }
        public CertStatus Status { get; set; }
        public bool HasIntegratedLicense { get; set; }
    }
}

namespace TA.OS.AutoSign.Abstractions.Services
{
    public interface IAutoSign
    {
        Task Start(CancellationToken cancellationToken);
        void StartAutoSignForOrg(AutoSignSettings autoSignSettings, string token);
        void StartAutoSignForOrg(AutoSignSettings autoSignSettings);
        void StartAutoSignForOrg(OrgData orgData);
        Task StopAutoSignForOrg(Guid orgId);
        Task StopAutoSignIfExist(Guid orgId);
    }

    public interface IAutoSignOperator
    {
        void StartAutoSign(OrgData orgData, CancellationToken cancellationToken);
        Task StopAutoSign(Guid orgId);
        Task StopAutoSignIfExist(Guid orgId);
    }

    public interface IAutoSignWorker
    {
        Task MakeAutoSign(CancellationToken cancellationToken);
    }
}

namespace TA.OS.AutoSign.Abstractions.Services.DB
{
    public interface IAutoSignDbAdapter
    {
        List<OrgData> GetAllActiveOrg();
        void SetCertStatus(Guid orgId, CertStatus certStatus);
        void SetOrgAuthFailed(Guid orgId);
        void DisableAutoSignOrg(Guid orgId);
    }

    public interface IDBDataConverter
    {
        OrgData Convert(AutoSignSettings autoSignSettings, string accessToken);
    }
}

namespace TA.OS.AutoSign.Abstractions.Services.Notification
{
    /// <summary>The tray notifications of auto-sign.</summary>
    public interface IAutoSignNotificationProvider
    {
        void HandleNotificationWihCertError(CertStatus certStatus, OrgData orgData);
        void HandleOSAuthError(OrgData orgData);
        void HandleTariffExpired(OrgData orgData);
        void HandleOSServerError();
        void HandleCryptoProExpired();
    }
}

namespace TA.OS.AutoSign.Abstractions.Services.Support
{
    public interface ICryptoProLicenseChecker
    {
        bool IsLicenseValid();
    }
}

namespace TA.OS.AutoSign.Abstractions.Support
{
    public static class AutoSignSettingsExtensions
    {
        /// <summary>
        /// Enabled, with a good token and a certificate in normal state: only such settings are
        /// started.
        /// </summary>
        public static bool CanBeAutoSign(this AutoSignSettings settings) =>
            settings is { IsEnabled: true, IsTokenExpired: false, Cert.Status: CertStatus.Normal };
    }
}
