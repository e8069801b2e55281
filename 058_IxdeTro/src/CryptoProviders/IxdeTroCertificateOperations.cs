/*
 * Exposes certificate operations of the crypto provider: opening certificate stores, building
 * validators, reading certificates and signers out of signed messages, checking certificates
 * against revocation lists, and collecting certificates from key containers on token readers. Most
 * methods delegate to the injected store helper, CRL manager or native API. Failures other than
 * cancellation are logged and wrapped in an IxdeTroException with an error code. Container
 * discovery is a chain of lazy iterators: GetCertsFromTokenContainers opens each reader,
 * EnumContainers yields one opened handle per container, and GetContainerCerts reads the
 * key-exchange certificate from each. All of them run to completion while the reader handle is
 * still open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.InternalInterfaces;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.Interface.ReenroleManager;
using ErrorCodes = IxdeTro.Interface.Exceptions.ErrorCodes;

namespace IxdeTro.CryptoProviders
{
    /// <summary>
    /// Класс для работы с сертификатами (поиск, установка)
    /// </summary>
    internal class IxdeTroCertificateOperations : IIxdeTroCertificateOperations
    {
        /// <summary>
        /// Parameter code passed to CryptGetProvParam to enumerate container names, matching
        /// PP_ENUMCONTAINERS in CryptoAPI.
        /// </summary>
        private const int PpEnumContainers = 2;

        private readonly ICryptHelper _cryptHelper;
        private readonly IElraVo _nativeApi;
        private readonly IStoreHelper _storeHelper;
        private readonly IX509CertificateFactory _certFactory;
        private readonly ITxCrlManager _crlManager;
        private readonly ITxReenroleManager _reenroleManager;
        /// <summary>
        /// Passed to every CryptAcquireContext call here and to each store this class opens, so
        /// every native context shares the same token logon.
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        public IxdeTroCertificateOperations(ICryptHelper cryptHelper, IElraVo nativeApi,
            IStoreHelper storeHelper, IX509CertificateFactory certFactory, ITxCrlManager crlManager,
            ICryptoLoggerAdapter logger,
            ITxReenroleManager reenroleManager, IVellaTecTokenLogon tokenLogon,
            ICrossCryptoSettings crossCryptoSettings)
        {
            _cryptHelper = cryptHelper;
            _nativeApi = nativeApi;
            _storeHelper = storeHelper;
            _certFactory = certFactory;
            _crlManager = crlManager;
            _logger = logger;
            _reenroleManager = reenroleManager;
            _tokenLogon = tokenLogon;
            _crossCryptoSettings = crossCryptoSettings;
        }

        /// <inheritdoc />
        public ITxCertStore OpenStore(StoreLocation storeLocation, string storeName = "My") =>
            new TxCertStore(storeLocation, storeName, _nativeApi, _storeHelper, _cryptHelper, _logger, _tokenLogon,
                _crossCryptoSettings);


        /// <inheritdoc />
        public IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters) =>
            new X509CertificateTx2Validator(_cryptHelper, parameters, _logger);

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException">Если <paramref name="signData" /> == null</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public IEnumerable<X509Certificate2Tx> GetCertsInfoFromSign(Stream signData,
            IX509CertificateTx2Validator? validator = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // Rewinds before parsing so a stream the caller has already read is processed from
                // the start; this needs a seekable stream, and an unseekable one fails here and
                // surfaces as an IxdeTroException.
                signData.Position = 0;
                return _storeHelper.GetCertsInfoFromStoreMsg(signData, validator, cancellationToken);
            }
            catch (CancellationException)
            {
                // Cancellation passes through unwrapped so callers can tell it apart from
                // processing errors, which the next handler wraps as ERROR_PROCESS_SIGN.
                throw;
            }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_PROCESS_SIGN, $"Ошибка при обработке подписи [{e.Message}]"), _logger);
            }
        }

        /// <inheritdoc />
        public X509Certificate2Tx CreateCertByPublicKeyBase64(string value) =>
            _storeHelper.GetX509Certificate2(value);

        /// <inheritdoc />
        public X509Certificate2Tx CreateCertByPublicKey(byte[] value) =>
            _storeHelper.GetX509Certificate2(value);

        /// <inheritdoc />
        public IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters)
        {
            // A new validator is created on each call; it shares only the crypt helper and logger
            // with this instance.
            return new X509CertificateTx2ValidatorForReenroll(_cryptHelper, parameters, _logger);
        }

        /// <inheritdoc />
        public bool ValidateCrl(X509Certificate2Tx certificate,
            X509RevocationMode revocationMode)
        {
            // Runs outside the try, so an invalid certificate is reported by CheckCertificate's
            // own exception rather than being wrapped as ERROR_CHECK_CRL.
            X509Certificate2Extensions.CheckCertificate(certificate, nameof(certificate), _logger);
            try
            {
                using var chain = new X509Chain();
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // On Windows the platform chain engine does the revocation lookup in the
                    // caller's mode; the Build result is ignored and only the status list is read.
                    chain.ChainPolicy.RevocationMode = revocationMode;
                    chain.Build(certificate);
                    // Only Revoked and RevocationStatusUnknown fail the check; other statuses,
                    // such as an untrusted root, still give true, and so does an empty status
                    // list.
                    return chain.ChainStatus.All(q =>
                        q.Status != X509ChainStatusFlags.Revoked &&
                        q.Status != X509ChainStatusFlags.RevocationStatusUnknown);
                }

                // Elsewhere the caller's revocationMode is not applied: the chain is built without
                // revocation checking only to collect its elements, and each element is then
                // checked through the CRL manager.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.Build(certificate);
                var chainElements = chain.ChainElements;
                // If no chain could be assembled, the certificate itself is still checked.
                if (chainElements.Count == 0)
                    return ValidateCertCrl(certificate);
                foreach (X509ChainElement? element in chainElements)
                {
                    // Stops at the first revoked element; the elements include the leaf and any
                    // issuers found, so a revoked intermediate also gives false.
                    if (!ValidateCertCrl(element.Certificate))
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure inside, including the RevocationCheckException from ValidateCertCrl,
                // reaches the caller as an IxdeTroException with ERROR_CHECK_CRL.
                throw LoggerHelper.LogException(new IxdeTroException(ex,
                    ErrorCodes.ERROR_CHECK_CRL, $"Ошибка при проверке CRL [{ex.Message}]"), _logger);
            }
        }

        /// <summary>
        /// Checks one certificate against the CRL fetched from its distribution URLs and returns
        /// true when the certificate is not listed.
        /// </summary>
        private bool ValidateCertCrl(X509Certificate2 certificate)
        {
            var urls = _crlManager.GetCrlUrlsByCertificate(certificate);
            // A certificate with no CRL URLs is treated as not revoked.
            if (urls == null)
                return true;
            var crlRawData = _crlManager.GetCrlRawDataByUrls(urls);
            // URLs exist but no CRL could be fetched, so the status is unknown and the check fails
            // with an exception instead of returning a value.
            if (crlRawData == null)
            {
                throw LoggerHelper.LogException(
                    new RevocationCheckException("Не удалось получить список отозванных сертификатов"), _logger);
            }

            // Entries are looked up by the certificate's SerialNumber string, so the CRL manager's
            // keys must use the same serial format.
            return !_crlManager.GetCrlByBin(crlRawData.RawData).X509CrlEntries
                .ContainsKey(certificate.SerialNumber);
        }


        /// <inheritdoc />
        /// <exception cref="ArgumentNullException">Если <paramref name="signData" /> == null</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public IEnumerable<ISignerInfo> GetSignersInfoFromPkcs7Sign(Stream signData,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // The using declarations dispose the helper, then the store handle, then the
                // message handle when the method returns, so the store taken from the message is
                // released before the message itself.
                using var msgHandle = _storeHelper.LoadMsgAndGetMsgHandleToDecode(signData, default,
                    cancellationToken);
                using var storeHandle = _storeHelper.GetStoreHandleFromMsg(msgHandle);
                using var cryptHelper =
                    new CheckSignHelper(_nativeApi, storeHandle, msgHandle, _certFactory, _logger);

                return cryptHelper.GetSigners(cancellationToken);
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_PROCESS_SIGN, $"Ошибка при обработке подписи [{e.Message}]"), _logger);
            }
        }

        /// <summary>
        /// Makes Distinct treat storage entries with the same Name as duplicates, keeping the first
        /// one met.
        /// </summary>
        private class StorageInfoNameComparer : IEqualityComparer<IStorageInfo>
        {
            public bool Equals(IStorageInfo? x, IStorageInfo? y)
            {
                if (ReferenceEquals(x, y)) return true;
                // The case of two nulls was already handled by ReferenceEquals above, so a single
                // null never equals a non-null entry.
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // Two entries with null names compare equal, which matches the shared hash of 0
                // below.
                return x.Name == y.Name;
            }

            public int GetHashCode(IStorageInfo obj)
            {
                if (obj == null)
                    return 0;

                if (obj.Name != null)
                    return obj.Name.GetHashCode();

                return 0;
            }
        }

        /// <summary>
        /// Returns a fully built list rather than a lazy sequence, so all native handles opened
        /// along the way are closed by the time it returns.
        /// </summary>
        public IEnumerable<CertificateContainerInfo> GetCertsFromTokenContainers(CancellationToken cancellationToken = default)
        {
            // The provider name and category come from the same CSP type that is used below to
            // list the storages.
            var (cspCategory, provider) =
                ReenrollManagerHelper.TranslateCryptoProviderCategory(CspType.CryptoProRgsGost2012256);
            //если считывалел считывалель токена то, получаем уникальный список с токенами
            var cspStorageInfos = _reenroleManager.GetStoragesInfo(CspType.CryptoProRgsGost2012256, cancellationToken)
                .Where(info =>
                    info.Type == StorageType.Readers &&
                    info.TokenInfo == null)
                .Distinct(new StorageInfoNameComparer());
            List<CertificateContainerInfo> containerInfos = new();
            foreach (var cspStorageInfo in cspStorageInfos)
            {
                // Cancellation is checked per reader, per container and per certificate read, so a
                // cancelled call stops between native calls, not during one.
                cancellationToken.Check(_logger);
                // Opens the reader itself by a name of the form \\.\<storage name>\ in silent
                // mode, so no provider UI is shown; a reader that cannot be opened is skipped
                // without an error.
                if (_nativeApi.CryptAcquireContext(out var handle, $"\\\\.\\{cspStorageInfo.Name}\\",
                        provider, cspCategory, (uint) CryptAcquireContextFlags.Silent, _tokenLogon))
                {
                    using (handle)
                    {
                        // AddRange drives both lazy iterators to the end inside this using, so the
                        // reader handle stays open while containers are enumerated and is released
                        // afterwards.
                        containerInfos.AddRange(
                            GetContainerCerts(EnumContainers(handle, cancellationToken), cancellationToken));
                    }
                }
            }

            return containerInfos;
        }


        /// <summary>
        /// Yields one entry per container whose key-exchange key carries a certificate; a container
        /// without that key or without a certificate, or one where reading fails, is skipped.
        /// </summary>
        private IEnumerable<CertificateContainerInfo> GetContainerCerts(
            IEnumerable<(SafeCryptProvHandle provider, string containerName)> provContainers,
            CancellationToken cancellationToken)
        {
            foreach (var (provider, containerName) in provContainers)
            {
                cancellationToken.Check(_logger);
                // Only the AT_KEYEXCHANGE key is read, so a certificate bound only to a signature
                // key in the same container is not returned.
                if (_nativeApi.CryptGetUserKey(provider, CryptKeySpec.AtKeyexchange, out var safeHandle))
                {
                    using (safeHandle)
                    {
                        var needSize = 0;
                        // The first call, with a null buffer, only reports the required size in
                        // needSize; the second call fills a buffer of that size.
                        if (_nativeApi.CryptGetKeyParam(safeHandle, CryptGetKeyParamFlags.KP_CERTIFICATE, null,
                                ref needSize, 0))
                        {
                            byte[] certData = new byte[needSize];
                            if (_nativeApi.CryptGetKeyParam(safeHandle, CryptGetKeyParamFlags.KP_CERTIFICATE, certData,
                                    ref needSize, 0))
                            {
                                // The key handle stays open until the consumer asks for the next
                                // item, because the yield sits inside the using.
                                yield return new CertificateContainerInfo()
                                {
                                    Certificate = _certFactory.Create(certData),
                                    ContainerName = containerName
                                };
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each container name reported through the reader handle, yields a separately opened
        /// handle to that container together with its name.
        /// </summary>
        private IEnumerable<(SafeCryptProvHandle provider, string containerName)> EnumContainers(
            SafeCryptProvHandle provider,
            CancellationToken cancellationToken)
        {
            // Flag argument of CryptGetProvParam: 1 asks for the first container (CRYPT_FIRST in
            // CryptoAPI), and after the first pass it becomes 2 (CRYPT_NEXT).
            var sizeContainerName = 1;
            while (true)
            {
                cancellationToken.Check(_logger);
                var needSize = 0;
                // A failed size query ends the enumeration; in CryptoAPI this is how the end of
                // the container list is reported.
                if (!_nativeApi.CryptGetProvParam(provider, PpEnumContainers, null,
                        ref needSize, sizeContainerName))
                {
                    break;
                }

                // The capacity comes from the size query, and the second call fills the builder
                // with the container name.
                StringBuilder containerStringBuilder = new StringBuilder(needSize);
                if (!_nativeApi.CryptGetProvParam(provider, PpEnumContainers,
                        containerStringBuilder, ref needSize, sizeContainerName))
                {

                    break;
                }

                // A fresh handle is created on each pass, so each yielded tuple owns its own
                // context.
                var hProv = new SafeCryptProvHandle();
                if (_nativeApi.CryptAcquireContext(ref hProv, containerStringBuilder.ToString(), null, 0,
                        CryptAcquireContextFlags.Silent, _tokenLogon))
                {
                    // The yielded handle is disposed as soon as the consumer moves on, so it must
                    // be used before the next item is requested and must not be kept.
                    using (hProv)
                    {
                        yield return new(hProv, containerStringBuilder.ToString());
                    }
                }

                // Every later call asks for the next name, whether or not this container could be
                // opened.
                sizeContainerName = 2;
                if (_nativeApi.GetLastError == 0x103) //ERROR_NO_MORE_ITEMS
                {
                    break;
                }
            }
        }
    }
}
