using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using IxdeTro.Extensions;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using OpenMessageException = IxdeTro.Interface.Exceptions.OpenMessageException;

using AlgorithmIdentifier = Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier;
namespace IxdeTro.Helper
{
    /// <summary>
    /// Класс, отвечающий за подпись
    /// </summary>
    partial class SignHelper : ISignHelper
    {
        /// <summary>
        /// Native wrapper used for the provider, certificate-property, message-open,
        /// message-control and encoding calls in this class; its GetLastError value is attached to
        /// the exceptions thrown after a failed call.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;
        private readonly ICryptHelper _cryptHelper;
        /// <summary>
        /// Passed along to private-key acquisition, message decoding and hashing, which are the
        /// operations that may need access to the token.
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;
        /// <summary>
        /// Used only in AddTimeStampToCms to obtain the time-stamp token from the hash of the
        /// signature value and the chosen hash algorithm.
        /// </summary>
        private readonly ITimeStampHelper _timeStampHelper;
        /// <summary>
        /// Supplies the temp file location used when a signature must be buffered before a time
        /// stamp is added.
        /// </summary>
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        /// <summary>
        /// Only stores the dependencies; no provider handle or native memory is acquired until a
        /// signing method runs.
        /// </summary>
        public SignHelper(IElraVo cryptoNativeApi,
                          ICryptHelper cryptHelper,
                          IVellaTecTokenLogon tokenLogon,
                          ICryptoLoggerAdapter logger,
                          ITimeStampHelper timeStampHelper,
                          ICrossCryptoSettings crossCryptoSettings)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _cryptHelper = cryptHelper;
            _tokenLogon = tokenLogon;
            _logger = logger;
            _timeStampHelper = timeStampHelper;
            _crossCryptoSettings = crossCryptoSettings;
        }

        /// <summary>
        /// Shared core of both signing paths: it validates the output stream, obtains a provider
        /// handle for the certificate's private key, builds the signer description and invokes
        /// signFunc with it. ContentHash is copied unchanged into pvHashAuxInfo: MrSignEx passes
        /// IntPtr.Zero and MrSignByHash passes its length-prefixed hash buffer. signedData is only
        /// validated here, and writing to it is left to signFunc.
        /// </summary>
        private void MrSignCommon(Stream signedData, X509Certificate2Tx certInfo,
                                 IntPtr ContentHash, CspParams cspParams, CancellationToken cancellationToken,
                           Action<CMSG_SIGNED_ENCODE_INFO> signFunc)
        {
            //Проверка параметров
            if (!StreamChecker.CheckStreamForWork(signedData, true))
            {
                // The output stream is checked before any key is acquired, so an unusable stream
                // fails before the provider is touched.
                throw LoggerHelper.LogException(new TxArgumentException(nameof(signedData)), _logger);
            }

            cancellationToken.Check(_logger);

            SafeCryptProvHandle safeCryptProvHandleTemp = new SafeCryptProvHandle();
            // A null cspParams, which MrSignByHash always passes, or a provider equal to the
            // factory's local provider takes the key straight from the certificate context; any
            // other provider reopens the key container by name.
            if (cspParams == null || cspParams.LocalProvider == CryptoProviderFactory.LocalProvider)
            {
                uint dwKeySpec = 0;
                bool pfCallerFreeProv = true;
                // The silent flag asks the acquisition not to show UI; on failure the native error
                // is wrapped in PrivateKeyNotFoundException.
                if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(certInfo.InnerHandle.DangerousGetHandle(),
                                                             CryptAcquireCertificatePrivateKeyFlags.CRYPT_ACQUIRE_SILENT_FLAG,
                                                             IntPtr.Zero,
                                                             ref safeCryptProvHandleTemp, ref dwKeySpec, ref pfCallerFreeProv, _tokenLogon))
                {
                    throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
                }
            }
            else
            {
                // Two-call pattern: this first call with a null buffer only reports the size of
                // the key-provider property in cbData, and a size of zero is treated the same as a
                // missing key.
                int cbData = 0;
                if (!_cryptoNativeApi.CertGetCertificateContextProperty(certInfo.InnerHandle.DangerousGetHandle(), (uint)CertificateProperty.CERT_KEY_PROV_INFO_PROP_ID, null, ref cbData) || cbData == 0)
                {
                    //Возникает если нет карты, но код выполняется: Невозможно записать данные в клиентское приложение
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.PRIVATE_KEY_NOT_FOUNT, "Не удалось найти закрытый ключ", _cryptoNativeApi.GetLastError), _logger);
                }

                // The second call fills a buffer of exactly that size with the CRYPT_KEY_PROV_INFO
                // structure together with the strings it points to.
                byte[] pvData = new byte[cbData];
                if (!_cryptoNativeApi.CertGetCertificateContextProperty(certInfo.InnerHandle.DangerousGetHandle(), (uint)CertificateProperty.CERT_KEY_PROV_INFO_PROP_ID, pvData, ref cbData))
                {
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.PRIVATE_KEY_NOT_FOUNT, "Не удалось найти закрытый ключ", _cryptoNativeApi.GetLastError), _logger);
                }

                // The property bytes are wrapped in a SafeLocalAllocHandle so the structure can be
                // read from a pointer; the container name is read before this block releases the
                // handle.
                using (SafeLocalAllocHandle ptr = new SafeLocalAllocHandle(pvData))
                {
                    CRYPT_KEY_PROV_INFO privateKeyInfo = (CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(ptr.DangerousGetHandle(), typeof(CRYPT_KEY_PROV_INFO));

                    string strcontainersTmp = MarshalHelper.ReadWideString(privateKeyInfo.pwszContainerName);

                    // Keys kept for the local machine need CRYPT_MACHINE_KEYSET; otherwise the
                    // current user's key set is opened.
                    CryptAcquireContextFlags flags = cspParams.StoreLocation == StoreLocation.LocalMachine ? CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET : CryptAcquireContextFlags.CRYPT_NONE;
                    (int localProviderTemp, string localProviderStrTemp) = ReenrollManagerHelper.TranslateCryptoProviderCategory(cspParams.LocalProvider);
                    // The container is reopened under the provider type and name translated from
                    // cspParams.LocalProvider rather than under the provider recorded on the
                    // certificate.
                    if (!_cryptoNativeApi.CryptAcquireContext(ref safeCryptProvHandleTemp, strcontainersTmp, localProviderStrTemp, localProviderTemp, flags, _tokenLogon))
                    {
                        throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
                    }
                }
            }

            // From here the provider handle is owned by this using block and is released after
            // signFunc returns, so the message built in the callback must be complete before then.
            using (SafeCryptProvHandle safeCryptProvHandle = safeCryptProvHandleTemp)
            {
                // keepMem is the retainer passed to CreateSignerInfo; its scope covers signFunc,
                // so memory allocated through it remains valid while the message is encoded.
                using (SignHashHelper.HeapBlockRetainer keepMem = new SignHashHelper.HeapBlockRetainer())
                {
                    // Получаем объекты сертификатов
                    CERT_CONTEXT certContext = (CERT_CONTEXT)Marshal.PtrToStructure(certInfo.InnerHandle.DangerousGetHandle(), typeof(CERT_CONTEXT));
                    // The certificate's CERT_INFO drives the hash-algorithm choice below, and its
                    // pointer is also placed in the signer info to identify the signer.
                    CERT_INFO certInfoAfterSignature = (CERT_INFO)Marshal.PtrToStructure(certContext.pCertInfo, typeof(CERT_INFO));

                    // Получаем текущую дату и время в формате вычисленном криптопровайдером
                    byte[] bTime = GetCurrentTimeInfo();

                    // Проверка наличия операции отмены
                    cancellationToken.Check(_logger);

                    // Получаем ctu2
                    byte[] ctu2Blob = GetSigningCertificateV2(certInfo, certContext);

                    // Подготавливаем параметры для создания сообщения
                    CmsSigner cmsSigner = new CmsSigner();

                    // Добавляем текущую дату и время, а так же ctu2 в аутентифицируемые атрибуты
                    cmsSigner.SignedAttributes.Add(new AsnEncodedData(bTime)
                    {
                        RawData = bTime,
                        Oid = new Oid
                        {
                            Value = "1.2.840.113549.1.9.5",
                            FriendlyName = "1.2.840.113549.1.9.5"
                        }
                    });
                    // Both attributes are added as already-encoded blobs: the first holds the
                    // encoded current time and the second the DER SigningCertificateV2 value
                    // returned by GetSigningCertificateV2.
                    cmsSigner.SignedAttributes.Add(new AsnEncodedData(ctu2Blob)
                    {
                        RawData = ctu2Blob,
                        Oid = new Oid
                        {
                            Value = "1.2.840.113549.1.9.16.2.47",
                            FriendlyName = "1.2.840.113549.1.9.16.2.47"
                        }
                    });

                    // Информация о подписывающем
                    CMSG_SIGNER_ENCODE_INFO signerEncodeInfo = CreateSignerInfo(cmsSigner, keepMem);
                    // The signer info points at the certificate's CERT_INFO and at the acquired
                    // provider, so both must stay alive until signFunc returns.
                    signerEncodeInfo.pCertInfo = certContext.pCertInfo;
                    signerEncodeInfo.hCryptProv = safeCryptProvHandle.DangerousGetHandle();
                    CryptParamSelector paramSelector = new CryptParamSelector();
                    // The message hash algorithm is selected from the certificate info, using the
                    // same selector that GetSigningCertificateV2 uses for the certificate hash.
                    paramSelector.InitializeCryptParams(certInfoAfterSignature);

                    signerEncodeInfo.HashAlgorithm = new CRYPT_ALGORITHM_IDENTIFIER(paramSelector.OidHashAlgorithm);
                    // For content signing this is IntPtr.Zero; for hash-only signing it carries
                    // the length-prefixed hash that MrSignByHash prepared.
                    signerEncodeInfo.pvHashAuxInfo = ContentHash;
                    signerEncodeInfo.dwKeySpec = 1;

                    // Подготавливаем содержимое сообщения закодированное по X.590
                    CRYPTOAPI_BLOB cRYPTOAPI_BLOB = new CRYPTOAPI_BLOB(certContext);

                    // The certificate blob and the signer info are written into separately
                    // allocated unmanaged blocks because CMSG_SIGNED_ENCODE_INFO refers to them by
                    // pointer; the nested using blocks keep both allocated until signFunc returns.
                    using (SafeLocalAllocHandle rgCertEncodedSafe = new SafeLocalAllocHandle(Marshal.SizeOf(typeof(CRYPTOAPI_BLOB))))
                    {
                        // fDeleteOld is false because the block was just allocated and holds no
                        // earlier structure that would need freeing.
                        Marshal.StructureToPtr(cRYPTOAPI_BLOB, rgCertEncodedSafe.DangerousGetHandle(), false);

                        using (SafeLocalAllocHandle rgSignersSafe = new SafeLocalAllocHandle(Marshal.SizeOf(typeof(CMSG_SIGNER_ENCODE_INFO))))
                        {
                            Marshal.StructureToPtr(signerEncodeInfo, rgSignersSafe.DangerousGetHandle(), false);

                            // Собираем информацию для начала подписи
                            CMSG_SIGNED_ENCODE_INFO sei = new CMSG_SIGNED_ENCODE_INFO(Marshal.SizeOf(typeof(CMSG_SIGNED_ENCODE_INFO)))
                            {
                                cSigners = 1, // Число подписантов
                                rgSigners = rgSignersSafe.DangerousGetHandle(), // Число рег. подписантов = 1
                                cCertEncoded = 1, // Число сертификатов 
                                rgCertEncoded = rgCertEncodedSafe.DangerousGetHandle() // Указываем сертификат, которым подписываем 
                            };

                            // The callback runs inside all the scopes above, so it sees a live
                            // provider handle, certificate blob and signer array; it must open,
                            // fill and close its message before returning.
                            signFunc.Invoke(sei);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only CadesT_Attach yields an attached signature in MrSignEx; every other sign type is
        /// encoded as detached.
        /// </summary>
        private bool IsAttach(PkcsSignType signType)
        {
            return signType == PkcsSignType.CadesT_Attach;
        }

        /// <summary>
        /// Создание подписи CMS с помощью Microsoft
        /// </summary>
        public void MrSignEx(Stream contentToSign, Stream signedData, X509Certificate2Tx certInfo,
                             PkcsSignType signType, CspParams cspParams = null, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Подпись данных");
            _logger.LogInformation("Отпечаток сертификата: " + certInfo.Thumbprint);

            string tempFileForRunSign = _crossCryptoSettings.TempFilePath;
            using (TempFileOwnerHelper tempFileContent = new TempFileOwnerHelper(tempFileForRunSign))
            {
                // The temp stream is used only for CadesT_Detach, where the raw signature must be
                // reread and extended before the caller's stream receives the final bytes.
                var signedStream = signType != PkcsSignType.CadesT_Detach ? signedData : tempFileContent.MakeTempStream();

                // Проверка исходящих данных
                if (!StreamChecker.CheckStreamForWorkWithLength(contentToSign))
                {
                    // contentToSign needs a usable length because its Length is passed to
                    // CreateStreamInfo inside the callback.
                    throw LoggerHelper.LogException(new TxArgumentException(nameof(contentToSign)), _logger);
                }

                // IntPtr.Zero means no precomputed hash, so the content itself is hashed as it is
                // streamed through the message.
                MrSignCommon(signedStream, certInfo, IntPtr.Zero, cspParams, cancellationToken, (sei) =>
                   {
                       uint dwMsgEncodCryptMsg = (uint)(this.IsAttach(signType) ? CryptMsgEncodingFlags.CMSG_DEFAULT : CryptMsgEncodingFlags.CMSG_DETACHED_FLAG);  // Присоединить или отсоединить прдпись
                       // The stream info directs encoded output into signedStream, which is either
                       // the caller's stream or the temp stream.
                       CMSG_STREAM_INFO streamInfo = _cryptHelper.CreateStreamInfo(contentToSign.Length, signedStream);

                       cancellationToken.Check(_logger);

                       // Создание сообщения
                       SafeCryptMsgHandle hMsg = _cryptoNativeApi.CryptMsgOpenToEncode(CryptProviderConstants.X509_ASN_ENCODING | CryptProviderConstants.PKCS_7_ASN_ENCODING,
                           dwMsgEncodCryptMsg,
                           (uint)PkcsTypes.PKCS7_SIGNER_CMS,
                           ref sei,
                           null,
                           ref streamInfo);

                       // An invalid handle means the message could not be opened with this signer
                       // setup; the native error goes into a coding-direction
                       // OpenMessageException.
                       if (hMsg.IsInvalid)
                       {
                           throw LoggerHelper.LogException(new OpenMessageException(OpenMessageException.Direction.Coding, _cryptoNativeApi.GetLastError), _logger);
                       }

                       // The message handle is closed once all content has been processed, still
                       // inside the callback while the provider and signer memory are alive.
                       using (hMsg)
                       {
                           // Начало формирования подписи
                           _cryptHelper.ProcessAllStreamByCryptMsgUpdate(hMsg, contentToSign, cancellationToken);
                       }
                   });

                // For CadesT_Detach the raw signature sits in the temp stream; it is reparsed as a
                // detached message, and the extended encoding is what reaches signedData.
                if (signType == PkcsSignType.CadesT_Detach)
                {
                    // Добавляем НП
                    byte[] newBytes = this.AddTimeStampToCms(signedStream, false, certInfo, cancellationToken);
                    
                    // The caller's stream receives only the time-stamped message; the intermediate
                    // signature is never written to it.
                    signedData.Write(newBytes,0,newBytes.Length);
                }
            }
        }

        /// <summary>
        /// Signs a hash computed elsewhere and produces a detached CMS without content; with
        /// cadesTsign the signature is buffered in a temp stream and time-stamped before being
        /// written to signedData. The key is always taken from the certificate's own private-key
        /// binding, because cspParams is passed as null.
        /// </summary>
        public void MrSignByHash(byte[] hashToSign, Stream signedData, X509Certificate2Tx certInfo, bool cadesTsign = false, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Подпись данных");
            _logger.LogInformation("Отпечаток сертификата: " + certInfo.Thumbprint);

            string tempFileForRunSign = _crossCryptoSettings.TempFilePath;
            using (TempFileOwnerHelper tempFileContent = new TempFileOwnerHelper(tempFileForRunSign))
            {
                var signedStream = cadesTsign ? tempFileContent.MakeTempStream() : signedData;
                // The hash is handed to the native layer as one length byte followed by the hash
                // bytes; a 32-byte hash becomes a 33-byte buffer whose first byte is 32.
                byte[] bytesForHash = new byte[1 + hashToSign.Length];
                bytesForHash[0] = (byte)hashToSign.Length;
                Buffer.BlockCopy(hashToSign, 0, bytesForHash, 1, hashToSign.Length);

                // The buffer stays in unmanaged memory for the whole signing call because its
                // pointer becomes the signer's pvHashAuxInfo.
                using (SafeLocalAllocHandle hasPtr = new SafeLocalAllocHandle(bytesForHash.Length))
                {

                    Marshal.Copy(bytesForHash, 0, hasPtr.DangerousGetHandle(), bytesForHash.Length);
                    MrSignCommon(signedStream, certInfo, hasPtr.DangerousGetHandle(), null, cancellationToken, (sei) =>
                   {
                       uint dwMsgEncodCryptMsg = (uint)CryptMsgEncodingFlags.CMSG_DETACHED_FLAG;
                       // A content length of 0 is given because no content is streamed; only the
                       // supplied hash is signed.
                       CMSG_STREAM_INFO streamInfo = _cryptHelper.CreateStreamInfo(0, signedStream);

                       cancellationToken.Check(_logger);

                       // Создание сообщения
                       SafeCryptMsgHandle hMsg = _cryptoNativeApi.CryptMsgOpenToEncode(CryptProviderConstants.X509_ASN_ENCODING | CryptProviderConstants.PKCS_7_ASN_ENCODING,
                           dwMsgEncodCryptMsg,
                           (uint)PkcsTypes.PKCS7_SIGNER_HASH_ONLY,
                           ref sei,
                           null,
                           ref streamInfo);

                       if (hMsg.IsInvalid)
                       {
                           throw LoggerHelper.LogException(new OpenMessageException(OpenMessageException.Direction.Coding, _cryptoNativeApi.GetLastError), _logger);
                       }

                       using (hMsg)
                       {
                           // A single final update with no data then completes the message, so the
                           // signature is produced from the supplied hash alone.
                           cancellationToken.Check(_logger);
                           // Начало формирования подписи
                           if (!_cryptoNativeApi.CryptMsgUpdate(hMsg, IntPtr.Zero, 0, true))//blSignFinal
                           {
                               throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.ERROR_WORK_WITH_DATA, "Ошибка при работе с данными", _cryptoNativeApi.GetLastError), _logger);
                           }
                       }
                   });

                    // With cadesTsign the detached signature in the temp stream is reparsed and
                    // extended with a time-stamp token before anything is written to signedData.
                    if (cadesTsign)
                    {
                        // Добавляем НП
                        byte[] newBytes = this.AddTimeStampToCms(signedStream, false, certInfo, cancellationToken);

                        signedData.Write(newBytes, 0, newBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Uses local time from DateTime.Now; the native API returns it already encoded, ready to
        /// be the value of the signed time attribute.
        /// </summary>
        private byte[] GetCurrentTimeInfo()
        {
            return _cryptoNativeApi.GetEncodedDateTime(DateTime.Now);
        }

        /// <summary>
        /// Builds the DER SigningCertificateV2 value that binds the signer certificate to the
        /// signature: a hash of the full encoded certificate, the OID of that hash algorithm, and
        /// the issuer name together with the serial number.
        /// </summary>
        private byte[] GetSigningCertificateV2(X509Certificate2Tx certInfo, CERT_CONTEXT certContext)
        {
            // Подготавливаем информацию для подписи ctu2
            CryptParamSelector cryptParamSelector = new CryptParamSelector();
            cryptParamSelector.InitializeCryptParams(certInfo.GetCertInfo());

            // Создание rgctu2 осуществляется как по тех. подр. 26.2.2.8.4.5
            var blob = new byte[certContext.cbCertEncoded];
            // The encoded certificate is copied out of the native context so it can be hashed as a
            // managed stream.
            Marshal.Copy(certContext.pbCertEncoded, blob, 0, certContext.cbCertEncoded);

            // Хэшируем сертификат
            byte[] hashCert = HashHelper.HashDataByAlg(new MemoryStream(blob),
                                                       HashHelper.GetAlgByGostId(cryptParamSelector.HashAlgorithm),
                                                       this._tokenLogon,
                                                       _logger, default);
            // The certificate bytes are parsed into BouncyCastle types to supply the issuer DN and
            // serial number for the IssuerSerial field.
            var x509 = new X509CertificateParser().ReadCertificate(certInfo.RawData);

            // The hash algorithm OID is written explicitly into EssCertIDv2 and comes from the
            // same selector that chose the hash, so the certificate hash can be recomputed from
            // the attribute alone.
            var encoded = new SigningCertificateV2(new EssCertIDv2(
                                                new AlgorithmIdentifier(new DerObjectIdentifier(cryptParamSelector.OidHashAlgorithm)),
                                                hashCert,
                                                new IssuerSerial(
                                                         new GeneralNames(new GeneralName(x509.IssuerDN)),
                                                         new DerInteger(x509.SerialNumber)
                                                )));


            // DER encoding is required here because the bytes are inserted as a raw
            // signed-attribute value.
            return encoded.GetDerEncoded();
        }

        /// <summary>
        /// Добавление в подпись CadesT
        /// </summary>
        public byte[] AddTimeStampToCms(Stream signedData, bool isAttach, X509Certificate2Tx certInfo, CancellationToken cancellationToken)
        {
            // Takes a finished CMS from signedData, adds a time-stamp token as an unauthenticated
            // attribute of the first signer, and returns the whole re-encoded message; signedData
            // itself is only read.
            cancellationToken.Check(_logger);

            // Rewinds because callers pass the stream they have just written the signature into;
            // isAttach then selects attached or detached decoding, and both callers in this class
            // pass false.
            signedData.Position = 0;

            // Cинтаксический анализ подписи
            CMSG_STREAM_INFO cryptParse = _cryptHelper.CreateStreamInfo(signedData.Length);
            // Разбираем CMS
            using (SafeCryptMsgHandle hMsgParse = _cryptoNativeApi.CryptMsgOpenToDecode(MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING,
                (uint)(isAttach ? CryptMsgEncodingFlags.CMSG_DEFAULT : CryptMsgEncodingFlags.CMSG_DETACHED_FLAG), 0, IntPtr.Zero, IntPtr.Zero, ref cryptParse, _tokenLogon))
            {

                // A failed decode open is reported as an OpenMessageException in the decoding
                // direction.
                if (hMsgParse.IsInvalid)
                {
                    throw LoggerHelper.LogException(new OpenMessageException(OpenMessageException.Direction.Decoding, _cryptoNativeApi.GetLastError), _logger);
                }
                // The whole signature is fed to the decoder first, since signer parameters can
                // only be read after the message has been parsed.
                _cryptHelper.ProcessAllStreamByCryptMsgUpdate(hMsgParse, signedData, cancellationToken);

                // Получаем значение подписи из параметра CMSG_ENCRYPTED_DIGEST
                byte[] messageToSignBytes = _cryptHelper.CryptMsgGetParamSupport(hMsgParse,
                    CryptMsgParamType.CmsgEncryptedDigest, 0, "подписи");

                // Подписанное сообщение является хешем выбранного криптоалгоритма от параметра "Подпись".  
                // Получаем алгоритм подписи
                CryptParamSelector cryptParamSelector = new CryptParamSelector();
                // The hash algorithm is selected from the signing certificate with the same
                // selector used when the signature was created.
                cryptParamSelector.InitializeCryptParams(certInfo);
                // The time-stamp imprint is the hash of the signer's encrypted digest, that is of
                // the signature value itself, not of the signed content.
                byte[] signedHashedData = HashHelper.HashDataByAlg(new MemoryStream(messageToSignBytes),
                                                                   HashHelper.GetAlgByGostId(cryptParamSelector.HashAlgorithm), 
                                                                   this._tokenLogon, 
                                                                   this._logger,
                                                                   cancellationToken);
                // The response bytes become the attribute value without further processing.
                byte[] response = _timeStampHelper.RequestTimeStamp(signedHashedData, cryptParamSelector.HashAlgorithm, cancellationToken);
                // Создаём объекты для метода кодирования
                using (SignHashHelper.HeapBlockRetainer retainerMem = new SignHashHelper.HeapBlockRetainer())
                {
                    // Далее кодируем атрибут доверительной временной метки(CADeS-T), в конвенциях 3.0
                    // Формируем  CRYPT_INTEGER_BLOB
                    CRYPT_INTEGER_BLOB cryptIntegerBlob = new CRYPT_INTEGER_BLOB
                    {
                        pbData = retainerMem.AllocBytes(response),
                        cbData = (uint)response.Length
                    };

                    // Формируем CRYPT_ATTRIBUTE
                    CRYPT_ATTRIBUTE cryptAttribute = new CRYPT_ATTRIBUTE
                    {
                        pszObjId = retainerMem.AllocAsciiString("1.2.840.113549.1.9.16.2.14"),
                        cValue = 1,
                        rgValue = retainerMem.AllocStruct(cryptIntegerBlob)
                    };

                    // Every pointer inside the attribute refers to retainerMem allocations, which
                    // stay valid until the encoded message is read at the end of this block.
                    IntPtr handleStruct = retainerMem.AllocStruct(cryptAttribute);
                    // Кодируем CRYPT_ATTRIBUTE
                    byte[] encodedObject = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CryptProviderConstants.X509_ASN_ENCODING | CryptProviderConstants.PKCS_7_ASN_ENCODING,
                        (int)CryptStructType.PKCS_ATTRIBUTE, handleStruct, "Не удалось закодировать объект штамп времени", _logger);

                    // Формируем  CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA, добавляем зашифрованные данные в пустую неаутенфицированную подпись
                    CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA addSignerUnAuthAttr = new CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA
                    {
                        cbSize = (uint)Marshal.SizeOf<CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA>(),
                        dwSignerIndex = 0, // Первый подписант
                        blob = new CRYPT_INTEGER_BLOB()
                        {
                            cbData = (uint)encodedObject.Length,
                            pbData = retainerMem.AllocBytes(encodedObject)
                        },
                    };

                    // Формируем контрольное сообщение
                    if (!_cryptoNativeApi.CryptMsgControl(hMsgParse, 0, MsgControlType.CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR, ref addSignerUnAuthAttr))
                    {
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.ERROR_WORK_WITH_DATA, _cryptoNativeApi.GetLastError), _logger);
                    }

                    // The extended message is read while hMsgParse and retainerMem are still open;
                    // returning from inside both using blocks disposes them only after this value
                    // has been fetched.
                    cancellationToken.Check(_logger);
                    // Получаем дополненную подпись
                    return _cryptHelper.CryptMsgGetParamSupport(hMsgParse, CryptMsgParamType.CmsgEncodedMessage, 0, "дополненном сообщении");
                }
            }
        }
    }
}
