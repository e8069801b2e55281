/*
 * Runs the TestMethod diagnostic and builds a single report. The report gets the user and computer
 * names, then one of two sets of data chosen by input.CheckCp: crypto checks (CSP version, RNG
 * status, license and a platform probe) or environment data (OS, browser version and trusted
 * domain). Any supplied certificates are installed last. Platform subclasses supply the three
 * abstract probes, while the shared dependencies stay private here. Failures in the version read
 * and in each certificate install are caught and written into the report rather than failing the
 * request, and cancellation is checked between steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Helpers.Exceptions;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.TestMethod;
using Processor.Interfaces.Support;
using Processor.Processors.Support.TestMethod.Models;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Support;

namespace Processor.Processors.Support.TestMethod
{
    internal abstract class BaseHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly ILogger<BaseHandler> _logger;
        /// <summary>
        /// Supplies the store location (GetActualStore) used when certificates are added.
        /// </summary>
        private readonly IDoclinerStatus _dcExistStatus;
        private readonly IIxdeTro _ixdeTro;
        private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
        private readonly IDataCollector _dataCollector;

        protected BaseHandler(
            ILogger<BaseHandler> logger,
            IIxdeTro ixdeTro,
            IDoclinerStatus dcExistStatus,
            ICryptoProInfoAdapter cryptoProInfoAdapter,
            IDataCollector dataCollector)
        {
            _logger = logger;
            _ixdeTro = ixdeTro;
            _dcExistStatus = dcExistStatus;
            _cryptoProInfoAdapter = cryptoProInfoAdapter;
            _dataCollector = dataCollector;
        }

        #endregion

        /// <summary>
        /// The first two probes are called only in the branch without CheckCp. CheckCp is called
        /// only after both the license check and the RNG check return true.
        /// </summary>
        protected abstract string DetectIeVersion();
        protected abstract string TrustJalmevoDomain();
        protected abstract CheckCpResult CheckCp();

        public override string[] Methods => new[] { MethodNames.TestMethod };

        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // CheckCerts starts as an empty list so AddCertToStore can append to it. The
            // null-conditional reads leave UserName or ComputerName null when the collector
            // returns no data.
            var res = new OutputDto
            {
                UserName = _dataCollector.GetUserInSystemInfo?.UserName,
                ComputerName = _dataCollector.GetPcInfo?.Name,
                CheckCerts = new List<CheckCertResult>()
            };
            if (input.CheckCp)
            {
                // Declared outside the try so a failed read leaves it null. CheckCpLicense then
                // turns that null into an unknown license state.
                ICspVersion cspVersion = null;
                try
                {
                    cspVersion = _ixdeTro.GetCspVersion();
                    res.CpVersion = $"{cspVersion.MajorVer}.{cspVersion.MinorVer}.{cspVersion.BuildVer}";
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Ошибка при проверке версии Крипто-Про!");
                    // An empty string, not null, marks a version that could not be read.
                    res.CpVersion = "";
                }

                // ReSharper disable once MethodSupportsCancellation
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                var installedRgn = GetRgnStatus();
                // The "could not check" text is the default. It is replaced only when GetRgnStatus
                // returns a value, and a null result keeps it.
                res.RngStatus = "Не удалось проверить статус ДСЧ!";
                if (installedRgn != null)
                {
                    res.RngStatus = installedRgn.Value ? "ДСЧ установлен" : "ДСЧ не установлен";
                }

                // ReSharper disable once MethodSupportsCancellation
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                var validLicense = CheckCpLicense(cspVersion);
                res.CryptoLicense = "Не удалось проверить валидность лицензии Крипто-Про!";
                if (validLicense != null)
                {
                    res.CryptoLicense = validLicense.Value ? "Лицензия Крипто-Про действительна!" : "Лицензия Крипто-Про не действительна!";
                }

                // The platform CheckCp probe runs only when both the license check and the RNG
                // check return true. A false or a null from either one skips it.
                if (validLicense is true && installedRgn is true)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    additionalParams.CancellationToken.ThrowIfCancellationRequested();
                    var checkCpRes = CheckCp();
                    // The status enum is sent as the decimal text of its integer value.
                    res.CheckCpCode = ((int)checkCpRes.CheckCpCode).ToString();
                    res.CheckCpMsg = checkCpRes.CheckCpMessage;
                    // KeyInMemory is true only when StoreKeyInMemory is exactly true. A null
                    // counts as false.
                    res.KeyInMemory = checkCpRes.StoreKeyInMemory == true;
                }
                else
                {
                    // When the probe is skipped, the report still gets code Ok with the message of
                    // a fresh CheckCpResult, and KeyInMemory keeps its default.
                    var checkCpRes = new CheckCpResult { CheckCpCode = CheckCpStatus.Ok };
                    res.CheckCpCode = ((int)checkCpRes.CheckCpCode).ToString();
                    res.CheckCpMsg = checkCpRes.CheckCpMessage;
                }
            }
            else
            {
                // OsVersion is filled only in this branch. CpVersion, RngStatus, the license text
                // and the CheckCp fields stay unset here.
                res.OsVersion = _dataCollector.GetOsData?.Name;
                // ReSharper disable once MethodSupportsCancellation
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                res.IeVersion = DetectIeVersion();
                // ReSharper disable once MethodSupportsCancellation
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                res.TrustedURL = TrustJalmevoDomain();
            }

            AddCertToStore(input, res);
            return Task.FromResult(res);
        }

        private bool? GetRgnStatus()
        {
            return _cryptoProInfoAdapter.CheckRgnStatus();
        }

        private bool? CheckCpLicense(ICspVersion cspVersion)
        {
            // Without a version there is nothing to ask about, so null (unknown) is returned
            // without calling the adapter. Otherwise the major and minor numbers are passed as
            // strings.
            var validLicense = cspVersion != null ? _cryptoProInfoAdapter.IsLicenseValid(cspVersion.MajorVer.ToString(), cspVersion.MinorVer.ToString()) : null;
            return validLicense;
        }

        private void AddCertToStore(
            InputDto input,
            OutputDto resObject)
        {
            // A null certificate list adds nothing and leaves CheckCerts empty.
            if (input.Base64Certs == null) return;
            foreach (CertDescription certDescription in input.Base64Certs)
            {
                try
                {
                    // The using declaration disposes the certificate at the end of each iteration,
                    // whether adding it succeeded or threw.
                    using var cert = _ixdeTro.IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(certDescription.CertBase64);
                    var txCertStore = _ixdeTro.IxdeTroCertificateOperations.OpenStore(_dcExistStatus.GetActualStore, certDescription.Store);
                    // Windows calls AddCertificate and other platforms call Add on the same store
                    // object. Either way, a success entry with no Result text follows.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        txCertStore.AddCertificate(cert);
                    }
                    else
                    {
                        txCertStore.Add(cert);
                    }

                    resObject.CheckCerts.Add(new CheckCertResult { Store = certDescription.Store });
                }
                catch (Exception ex)
                {
                    // Each failure affects only its own certificate. An entry with the store and
                    // the text from ExceptionHelper.GetAllInnerExceptionMessage is added, and the
                    // loop moves on to the next certificate.
                    _logger.LogError("Ошибка при попытке добавления сертификата!");
                    // Добавляем в ответ информацию о сертификате
                    resObject.CheckCerts.Add(
                        new CheckCertResult
                        {
                            Store = certDescription.Store,
                            Result = "Не удалось добавить сертификат. Причина [" + ExceptionHelper.GetAllInnerExceptionMessage(ex) + "]"
                        }
                    );
                }
            }
        }
    }
}
