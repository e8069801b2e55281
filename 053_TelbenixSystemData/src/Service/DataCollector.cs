/*
 * Abstract base for gathering system data. Derived platform classes supply the raw generators for
 * OS, hardware, user, browser, driver and GenerateVipNetInfo data, and this class routes each
 * generator through CallWrapper.WrapCall and caches the result. OS, user and app info are computed
 * once through Lazy. Hardware and software info go through LazyWithLifeTime and are rebuilt when
 * the configured cache time has passed. Crypto work (certificates, storages, provider version and
 * license) runs inside ICrossCryptoAdapter.OperateWithIxdeTro, and the crypto methods log any
 * exception and return null. App info reads the user cache and antivirus collection reads the OS
 * cache, so reading one value can trigger another generator.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.Support;
using Telbenix.SystemData.Models;
using Telbenix.SystemData.Models.Soft;
using Telbenix.SystemData.Models.System;
using Telbenix.SystemData.InternalAbstractions;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Support;
using Telbenix.SystemData.Abstractions.System;
using Telbenix.SystemData.Support;
using Helpers.Interfaces.Exceptions;
using IxdeTro.Interface.Models.Validators;

namespace Telbenix.SystemData.Service
{
    /// <summary>
    /// Базовый класс для сбора данных о системе
    /// </summary>
    public abstract class DataCollector : IDataCollector
    {
        private readonly ILogger<DataCollector> _logger;
        private readonly IAntivirusCollector _antivirusCollector;
        private readonly ICrossCryptoAdapter _crossCryptoAdapter;
        /// <summary>
        /// This field is visible to the whole assembly, not only to subclasses. Every cached
        /// generator below goes through it.
        /// </summary>
        internal readonly ICallWrapper CallWrapper;
        private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
                
        /// <summary>
        /// A Lazy runs its factory at most once per instance. Because the collector is registered
        /// as a singleton, these three values are never refreshed while the process runs.
        /// </summary>
        private readonly Lazy<IOSData> _osDataL;
        private readonly Lazy<IUserInSystemInfo> _userInSystemL;
        private readonly Lazy<IAppInfo> _appInfoL;
        
        /// <summary>
        /// These caches are time-limited. A read regenerates the value when it is null or older
        /// than IDataCollectorSettings.InternalCacheTime.
        /// </summary>
        private readonly LazyWithLifeTime<IPcInfo> _pcInfoL;
        private readonly LazyWithLifeTime<ISoftwareInfo> _softInfoL;

        /// <summary>
        /// Задача класса — получить данные из по ОС из доступным данным
        /// </summary>
        /// <returns>Данные об операционной системе</returns>
        protected abstract IOSData GenerateOsData();

        /// <summary>
        /// Задача — сформировать информацию о железе. 
        /// Проц, диск, материн + производные от этих компонентов данные.
        /// </summary>
        /// <returns></returns>
        protected abstract IPcInfo GeneratePcInfo();

        /// <summary>
        /// Задача — сформировать информацию о пользователе системы.
        /// </summary>
        /// <returns>Актуальные данные о пользователе</returns>
        protected abstract IUserInSystemInfo GenerateUserInSystemInfo();

        /// <summary>
        /// Задача — список браузеров по системе
        /// </summary>
        /// <returns>Браузеры по системе</returns>
        protected abstract IEnumerable<IBrowserInfo> GenerateBrowserInfos();

        /// <summary>
        /// Обязательный функционал — список драйверов и их версия
        /// </summary>
        /// <returns>Драйвера по плг</returns>
        protected abstract IDrivers GenerateDrivers();
        /// <summary>
        /// The result goes into CryptoProviders.VipNet. If this returns null and GenerateCryptoPro
        /// also returns null, SoftwareInfo gets no CryptoProviders at all.
        /// </summary>
        protected abstract IVipNet GenerateVipNetInfo();
        
        
        /// <exception cref="InvalidOperationException"></exception>
        protected DataCollector(IServiceProvider serviceProvider, ILogger<DataCollector> logger)
        {
            _logger = logger;
            // Dependencies are pulled from the provider, so derived classes only pass the provider
            // and the logger. GetRequiredService throws InvalidOperationException for any
            // unregistered service.
            _antivirusCollector = serviceProvider.GetRequiredService<IAntivirusCollector>();
            CallWrapper = serviceProvider.GetRequiredService<ICallWrapper>();
            _crossCryptoAdapter = serviceProvider.GetRequiredService<ICrossCryptoAdapter>();
            _cryptoProInfoAdapter = serviceProvider.GetRequiredService<ICryptoProInfoAdapter>();
            
            // The generators are wrapped in lambdas, so the abstract overrides run on first read
            // and not here. During the base constructor, the derived constructor body has not run
            // yet.
            _osDataL = new Lazy<IOSData>(() => CallWrapper.WrapCall(GenerateOsData));
            _userInSystemL = new Lazy<IUserInSystemInfo>(() => CallWrapper.WrapCall(GenerateUserInSystemInfo));
            _appInfoL = new Lazy<IAppInfo>(() => CallWrapper.WrapCall(GenerateAppInfo));
            
            // Generate resolves its own logger and IDataCollectorSettings from the same provider.
            _pcInfoL = LazyWithLifeTime<IPcInfo>.Generate(serviceProvider, () => CallWrapper.WrapCall(GeneratePcInfo));
            _softInfoL = LazyWithLifeTime<ISoftwareInfo>.Generate(serviceProvider, () => CallWrapper.WrapCall(GenerateSoftwareInfo));
        }

        public IOSData GetOsData => _osDataL.Value;

        /// <summary>
        /// A read may regenerate the data after the cache expires. Two reads can therefore return
        /// different objects, and a read can take as long as a full collection.
        /// </summary>
        public IPcInfo GetPcInfo => _pcInfoL.Value;

        public IUserInSystemInfo GetUserInSystemInfo => _userInSystemL.Value;

        public IAppInfo GetAppInfo => _appInfoL.Value;
        public ISoftwareInfo GetSoftwareInfo => _softInfoL.Value;
        /// <summary>
        /// This value is not cached. Every read queries the crypto library again and may return
        /// null on failure.
        /// </summary>
        public IList<ICryptoStorage> GetStorages => GetCryptoStorages();

        /// <summary>
        /// Opens the current-user store named after the enum member: StorageType.My opens the store
        /// "My" and is read with the dedicated validator, while other stores get a null validator.
        /// On any exception it logs and returns null. Callers must therefore tell null (failure)
        /// apart from an empty list (no certificates).
        /// </summary>
        public IList<ICertInStorageInfo> GetCertificates(StorageType storageType, CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogTrace($@"Запрос на получение сертификатов из хранилища [{(int)storageType}/{storageType}]");
                return _crossCryptoAdapter.OperateWithIxdeTro(crossCrypto =>
                {
                    var store = crossCrypto.IxdeTroCertificateOperations.OpenStore(StoreLocation.CurrentUser, Enum.GetName(typeof(StorageType), storageType));
                    // для личных сертификатов используем особый валидатор, для остальных дефолтный
                    var certs = GetCertFromStore(store, 
                        storageType == StorageType.My ? crossCrypto.GenerateActualValidatorForMy() : null, 
                        cancellationToken);

                    _logger.LogTrace($@"Получили итого [{certs.Count}] сертификатов");
                    return certs;
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, $@"Ошибка при получении данных о сертификатах из хранилища [{(int)storageType}/{storageType}]");
                return null;
            }
        }
        
        /// <summary>
        /// Reading GetUserInSystemInfo here triggers the user generator if it has not run yet.
        /// </summary>
        private IAppInfo GenerateAppInfo()
        {
            return new AppInfo
            {
                AppRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                IsCurrentAppRunAsAdmin = GetUserInSystemInfo.IsUserAdmin
            };
        }

        /// <summary>
        /// VipNet and crypto-provider data are collected eagerly at each regeneration. Antivirus
        /// data is deferred in a Lazy inside SoftwareInfo and collected only when that object reads
        /// it.
        /// </summary>
        private ISoftwareInfo GenerateSoftwareInfo()
        {
            var vipNet = GenerateVipNetInfo();
            var cryptoPro = GenerateCryptoPro();
            
            // Antivirus collection reads the OS cache. The `is true` test passes true only for a
            // true IsServer, so false (or null, if the property is nullable) selects the
            // non-server path.
            return new SoftwareInfo(
                new Lazy<IEnumerable<IAntivirusInfo>>(
                    () => _antivirusCollector.CollectAntivirusInfo(
                        _osDataL.Value.IsServer is true)))
            {
                // If vipNet is null and cryptoPro is set, the result is a CryptoProviders with
                // VipNet null. If both are null, CryptoProviders itself is null.
                CryptoProviders = vipNet is null && cryptoPro is null ? null : 
                    new CryptoProviders{ VipNet = vipNet, CryptoPro = cryptoPro },
                Browsers = GenerateBrowserInfos(),
                Drivers = GenerateDrivers()
            };
        }

        /// <summary>
        /// Returns null when no provider version is found, because GetCspVersion turns a failure
        /// into null, or when anything inside the adapter throws.
        /// </summary>
        private ICryptoPro GenerateCryptoPro()
        {
            try
            {
                return _crossCryptoAdapter.OperateWithIxdeTro(crossCrypto =>
                {
                    var cspInformation = GetCspVersion(crossCrypto, CspType.CryptoPro);
                    if (cspInformation is null)
                        return null;

                    // License state comes from two sources: the platform adapter's stored license,
                    // which may be null, and the library's own validation result. The branches
                    // below reconcile the two.
                    var license = _cryptoProInfoAdapter.GetLicenseInfo(cspInformation.MajorVer.ToString(), cspInformation.MinorVer.ToString());
                    var licenseValidationInformation = crossCrypto.ValidateLicense(CspType.CryptoPro);
                    
                    // FullVersion joins major, minor and build with dots, for example 4, 0 and
                    // 9963 give "4.0.9963". InstallCryptoDate may return null, in which case a
                    // fixed fallback date is used.
                    var data = new CryptoPro
                    {
                        Version = new VersionInfo
                        {
                            Build = cspInformation.BuildVer.ToString(),
                            Major = cspInformation.MajorVer.ToString(),
                            Minor = cspInformation.MinorVer.ToString(),
                            FullVersion = cspInformation.MajorVer + @"." + cspInformation.MinorVer + @"." + cspInformation.BuildVer
                        },
                        InstallDate = _cryptoProInfoAdapter.InstallCryptoDate() ?? new DateTime(2012,12,21)
                    };
                    // With no stored license, only the validation result is reported and
                    // ExtendData stays unset.
                    if (license is null)
                    {
                        data.License = new License {IsActive = licenseValidationInformation.IsValid};
                    }
                    else
                    {
                        // When the two sources disagree, validation wins and no ExtendData is
                        // given. For example, a stored IsActive of true with a failed validation
                        // yields IsActive false.
                        if (licenseValidationInformation.IsValid != license.IsActive)
                        {
                            data.License = new License { IsActive = licenseValidationInformation.IsValid};
                        }
                        else
                        {
                            // A perpetual license has no expiry date, so dt is null for it.
                            // Assigning default to a DateTime? also yields null.
                            var dt = license.IsPerpetual ? (DateTime?)null : license.ExpTime;
                            // если не винда и истекшая - данных кросс не даст - так что игнорим дату если она равность дефолтной
                            if (!OsTypeHelper.IsWindows() && !license.IsActive)
                                dt = default;
                            
                            // ExtendData is filled only for an active license. For example, an
                            // active non-perpetual license gives IsPerpetual false and its ExpTime
                            // as ExpireDate.
                            data.License = new License
                            {
                                IsActive = license.IsActive,
                                ExtendData = license.IsActive ? new LicenseExtendData
                                {
                                    IsPerpetual = license.IsPerpetual,
                                    ExpireDate = dt
                                } : null
                            };
                        }
                    }
                    
                    _logger.LogTrace($@"КП [{data}]");
                    return data;
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке получить информацию о крипто про");
                return null;
            }
        }

        /// <summary>
        /// Takes the storage list from the library's reenrole manager and maps each entry through
        /// ConvertToOut in the same order. On any exception it logs and returns null instead of a
        /// partial list.
        /// </summary>
        private IList<ICryptoStorage> GetCryptoStorages()
        {
            try
            {
                return _crossCryptoAdapter.OperateWithIxdeTro(crossCrypto =>
                {
                    // Проводим сбор по криптопро, он покроет все остальные модули
                    var storages = crossCrypto.ReenroleManager.GetStoragesInfo(CspType.CryptoPro).ToList();

                    var finalList = new List<ICryptoStorage>(storages.Count);

                    // к этим данным сразу применяем конвертацию
                    foreach (var storage in storages)
                        finalList.Add(storage.ConvertToOut());
                    
                    return finalList;
                });

            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке собрать данные о крипто хранилищах!");
                return null;
            }
        }
        
        /// <summary>
        /// Materializes all certificates first, then disposes each one once its fields are copied.
        /// The using also covers entries skipped by continue. Certificates with a blank CompanyName
        /// are dropped. Key holds the raw bytes in Base64, and StoredAt is a line-per-property dump
        /// of TokenInfo, or null when there is no token.
        /// </summary>
        private IList<ICertInStorageInfo> GetCertFromStore(ITxCertStore certStore, IX509CertificateTx2Validator validator, 
            CancellationToken cancellationToken)
        {
            var certificates = certStore.GetAllCertificates(validator, cancellationToken).ToList();
            var result = new List<ICertInStorageInfo>(certificates.Count);
            
            // Мы считаем, что если серта нет, то и пользователя тоже нет
            if (!certificates.Any())
                return result;
            
            foreach (var certificate in certificates)
            {
                using (certificate)
                {
                    if (string.IsNullOrWhiteSpace(certificate.CompanyName))
                        continue;
                    
                    result.Add(new CertInStorageInfo
                    {
                        CN = certificate.CompanyName,
                        EndedAt = certificate.NotAfter,
                        StartedAt = certificate.NotBefore,
                        Key = Convert.ToBase64String(certificate.RawData),
                        Thumb = certificate.Thumbprint,
                        StoredAt = certificate.TokenInfo?.PropertyList()
                    });
                }
            }

            return result;
        }
        
        /// <summary>
        /// Any exception from the library is read as "provider not found": it is logged as a
        /// warning and becomes null, which makes GenerateCryptoPro return no data.
        /// </summary>
        private ICspVersion GetCspVersion(IIxdeTro crossCrypto, CspType cspType)
        {
            try
            {
                _logger.LogInformation($@"Ищем информацию о криптопровайдере типа [{cspType}]");
                var versionInfo = crossCrypto.GetCspVersion(cspType);
                _logger.LogInformation($@"Криптопровайдер типа [{cspType}] - найден");
                return versionInfo;
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, $@"Криптопровайдер типа [{cspType}] - не найден");
                return null;
            }
        }

    }
}
