/*
 * Shared base for platform-specific system services. It logs and triggers reboots, records how the
 * setup wizard should be started after a reboot, and lists the current user's personal
 * certificates. The reboot itself and file-association handling are left to subclasses. Scoped
 * services (the temp data storage adapter, the crypto service and the validator) are obtained
 * through IServiceProviderAdapter.MakeScopeOperation and used only inside its callback. Start
 * arguments are stored as a relative path plus query under one fixed key, replacing any earlier
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Enums;
using TA.SW.Abstractions.Enums.System;
using TA.SW.Abstractions.Models.System;
using TA.SW.Abstractions.Services.System;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface;
using IxdeTro.Interface.Data.InternalAbstract;
using TA.Services.Interfaces.Support;
using TA.Constants;

namespace TA.SW.Services.Impls.System.Base
{
    public abstract class SystemService : ISystemService
    {
        protected readonly ILogger<SystemService> Logger;
        private readonly IServiceProviderAdapter _serviceProviderAdapter;

        protected SystemService(ILogger<SystemService> logger, IServiceProviderAdapter serviceProviderAdapter)
        {
            Logger = logger;
            _serviceProviderAdapter = serviceProviderAdapter;
        }

        /// <summary>
        /// eventType is only logged here and nothing is stored. Start arguments for after the
        /// reboot are recorded separately by ScheduleSwStartAfterReboot.
        /// </summary>
        public void RebootMachineWithParams(RebootEventType eventType)
        {
            Logger.LogInformation($"Отправляем систему на перезагрузку. Тип события {eventType}");
            RebootOS();
        }

        public void ScheduleSwStartAfterReboot(string startPage, RebootEventType eventType,
            IDictionary<string, string> additionalParams)
        {
            var sb = new StringBuilder();
            // A null or empty startPage leaves the result starting with "/?state=". Otherwise
            // outer slashes are trimmed and one leading slash is added, so "proxy/" becomes
            // "/proxy" and the query starts "/proxy/?state=" followed by the enum name.
            var pathPart = string.IsNullOrEmpty(startPage) ? startPage : "/" + startPage.Trim('/');
            sb.Append($"{pathPart}/?state={eventType}");
            if (additionalParams is not null)
            {
                foreach (var append in additionalParams)
                {
                    // Keys and values are URL-encoded, while eventType is written unencoded as its
                    // enum name.
                    sb.Append($"&{HttpUtility.UrlEncode(append.Key)}={HttpUtility.UrlEncode(append.Value)}");
                }
            }

            var resUrlQuery = sb.ToString();

            Logger.LogInformation(
                $"Запланировали запуск МН для ребута с типом [{eventType}]. После запуска ТА запустим со следующими параметрами МН не зависимо от успешности дальнейшей перезагрузки [{resUrlQuery}]");

            _serviceProviderAdapter.MakeScopeOperation<ITempDataStorageAdapter>(tempAdapter =>
            {
                // The old entry is deleted first so the new query replaces it instead of being
                // added beside it.
                if (tempAdapter.CheckKeyExist(TempDataStorage.Keys.AfterStartMnArguments))
                {
                    tempAdapter.DeleteKey(TempDataStorage.Keys.AfterStartMnArguments);
                }

                tempAdapter.AppendNewOneTimeAccessData(TempDataStorage.Keys.AfterStartMnArguments, resUrlQuery);
            });
            Logger.LogInformation($"Добавили данные в БД.");
        }
        
        /// <summary>
        /// A null, empty or whitespace searchString returns every certificate read from the store,
        /// unfiltered.
        /// </summary>
        public IEnumerable<FpCertDataBaseExt> GetCerts(string? searchString)
        {
            try
            {
                Logger.LogInformation("Начинаем процесс получения сертификатов");
                    return _serviceProviderAdapter.MakeScopeOperation<IServiceProvider, IEnumerable<FpCertDataBaseExt>>(serviceProvider =>
                    {
                        var crypto = serviceProvider.GetRequiredService<global::IxdeTro.Interface.Base.IIxdeTro>();
                        var certValidator = serviceProvider.GetRequiredService<ICertValidator>();

                        // "My" is the standard name of the personal certificate store.
                        var storeName = "My";

                        Logger.LogInformation("Получаем сертификаты");
                        var store = crypto.IxdeTroCertificateOperations.OpenStore(
                            StoreLocation.CurrentUser,
                            storeName);

                        var additionalParams = new AdditionalCertParams(
                            true,
                            true,
                            storeName,
                            true,
                            true
                        );

                        IEnumerable<X509Certificate2Tx> result = store.GetAllCertificates(
                            crypto.CreateValidator(additionalParams, true));

                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            Logger.LogInformation("Фильтруем полученные сертификаты");
                            // A certificate matches if the search text occurs, ignoring case, in
                            // the given name and surname joined by a space, in the company name or
                            // in the INN. For example, "7701" matches an INN of "7701234567".
                            result = result.Where(q =>
                                    string.Join(' ', q.GivenName, q.Surname).Contains(searchString,
                                        StringComparison.InvariantCultureIgnoreCase)
                                    || (!string.IsNullOrEmpty(q.CompanyName) && q.CompanyName.Contains(searchString,
                                        StringComparison.InvariantCultureIgnoreCase))
                                    || (!string.IsNullOrEmpty(q.Inn) && q.Inn.Contains(searchString,
                                        StringComparison.InvariantCultureIgnoreCase)))
                                .AsEnumerable();
                        }

                        Logger.LogInformation("Получение сертификатов успешно завершено");
                        // The projection is materialized here, so the store is read and filtered
                        // while the scope is alive and inside this try block.
                        return result.Select(tx => ConvertCertToOutput(tx, certValidator)).ToList();
                    });
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка при получении сертификатов");
                // Rethrowing with a bare throw keeps the original stack trace, so the caller still
                // sees the exception after it is logged.
                throw;
            }
        }
        /// <summary>
        /// These platform-specific members are implemented by subclasses. RebootOS is the one that
        /// RebootMachineWithParams relies on.
        /// </summary>
        public abstract bool IsFileExtensionAssociationExists(string extension);
        public abstract bool CanChangeFileAssociation();
        public abstract void SetFileExtensionAssociation(string extension, string softwareProgramId);

        protected abstract void RebootOS();

        private FpCertDataBaseExt ConvertCertToOutput(X509Certificate2Tx cert, ICertValidator certValidator)
        {
            return new FpCertDataBaseExt()
            {
                CertThumbprint = cert.Thumbprint?.ToLower(),
                CertExpDate = DateTime.Parse(cert.GetExpirationDateString()),
                OwnerGivenName = cert.GivenName,
                OwnerSurName = cert.Surname,
                CompanyName = cert.CompanyName,
                CompanyInn = cert.Inn,
                CertBody = Convert.ToBase64String(cert.RawData),
                IsCertNewQES = certValidator.IsCertNewQES(cert),
                IsFirstPerson = certValidator.IsCertFirstPerson(cert),
                IncludeCryptoProLicense = cert.HasCryptoProLicence,
            };
        }
    }
}
