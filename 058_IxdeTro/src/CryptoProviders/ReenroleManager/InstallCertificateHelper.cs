/*
 * Installs an issued certificate either through CryptoAPI or onto a hardware token. The CryptoAPI
 * path opens the key container and stops unless the container's public key matches the
 * certificate's. It then attaches a CERT_KEY_PROV_INFO link to the container, adds the certificate
 * to the system "My" store, and can also write it into the container key. The token path returns
 * early if a certificate with the same thumbprint is already on the token. Otherwise it writes the
 * certificate against the key found by container name and can then delete the token's other
 * objects, with each token step acquiring and disposing its own provider context.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;
using IxdeTro.SignHashHelper;

using TokenInfo = NativeLibs.Interfaces.CommonObject.CommonStructure.TokenInfo;
namespace IxdeTro.CryptoProviders.ReenroleManager
{
    internal class InstallCertificateHelper
    {
        private readonly IElraVo _cryptoNativeApi;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly IX509CertificateFactory _certFactory;
        private readonly ICryptoLoggerAdapter _logger;

        public InstallCertificateHelper(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon, IX509CertificateFactory certFactory, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _tokenLogon = tokenLogon;
            _certFactory = certFactory;
            _logger = logger;
        }

        /// <summary>
        /// A null settings object means the InstallCertSettings defaults: not silent, PIN set, and
        /// certificate also written into the container.
        /// </summary>
        public void InstallCertificateCryptoApi(InstallCertificateParams installParams, InstallCertSettings installSettings = null)
        {
            if (installSettings == null)
                installSettings = new InstallCertSettings();

            installParams.Certificate.CheckCertificate(nameof(installParams.Certificate), _logger);

            string containerName = ReenrollManagerHelper.ParseContainerName(installParams.ContainerName);
            (int providerType, string providerName) = ReenrollManagerHelper.TranslateCryptoProviderCategory(installParams.LocalProvider);

            // dwFlags opens the container and is also stored as dwFlags inside
            // CRYPT_KEY_PROV_INFO, so the stored link reopens the key the same way. For
            // LocalMachine with Silent, it is CRYPT_MACHINE_KEYSET | CRYPT_SILENT.
            int dwFlags = (installParams.StoreLocation == StoreLocation.LocalMachine) ? (int)CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET : (int)CryptAcquireContextFlags.CRYPT_NONE;

            if (installSettings.Silent)
                dwFlags |= (int)CryptAcquireContextFlags.CRYPT_SILENT;

            if (!_cryptoNativeApi.CryptAcquireContext(out SafeCryptProvHandle provider, containerName, providerName, providerType, (uint)dwFlags, _tokenLogon))
                throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr, $"Не удалось открыть контейнер {containerName} для получения публичного ключа", _cryptoNativeApi.GetLastError).LogException(_logger);
            using (provider)
            {
                CERT_PUBLIC_KEY_INFO desiredPublicKeyInfo = installParams.Certificate.GetCertInfo().SubjectPublicKeyInfo;

                // The PIN is set once on the provider handle, before any key operation below uses
                // that handle.
                if (installSettings.SetPassword)
                    _cryptoNativeApi.CryptSetProvParam(provider, CryptProvParam.PP_SIGNATURE_PIN, installParams.Password.EncodeToNativeAscii(), 0);

                // The retainer passed to GetPublicKeyInfo is disposed only after
                // CertComparePublicKeyInfo, so the comparison runs while everything the retainer
                // holds is still allocated. A mismatch stops the install before any store or
                // certificate property is changed.
                using (HeapBlockRetainer hbr = new HeapBlockRetainer())
                {
                    CERT_PUBLIC_KEY_INFO actualPublicKeyInfo = ReenrollManagerHelper.GetPublicKeyInfo(_cryptoNativeApi, provider, hbr, _logger);
                    bool equal = _cryptoNativeApi.CertComparePublicKeyInfo(CommonConst.X509_ASN_ENCODING | CommonConst.PKCS_7_ASN_ENCODING, ref desiredPublicKeyInfo, ref actualPublicKeyInfo);
                    if (!equal)
                        throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr, $"Публичный ключ в контейнере не соответствует ключу в сертификате", _cryptoNativeApi.GetLastError).LogException(_logger);
                }

                // These unmanaged copies of the names back the raw pointers in info. They stay
                // alive until the end of the provider block, past
                // CertSetCertificateContextProperty.
                using var alloccontainer = new SafeLocalAllocHandle(containerName);
                using var allocprovider = new SafeLocalAllocHandle(providerName);

                // dwKeySpec is AT_KEYEXCHANGE, the same key that AddCertificateToContainer writes
                // to, and no extra provider parameters are attached.
                CRYPT_KEY_PROV_INFO info = new CRYPT_KEY_PROV_INFO
                {
                    pwszContainerName = alloccontainer.DangerousGetHandle(),
                    pwszProvName = allocprovider.DangerousGetHandle(),
                    dwProvType = providerType,
                    dwKeySpec = (int)CryptKeySpec.AT_KEYEXCHANGE,
                    cProvParam = 0,
                    dwFlags = dwFlags,
                    rgProvParam = IntPtr.Zero
                };

                // The property is set on the caller's certificate context itself, so the entry
                // added to the store below carries the link to the private key.
                if (!_cryptoNativeApi.CertSetCertificateContextProperty(installParams.Certificate.InnerHandle.DangerousGetHandle(), CommonConst.CERT_KEY_PROV_INFO_PROP_ID, 0, ref info))
                    throw new IxdeTroException(ErrorCodes.InstallCertKeyPropertyErr, "Не удалось установить ссылку на закрытый ключ в сертификат", _cryptoNativeApi.GetLastError).LogException(_logger);

                uint storeLocationFlags = (uint) (installParams.StoreLocation == StoreLocation.LocalMachine ? CommonConst.CERT_SYSTEM_STORE_LOCAL_MACHINE : CommonConst.CERT_SYSTEM_STORE_CURRENT_USER);

                // The provider handle is passed as the store's crypt provider. storeLocationFlags
                // selects the machine or current-user "My" store to match StoreLocation.
                IntPtr storePtr = _cryptoNativeApi.CertOpenStore((IntPtr) CommonConst.CERT_STORE_PROV_SYSTEM, 0, provider.DangerousGetHandle(), storeLocationFlags, "My");
                if (storePtr.Equals(IntPtr.Zero))
                    throw new OpenCertStoreException(_cryptoNativeApi.GetLastError).LogException(_logger);

                using StoreHandle store = new StoreHandle(storePtr);
                // CERT_STORE_ADD_REPLACE_EXISTING makes a repeated install replace the matching
                // certificate instead of failing.
                if (!_cryptoNativeApi.CertAddCertificateContextToStore(store.DangerousGetHandle(), installParams.Certificate.InnerHandle.DangerousGetHandle(), CommonConst.CERT_STORE_ADD_REPLACE_EXISTING, IntPtr.Zero))
                    throw new IxdeTroException(ErrorCodes.InstallCertAddToStoreErr, "Не удалось добавить сертификат в хранилище \"Личные\"", _cryptoNativeApi.GetLastError).LogException(_logger);

                if (installSettings.AddToContainer)
                    AddCertificateToContainer(provider, installParams.Certificate);
            }
        }

        /// <summary>
        /// Writes the certificate's raw encoding as KP_CERTIFICATE on the container's
        /// AT_KEYEXCHANGE key. A container without that key throws before anything is written.
        /// </summary>
        private void AddCertificateToContainer(SafeCryptProvHandle provider, X509Certificate2Tx certificate)
        {
            if (!_cryptoNativeApi.CryptGetUserKey(provider, CryptKeySpec.AT_KEYEXCHANGE, out var key))
                throw new IxdeTroException(ErrorCodes.ReenroleCryptoAcquireUserKeyErr, "Не удалось получить закрытый ключ", _cryptoNativeApi.GetLastError).LogException(_logger);

            using (key)
            {
                if (!_cryptoNativeApi.CryptSetKeyParam(key,
                   CryptGetKeyParamFlags.KP_CERTIFICATE, certificate.RawData, 0))
                    throw new IxdeTroException(ErrorCodes.InstallCertKeyPropertyErr, "Не удалось записать сертификат в контейнер", _cryptoNativeApi.GetLastError).LogException(_logger);

            }
        }

        /// <summary>
        /// An already present thumbprint returns before any write or delete, so
        /// RemoveOtherFromToken has no effect in that case. The container name is cut at the first
        /// "||" before it is used as the key identifier on the token.
        /// </summary>
        public void InstallCertificateToken(InstallCertificateParams installParams)
        {
            installParams.Certificate.CheckCertificate(nameof(installParams.Certificate), _logger);

            if (CheckAlreadyInstalled(installParams.TokenInfo, installParams.Certificate))
                return;

            string containerName = installParams.ContainerName;
            int indexOfPinCode = containerName.IndexOf("||", StringComparison.Ordinal);
            if (indexOfPinCode != -1)
                containerName = containerName.Substring(0, indexOfPinCode);

            WriteCertificateToToken(installParams, containerName);

            if (installParams.RemoveOtherFromToken)
                DeleteObjectsExceptForOne(installParams, containerName);
        }

        /// <summary>
        /// Walks every certificate in the token store and throws if the store cannot be opened.
        /// CertEnumCertificatesInStore frees the previous context on each call, so only the early
        /// return has to free the current one explicitly. Each entry is wrapped around a duplicated
        /// context that is disposed within the same iteration. Thumbprints are compared ordinally
        /// and case-sensitively.
        /// </summary>
        private bool CheckAlreadyInstalled(ITokenInfo tokenInfo, X509Certificate2Tx certificate)
        {
            TokenInfo cryptoTokenQuery = new TokenInfo { SlotId = tokenInfo.SlotId, TokenType = tokenInfo.TokenType };
            using var carStore = _cryptoNativeApi.OpenSingleTokenStore(ref cryptoTokenQuery);
            if (carStore.IsInvalid)
                throw new OpenCertStoreException(_cryptoNativeApi.GetLastError).LogException(_logger);

            IntPtr lastCertificateInStore = _cryptoNativeApi.CertEnumCertificatesInStore(carStore.DangerousGetHandle(), IntPtr.Zero);
            while (!lastCertificateInStore.Equals(IntPtr.Zero))
            {
                using (X509CertificateTx certificateInToken = _certFactory.Create(_cryptoNativeApi.CertDuplicateCertificateContext(lastCertificateInStore)))
                    if (string.Equals(certificateInToken.Thumbprint, certificate.Thumbprint))
                    {
                        _cryptoNativeApi.CertFreeCertificateContext(lastCertificateInStore);
                        return true;
                    }

                lastCertificateInStore = _cryptoNativeApi.CertEnumCertificatesInStore(carStore.DangerousGetHandle(), lastCertificateInStore);
            }

            return false;
        }

        /// <summary>
        /// The key is looked up first, so a missing key gets its own error code before the install
        /// call is attempted.
        /// </summary>
        private void WriteCertificateToToken(InstallCertificateParams installParams, string containerName)
        {
            TokenInfo cryptoTokenQuery = new TokenInfo { SlotId = installParams.TokenInfo.SlotId, TokenType = installParams.TokenInfo.TokenType };
            if (!_cryptoNativeApi.TokenAcquireContext(out SafeCryptProvHandle prov, ref cryptoTokenQuery, _tokenLogon))
                throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr, $"Не удалось найти криптопровайдера, возможно не вставлен токен", _cryptoNativeApi.GetLastError).LogException(_logger);
            using (prov)
            {
                if (!_cryptoNativeApi.TokenFindKeyById(prov, containerName))
                    throw new IxdeTroException(ErrorCodes.ReenroleCryptoAcquireUserKeyErr, $"Не найден ключ с указанным идентификатором ({containerName})", _cryptoNativeApi.GetLastError).LogException(_logger);

                if (!_cryptoNativeApi.TokenInstallCertificate(prov, containerName, installParams.Certificate.InnerHandle.DangerousGetHandle()))
                    throw new IxdeTroException(ErrorCodes.InstallCertAddToStoreErr, $"Не удалось добавить сертификат в хранилище", _cryptoNativeApi.GetLastError).LogException(_logger);
            }
        }

        /// <summary>
        /// Opens a fresh token context after the write and keeps only the object named by
        /// containerName. A failure here comes after the certificate has already been written.
        /// </summary>
        private void DeleteObjectsExceptForOne(InstallCertificateParams installParams, string containerName)
        {
            TokenInfo cryptoTokenQuery = new TokenInfo {SlotId = installParams.TokenInfo.SlotId, TokenType = installParams.TokenInfo.TokenType};
            if (!_cryptoNativeApi.TokenAcquireContext(out SafeCryptProvHandle prov, ref cryptoTokenQuery, _tokenLogon))
                throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr, $"Не удалось найти криптопровайдера, возможно не вставлен токен", _cryptoNativeApi.GetLastError).LogException(_logger);
            using (prov)
            {
                if (!_cryptoNativeApi.TokenDeleteObjectsExceptForOne(prov, containerName))
                    throw new IxdeTroException(ErrorCodes.InstallTokenDeleteExceptForErr, $"Не удалось удалить элементы в хранилище токена", _cryptoNativeApi.GetLastError).LogException(_logger);
            }
        }

        #region Internal classes

        /// <summary>
        /// Silent is off by default, and SetPassword and AddToContainer are on. Silent adds
        /// CRYPT_SILENT both to the open flags and to the stored key link.
        /// </summary>
        public class InstallCertSettings
        {
            public bool Silent { get; set; }
            public bool SetPassword { get; set; } = true;
            public bool AddToContainer { get; set; } = true;
        }

        #endregion
    }
}
