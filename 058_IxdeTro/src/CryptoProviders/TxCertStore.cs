/*
 * Wraps one named certificate store at a given location, kept in _certParams, and uses the store
 * helper and the native API wrapper to list, find, add and bind certificates. Lookups and
 * enumeration go through the store helper. Additions open the store through a helper callback and
 * call the native add or import routine inside it. Recipient extraction first tries to read the
 * stream as a SOAP envelope carrying an encrypted-key certificate; on any non-cancellation failure
 * it rewinds the stream and reads it as a PKCS message. Most failures are wrapped in
 * IxdeTroException with an error code and logged, while CancellationException passes through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Handles;
using IxdeTro.CryptoProviders.ReenroleManager;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;
using static IxdeTro.Model.Internal.EncryptSoapElements;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using CspType = IxdeTro.Interface.Enums.CspType;



#pragma warning disable 1591

namespace IxdeTro.CryptoProviders
{
    /// <inheritdoc />
    internal class TxCertStore : ITxCertStore
    {
        /// <summary>
        /// Native API wrapper used for store, message and provider calls. Its GetLastError supplies
        /// the native error code attached to thrown exceptions.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;
        private readonly IStoreHelper _storeHelper;
        private readonly ICryptHelper _cryptHelper;
        /// <summary>
        /// Store location and name fixed at construction. Every lookup and addition in this
        /// instance targets this same store.
        /// </summary>
        private readonly AdditionalCertParams _certParams;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly IVellaTecTokenLogon _tokenLogon;
        /// <summary>
        /// Supplies the in-memory size limit and temp file path used when parsing large encrypted
        /// streams.
        /// </summary>
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="storeLocation">Действие, связанное с хранилищем</param>
        /// <param name="storeName">Имя хранилища</param>
        /// <param name="cryptoNativeApi">Интерфейс-обертка KAPI</param>
        /// <param name="storeHelper">Хелпер</param>
        /// <param name="cryptHelper">Хелпер</param>
        /// <param name="logger">Логгер</param>
        /// <param name="tokenLogon">Интерфейс ввода пароля к подписи</param>
        /// <param name="crossCryptoSettings">Настройки окружения, для которого компилируется библиотека</param>
        public TxCertStore(StoreLocation storeLocation, string storeName, IElraVo cryptoNativeApi, IStoreHelper storeHelper, ICryptHelper cryptHelper, ICryptoLoggerAdapter logger, IVellaTecTokenLogon tokenLogon, ICrossCryptoSettings crossCryptoSettings)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _storeHelper = storeHelper;
            _cryptHelper = cryptHelper;
            _logger = logger;
            // Location and name are bundled once here so helper calls can take a single parameter
            // object.
            _certParams = new AdditionalCertParams
            {
                StoreLocation = storeLocation,
                NameOfStorage = storeName,
            };
            _tokenLogon = tokenLogon;
            _crossCryptoSettings = crossCryptoSettings;
        }

        /// <inheritdoc />
        public IEnumerable<X509Certificate2Tx> GetAllCertificates(IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default)
        {
            try
            {
                // The helper reports each matching certificate through the callback, so results
                // are collected eagerly into a list before returning rather than streamed.
                var result = new List<X509Certificate2Tx>();
                _storeHelper.MakeIteratorX509CertByCert(_certParams, cert => result.Add(cert), validator, cancellationToken);
                return result;
            }
            catch (CancellationException)
            {
                // Cancellation is rethrown as is so callers can tell it apart from a real failure.
                // Everything else is wrapped with CantGetCert and logged.
                throw;
            }
            catch (Exception e)
            {
                throw new IxdeTroException(e, ErrorCodes.CantGetCert, $"Ошибка при получении сертификатов [{e.Message}]").LogException(_logger);
            }
        }

        /// <inheritdoc />
        public IEnumerable<X509Certificate2Tx> Find(X509FindType findType, object findValue, IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default)
        {
            // Only thumbprint and serial number searches are supported. findValue must be a
            // string, since any other type fails the cast.
            switch (findType)
            {
                case X509FindType.FindByThumbprint:
                    // The result always holds exactly one entry, whatever the helper returns. The
                    // thumbprint path takes no cancellation token.
                    return new List<X509Certificate2Tx> { FindByThumb((string)findValue, validator) };
                case X509FindType.FindBySerialNumber:
                    return new List<X509Certificate2Tx> { FindBySerialNumber((string)findValue, validator, cancellationToken) };
                default:
                    throw new TxArgumentException("Unsupported Cert find type").LogException(_logger);
            }
        }

        /// <inheritdoc />
        public X509Certificate2Tx FindByThumb(string thumb, IX509CertificateTx2Validator validator = default)
        {
            // Builds a thumbprint search parameter and lets the helper search this instance's
            // store, applying the optional validator.
            return _storeHelper.GetX509Certificate2ByParam(new CertFindParam(Interface.Enums.CertParams.Thumbprint, thumb), _certParams, validator);
        }

        /// <inheritdoc />
        public X509Certificate2Tx FindBySerialNumber(string serialNumber, IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default)
        {
            return _storeHelper.GetX509Certificate2ByParam(new CertFindParam(Interface.Enums.CertParams.SerialNumber, serialNumber), _certParams, validator, cancellationToken);
        }

        /// <inheritdoc />
        public void Add(X509Certificate2Tx certificate)
        {
            // The certificate is checked before the store is opened, so an invalid argument never
            // touches the store.
            certificate.CheckCertificate(nameof(certificate), _logger);

            // StoreHandlerFunc opens the store and passes its handle to the lambda. The lambda's
            // boolean result is what this check sees, so a false from the native add call leads to
            // the throw below.
            if (!_storeHelper.StoreHandlerFunc(_certParams.StoreLocation, _certParams.NameOfStorage,
                    store => _cryptoNativeApi.CertAddCertificateContextToStore(store.DangerousGetHandle(), certificate.InnerHandle.DangerousGetHandle(), 3, IntPtr.Zero)))
            {
                throw new IxdeTroException(ErrorCodes.CantAddCertToStore, "Не удалось добавить сертификат в хранилище", _cryptoNativeApi.GetLastError).LogException(_logger);
            }
        }

        /// <inheritdoc />
        public IEnumerable<IRecipientInfo> GetRecipientInfo(Stream encryptedContent, CancellationToken cancellationToken = default)
        {
            // A null stream makes the conditional expression null, and ?? true turns that into a
            // rejection, the same as a stream that fails the length check.
            if (!encryptedContent?.CheckStreamForWorkWithLength() ?? true)
            {
                throw new TxArgumentException(nameof(encryptedContent)).LogException(_logger);
            }

            try
            {
                // The first attempt treats the content as a SOAP envelope. Any exception inside
                // this try except cancellation is logged and the PKCS path is tried instead.
                using var xmlReader = XmlReader.Create(new StreamReader(encryptedContent, true));
                AttachedHelper<TempFileHelper>? fileHelper = null;
                // Streams larger than MaxFileSizeInMemory get a temp-file helper attached to the
                // reader. Smaller ones leave fileHelper null, and a using on null does nothing.
                if (encryptedContent.IsHugeFile(_crossCryptoSettings.MaxFileSizeInMemory))
                {
                    fileHelper = new AttachedHelper<TempFileHelper>(xmlReader, new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath));
                }
                // The attached action runs the cancellation check while the reader is in use, so
                // long deserialization can still be cancelled.
                using (fileHelper)
                using (new AttachedHelper<Action>(xmlReader, () => cancellationToken.Check(_logger)))
                {
                    var xmlSerializer = new XmlSerializer(typeof(Envelope));
                    var deserialize = (Envelope?)xmlSerializer.Deserialize(xmlReader);
                    // The certificate is taken from Body, EncryptedData, KeyInfo, EncryptedKey,
                    // KeyInfo, X509Data. Any missing level yields null, and
                    // Convert.FromBase64String then throws, which sends control to the PKCS
                    // fallback.
                    var publicCertificationPath = deserialize?.Body?.EncryptedData?.KeyInfo?.EncryptedKey?.KeyInfo?.X509Data?.X509Certificate;
                    cancellationToken.Check(_logger);
                    using var certificationPath = _cryptHelper.CreateCertFromByteArray(Convert.FromBase64String(publicCertificationPath));
                    // An invalid handle here means the decoded bytes did not form a certificate.
                    // The resulting exception is also caught below and leads to the fallback.
                    if (certificationPath.IsInvalid)
                    {
                        throw new IxdeTroException(ErrorCodes.GetRecipientCertError, "Не удалось создать сертификат из данных", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    // The certificate context is read from the native handle, and its pCertInfo
                    // pointer is then read as CERT_INFO. The SOAP path therefore always yields
                    // exactly one recipient.
                    var objectValue = Marshal.PtrToStructure(certificationPath.DangerousGetHandle(), typeof(CERT_CONTEXT));
                    var certInfo = (CERT_INFO)Marshal.PtrToStructure(((CERT_CONTEXT)objectValue).pCertInfo, typeof(CERT_INFO));
                    return new List<IRecipientInfo> { new RecipientInfo(certInfo) };
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failure of the SOAP attempt is only a warning, because the same stream may still
                // be a valid PKCS message.
                _logger.LogWarning($"Не удалось обработать сообщение как soap подпись: {ex}");
            }

            try
            {
                // The XML attempt has advanced the stream, so it is rewound before the PKCS reader
                // starts from the beginning.
                encryptedContent.Position = 0;
                return GetRecipientInfoFromPkcs(encryptedContent, cancellationToken);
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Failures of the PKCS path are final and are wrapped with GetRecipientError,
                // keeping the original exception as the inner one.
                throw new IxdeTroException(e, ErrorCodes.GetRecipientError, $"Ошибка при извлечении получателей сообщения [{e.Message}]").LogException(_logger);
            }
        }

        /// <summary>
        /// Reads recipients from a PKCS message. It opens the message through the store helper,
        /// asks for the recipient count and then fetches recipient info by index, from 0 up to the
        /// count minus one.
        /// </summary>
        private IEnumerable<IRecipientInfo> GetRecipientInfoFromPkcs(Stream encryptedContent, CancellationToken cancellationToken = default)
        {
            if (!encryptedContent?.CheckStreamForWorkWithLength() ?? true)
            {
                throw new TxArgumentException(nameof(encryptedContent)).LogException(_logger);
            }

            _logger.LogTrace("GetRecipientInfoFromPkcs: открытие сообщения");
            // The message handle is disposed when the method returns, after all recipient entries
            // have been read.
            using var msgHandle = _storeHelper.LoadMsgAndGetMsgHandleToDecode(encryptedContent, null, cancellationToken);

            _logger.LogTrace("GetRecipientInfoFromPkcs: получение кол-ва получателей");
            // The count parameter is a single int, so the buffer size passed by reference is
            // sizeof(int).
            var size = sizeof(int);
            // A failed count query and a count of zero are both treated as having no recipients
            // and return an empty list, not an error.
            if (!_cryptoNativeApi.CryptMsgGetParam(msgHandle, NativeLibs.Interfaces.Enums.CryptMsgParamType.CMSG_RECIPIENT_COUNT_PARAM, 0, out int recipientsAmount, ref size) || recipientsAmount == 0)
            {
                return new List<IRecipientInfo>();
            }

            var result = new List<IRecipientInfo>();
            for (var i = 0; i < recipientsAmount; i++)
            {
                _logger.LogTrace($"GetRecipientInfoFromPkcs: получение информации о получателе {i + 1} из {recipientsAmount}");
                // Cancellation is checked before each recipient, so a message with many recipients
                // can be stopped between entries.
                cancellationToken.Check(_logger);
                // The support helper returns the raw recipient info bytes for index i. They are
                // turned into CERT_INFO and passed to the callback, so entries are added in index
                // order.
                CertHelper.ByteArrayToStructureExecAction<CERT_INFO>(_cryptHelper.CryptMsgGetParamSupport(msgHandle, NativeLibs.Interfaces.Enums.CryptMsgParamType.CMSG_RECIPIENT_INFO_PARAM, i, "информация о получателе сообщения"), certInfo =>
                {
                    result.Add(new RecipientInfo(certInfo));
                });
            }

            _logger.LogTrace("GetRecipientInfoFromPkcs: выполнено");
            return result;
        }

        /// <inheritdoc />
        public void AddCertificate(X509Certificate2Tx certificate)
        {
            certificate.CheckCertificate(nameof(certificate), _logger);

            _storeHelper.StoreHandler(_certParams.StoreLocation, _certParams.NameOfStorage, store =>
            {
                // The import source describes the certificate by its context handle. An empty
                // password string is passed and the store handle is given to the import call.
                var importSrcInfo = new CRYPTUI_WIZ_IMPORT_SRC_INFO
                {
                    dwSubjectChoice = 2,
                    pCertContext = certificate.InnerHandle.DangerousGetHandle(),
                    dwFlags = 1,
                    pwszPassword = string.Empty,
                };
                // dwSize is filled in after the initializer because Marshal.SizeOf needs the
                // populated struct value, and it must be set before the native call reads it.
                importSrcInfo.dwSize = Marshal.SizeOf(importSrcInfo);
                if (!_cryptoNativeApi.CryptUIWizImport(2228227, IntPtr.Zero, IntPtr.Zero, ref importSrcInfo, store))
                {
                    // This throw runs inside the store callback, so it propagates out of
                    // StoreHandler to the caller.
                    throw new IxdeTroException(ErrorCodes.CantAddCertToStore, "Не удалось зарегистрировать сертификат", _cryptoNativeApi.GetLastError).LogException(_logger);
                }
            });
        }

        /// <inheritdoc />
        public string GetPrivateKeyStoreName(X509Certificate2Tx certificate, CancellationToken cancellationToken = default)
        {
            certificate.CheckCertificate(nameof(certificate), _logger);
            string containerName;
            try
            {
                // Certificates with TokenInfo are not resolved through this lookup and always
                // yield an empty string.
                if (certificate.TokenInfo != null)
                {
                    containerName = string.Empty;
                }
                else
                {
                    var expectedLength = 0;
                    // The first property call passes a null buffer only to learn the required size
                    // in expectedLength. The second call fills a buffer of that size.
                    var certProperty = _cryptoNativeApi.CertGetCertificateContextProperty(certificate.InnerHandle.DangerousGetHandle(), CommonConst.CERT_KEY_PROV_INFO_PROP_ID, null, ref expectedLength);
                    if (!certProperty)
                    {
                        containerName = string.Empty;
                    }
                    else
                    {
                        var keyProvInfoBuffer = new byte[expectedLength];
                        certProperty = _cryptoNativeApi.CertGetCertificateContextProperty(certificate.InnerHandle.DangerousGetHandle(), CommonConst.CERT_KEY_PROV_INFO_PROP_ID, keyProvInfoBuffer, ref expectedLength);
                        if (!certProperty)
                        {
                            containerName = string.Empty;
                        }
                        else
                        {
                            unsafe
                            {
                                // The buffer is pinned so its address stays fixed while
                                // PtrToStructure reads it, and the container name string is read
                                // within the same fixed statement.
                                fixed (byte* keyProvInfoPtr = keyProvInfoBuffer)
                                    containerName = ((CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure((IntPtr)keyProvInfoPtr, typeof(CRYPT_KEY_PROV_INFO))).pwszContainerName.ReadWideString();
                            }
                            if (string.IsNullOrEmpty(containerName))
                            {
                                containerName = string.Empty;
                            }
                            else
                            {
                                // Each provider type in CspType is tried in turn. TxCspType and
                                // Type_4 are skipped, and the first provider that opens the
                                // container and reports its unique container wins.
                                foreach (var value in Enum.GetValues(typeof(CspType)))
                                {
                                    cancellationToken.Check(_logger);
                                    var cspType = (CspType)value;
                                    switch (cspType)
                                    {
                                        case CspType.TxCspType:
                                            break;
                                        case CspType.Type_4:
                                            break;
                                        default:
                                            var typeTuple = cspType.TranslateCryptoProviderCategory();
                                            var typeConst = typeTuple.Item1;
                                            var typeStr = typeTuple.Item2;
                                            // A LocalMachine store needs the machine keyset flag
                                            // so the container is looked up among machine keys
                                            // rather than user keys.
                                            var flags = _certParams.StoreLocation == StoreLocation.LocalMachine ? CryptAcquireContextFlags.MACHINE_KEYSET : CryptAcquireContextFlags.NONE;
                                            var phProv = new SafeCryptProvHandle();
                                            if (_cryptoNativeApi.CryptAcquireContext(ref phProv, containerName, typeStr, typeConst, flags, null))
                                            {
                                                using (phProv)
                                                {
                                                    // The unique container name is read into a builder
                                                    // of capacity 1000. The size is passed by reference
                                                    // so the provider can report the actual length.
                                                    var pcbData = 1000;
                                                    var pbData = new System.Text.StringBuilder(pcbData);
                                                    var prov = _cryptoNativeApi.CryptGetProvParam(phProv, CryptProvParam.PP_UNIQUE_CONTAINER, pbData, ref pcbData, 0);
                                                    if (!prov)
                                                    {
                                                        // Inside the switch, continue moves on to the next
                                                        // provider type in the foreach, and leaving the
                                                        // using block disposes the provider handle.
                                                        continue;
                                                    }

                                                    var result = pbData.ToString();
                                                    // Keeps the second-to-last path segment. For "X\Y\Z"
                                                    // the last separator cuts it to "X\Y" and the next
                                                    // cut gives "Y". For "Y\Z" there is no second
                                                    // separator, so "Y" is returned. A string with no
                                                    // separator skips this provider.
                                                    var separatorIndex = result.LastIndexOf('\\');
                                                    if (separatorIndex == -1)
                                                    {
                                                        continue;
                                                    }

                                                    var binaryPath = result.Substring(0, separatorIndex);
                                                    separatorIndex = binaryPath.LastIndexOf('\\');
                                                    if (separatorIndex != -1)
                                                    {
                                                        binaryPath = binaryPath.Substring(separatorIndex + 1, binaryPath.Length - (separatorIndex + 1));
                                                    }

                                                    return binaryPath;
                                                }
                                            }

                                            break;
                                    }
                                }

                                // When no provider yields a usable unique container name, the
                                // result falls back to an empty string.
                                containerName = string.Empty;
                            }
                        }
                    }
                }
            }
            catch (CancellationException)
            {
                // Cancellation from the provider loop is rethrown unchanged, while other errors
                // are wrapped with CantGetContextProperty.
                throw;
            }
            catch (Exception e)
            {
                throw new IxdeTroException(e, ErrorCodes.CantGetContextProperty, $"Ошибка при получении имени хранилища с ключом [{e.Message}]").LogException(_logger);
            }

            return containerName;
        }

        /// <inheritdoc />
        public void AddWithBindingToContainer(X509Certificate2Tx certificate, string containerName, CspType cspType = CspType.TxCsp)
        {
            // A null or empty container name is rejected before any install work starts.
            if (string.IsNullOrEmpty(containerName))
            {
                throw new TxArgumentException(nameof(containerName)).LogException(_logger);
            }

            try
            {
                var installCertParams =
                    new InstallCertificateParams
                    {
                        StoreLocation = _certParams.StoreLocation,
                        LocalProvider = cspType,
                        ContainerName = containerName,
                        Certificate = certificate,
                    };
                // Installation runs silently without setting a password, and the settings mark the
                // certificate as not being added to the container.
                var installCertSettings =
                    new InstallCertificateHelper.InstallCertSettings
                    {
                        Silent = true,
                        SetPassword = false,
                        AddToContainer = false,
                    };
                var installHelper =
                    new InstallCertificateHelper(_cryptoNativeApi, _tokenLogon, null, _logger);
                installHelper.InstallCertificateCryptoApi(installCertParams, installCertSettings);
            }
            catch (Exception e)
            {
                // Every exception from installation, cancellation included, is wrapped with
                // CantAddCertToStore and logged.
                throw new IxdeTroException(e, ErrorCodes.CantAddCertToStore, $"Ошибка при установке сертификата [{e.Message}]").LogException(_logger);
            }
        }
    }
}
