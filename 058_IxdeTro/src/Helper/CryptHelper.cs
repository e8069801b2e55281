using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NativeLibs;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Support;
using IxdeTro.InternalInterfaces;
using static IxdeTro.Helper.Static.CertHelper;
using static IxdeTro.Helper.Static.X509Certificate2TxExtensions;
// ReSharper disable RedundantNameQualifier


namespace IxdeTro.Helper
{
    internal class CryptHelper : ICryptHelper
    {
        private readonly IElraVo _cryptoNativeApi;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly IServiceHelper _serviceHelper;

        /// <summary>
        /// Открытой в наст. время CryptoApi не поддерживается формат DER для файлов больше 256мб
        /// </summary>
        private const int MaxSizeForDerEncoding = 1024 * 1024 * 256;

        public CryptHelper(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger, IServiceHelper serviceHelper)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _tokenLogon = tokenLogon;
            _logger = logger;
            _serviceHelper = serviceHelper;
        }

        #region Encrypting

        #region Encrypt
        /// <summary>
        /// Шифрование данных, находящихся в потоке 
        /// <para>Входные параметры</para>
        /// <param name="source">Поток данных, которые необходимо зашифровать</param>
        /// <param name="dest">Поток, куда будут записаны зашифрованные данные</param>
        /// <param name="provider">[legacy] Провайдер шифрования. Для алгоритма шифрования <see cref="CryptAlgorithm.GOST_R_3411_2012256"/> передавать не обязательно (<code>null</code>)</param>
        /// <param name="certs">Сертификаты, с помощью которых будет шифроваться информация</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <param name="cryptType">Тип шифрования</param>
        /// <param name="algorithm">Алгоритм шифрования</param>
        /// </summary>
        public void Encrypt(Stream source, Stream dest, SafeCryptProvHandle provider, IList<X509Certificate2Tx> certs, 
            CancellationToken cancellationToken = default(CancellationToken), CryptType cryptType = CryptType.BerEncoding, CryptAlgorithm algorithm = CryptAlgorithm.GOST_R_3411_2012256) // Внимание! - параметр "поток данных" стоит ПЕРВЫМ; два последних - обязательно с установленными значениями по умолчанию
        {
            //Проверим, что наше окружение поддерживает пролагаемый алгоритм шифрования
            this.CheckEnvironment(algorithm);
            // Файлы больше 256мб автоматом шифруются через BER, т.к. под DER для них возникает ошибка в дотнете.
            if (cryptType == CryptType.DerEncoding && source.Length > MaxSizeForDerEncoding)
                cryptType = CryptType.BerEncoding;
            // В зависимости от типа шифрования определяем методику шифрования 
            switch (cryptType)
            {
                case CryptType.BerEncoding:
                     EncryptBer(source, dest, provider, certs, algorithm, cancellationToken);
                    break;

                case CryptType.DerEncoding:
                     this.EncryptDer(source, dest, provider, certs, algorithm, cancellationToken);
                    break;

                default:
                    throw new ArgumentException("Неизвестный тип шифрования", nameof(cryptType));
            }
        }
        /// <summary>
        /// Шифровка через Crypt32
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        /// <param name="provider"></param>
        /// <param name="certs"></param>
        /// <param name="algorithm"></param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="OpenMessageException"></exception>
        private void EncryptBer(Stream source, Stream dest, SafeCryptProvHandle provider, IList<X509Certificate2Tx> certs, // Внимание - параметры "поток данных" должны быть первыми
             CryptAlgorithm algorithm = CryptAlgorithm.GOST_R_3411_2012256, CancellationToken cancellationToken = default(CancellationToken))
        {
            IntPtr rgpRecipientsPtr = IntPtr.Zero;
            try
            {
                // Подготовка сертификатов получателей.
                rgpRecipientsPtr = Marshal.AllocHGlobal(Marshal.SizeOf<IntPtr>() * certs.Count);
                for (int i = 0; i < certs.Count; i++)
                {
                    // Each recipient is checked before its pointer is stored, so a bad certificate
                    // aborts before the message is opened.
                    certs[i].CheckCertificate($"сертификат {i + 1} из списка {nameof(certs)}", _logger);
                    // Slot i sits at base + i * pointer size in the unmanaged array.
                    var pCertInfo = new IntPtr(rgpRecipientsPtr.ToInt64() + Marshal.SizeOf<IntPtr>() * i);
                    Marshal.StructureToPtr(certs[i].GetCertContext().pCertInfo, pCertInfo, false); // false - поэлементное копирование указателей в неуправляемую память  (true - для байт)                    
                }

                // A length of -1 gives an indefinite-length (BER) stream, because the total size
                // is not passed in; the callback writes encoded output to dest as it is produced.
                CMSG_STREAM_INFO streamInfo = this.CreateStreamInfo(-1, dest);
                // Указание параметров шифрования, включая алгоритм и сертификаты получателей.
                CMSG_ENVELOPED_ENCODE_INFO envelopedInfo = new CMSG_ENVELOPED_ENCODE_INFO
                {
                    // алгоритм шифрования
                    ContentEncryptionAlgorithm = new CRYPT_ALGORITHM_IDENTIFIER { pszObjId = GetEncryptionAlgorithm(algorithm) },
                    // Используем основной провайдер. Для рутокена важно!
                    hCryptProv = provider,
                    // Количество получателей
                    cRecipients = certs.Count,
                    // Указатель на получателей
                    rgpRecipients = rgpRecipientsPtr,
                    // Извлекаем сертификаты других параметров
                    pvEncryptionAuxInfo = IntPtr.Zero
                };
                // cbSize is filled after the initializer because it measures the finished
                // structure.
                envelopedInfo.cbSize = Marshal.SizeOf<CMSG_ENVELOPED_ENCODE_INFO>(envelopedInfo);

                CancellationTokenExtensions.Check(cancellationToken, _logger);

                //  Открытие сообщения  для кодирования через CryptMsgOpenToEncode, при котором задаётся только внутреннее кодирование, без внешнего(0), которое требует Рутокен. Тип сообщения 3 - CMSG_ENVELOPED
                SafeCryptMsgHandle msgSafeKeyHandle = _cryptoNativeApi.CryptMsgOpenToEncode(CommonConst.MyEncodingType, 0, 3u, ref envelopedInfo, null, ref streamInfo);

                // On failure the native error code is kept in the exception before anything else
                // can overwrite it.
                if (msgSafeKeyHandle.IsInvalid)
                    throw new OpenMessageException(OpenMessageException.Direction.ForEncrypt, _cryptoNativeApi.GetLastError).LogException(_logger);

                // Работа с данными
                using (msgSafeKeyHandle) ProcessAllStreamByCryptMsgUpdate(msgSafeKeyHandle, source, cancellationToken);
            }
            finally
            {
                // The array is freed only if it was allocated, so a failure in AllocHGlobal leaves
                // nothing to free.
                if (!rgpRecipientsPtr.Equals(IntPtr.Zero))
                    Marshal.FreeHGlobal(rgpRecipientsPtr);
            }
        }

        private void EncryptDer(Stream source, Stream dest, SafeCryptProvHandle provider, IList<X509Certificate2Tx> certs, CryptAlgorithm algorithm = CryptAlgorithm.GOST_R_3411_2012256, CancellationToken cancellationToken = default(CancellationToken))
        {
            var encryptionPara = new CRYPT_ENCRYPT_MESSAGE_PARA(Marshal.SizeOf(typeof(CRYPT_ENCRYPT_MESSAGE_PARA)))
                {
                    dwMsgEncodingType = CommonConst.MyEncodingType,
                    hCryptProv = provider,
                    ContentEncryptionAlgorithm = new CRYPT_ALGORITHM_IDENTIFIER(GetEncryptionAlgorithm(algorithm))
                };

            // These pointers are borrowed from the certificate handles; the certificates must stay
            // alive until both native calls finish.
            var pCertInfos = certs.Select(cert => cert.InnerHandle.DangerousGetHandle()).ToArray();

            // The whole source is read into memory in one call; DER output needs the full length
            // up front, which is why large inputs are sent to the BER path.
            var rawMessageByteArr = new byte[source.Length];
            int rawMessageByteCount = source.Read(rawMessageByteArr, 0, rawMessageByteArr.Length);
            // A short read is treated as an error instead of encrypting partial data.
            if (rawMessageByteCount < source.Length)
                throw new IxdeTroException(ErrorCodes.EncryptStreamSizeNotSameToReadData, "Не удалось загрузить данные для шифрования в буфер.", 0).LogException(_logger);

            CancellationTokenExtensions.Check(cancellationToken, _logger);

            int pcbEncryptedBlob = 0;
            
            // First call with a null buffer only asks for the required output size.
            if (!_cryptoNativeApi.CryptEncryptMessage(ref encryptionPara, certs.Count, pCertInfos, rawMessageByteArr, rawMessageByteArr.Length, null, ref pcbEncryptedBlob))
                throw new IxdeTroException(ErrorCodes.DataEncodingError, 
                    "Не удалось получить размер буфера для зашифрованных данных", _cryptoNativeApi.GetLastError).LogException(_logger);
            // The size query may come back too small for several recipients, so the buffer grows
            // by a fifth of the reported size per recipient: 1000 bytes and 3 certificates give
            // 1000 + 3000/5 = 1600.
            pcbEncryptedBlob += (certs.Count * pcbEncryptedBlob) / 5;

            var encryptedMessageByteArr = new byte[pcbEncryptedBlob];
            if (!_cryptoNativeApi.CryptEncryptMessage(ref encryptionPara, certs.Count, pCertInfos, rawMessageByteArr, rawMessageByteArr.Length, encryptedMessageByteArr, ref pcbEncryptedBlob))
                throw new IxdeTroException(ErrorCodes.DataEncodingError, "Не удалось получить зашифрованные данные", _cryptoNativeApi.GetLastError).LogException(_logger);
            
            CancellationTokenExtensions.Check(cancellationToken, _logger);

            // Only pcbEncryptedBlob bytes are written; the second call sets it to the real size,
            // which can be smaller than the buffer.
            dest.Write(encryptedMessageByteArr, 0, pcbEncryptedBlob);
        }

        #endregion

        #region Свойства для шифровки/расшифровки

        /// <summary>
        /// Получить алгоритм шифрования в кодировке OID
        /// </summary>
        /// <param name="algorithm"></param>
        /// <returns></returns>
        private string GetEncryptionAlgorithm(CryptAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case CryptAlgorithm.GOST_R_3411_2012256:
                    return CommonConst.szOID_Gost_28147_89;

                case CryptAlgorithm.GOST_R_3411_2012256_K1:
                    return "1.2.643.7.1.1.5.1.1";

                case CryptAlgorithm.GOST_R_3411_2012256_K2:
                    return "1.2.643.7.1.1.5.2.1";

                default:
                    throw new ArgumentException("Неизвестный алгоритм шифрования", nameof(algorithm));
            }
        }

        /// <summary>
        /// Псевдо обратный метод для GetEncryptionAlgorithm
        /// </summary>
        /// <param name="algorithm"></param>
        /// <returns></returns>
        private CryptAlgorithm GetEncryptionAlgorithm(string algorithm)
        {
            switch (algorithm)
            {
                // Two OIDs map to each of K1 and K2, so this is not an exact inverse of the method
                // above; an unmatched OID gives Unknown instead of throwing.
                case CommonConst.szOID_Gost_28147_89:
                    return CryptAlgorithm.GOST_R_3411_2012256;
                case "1.2.643.7.1.1.5.1.1":
                    return CryptAlgorithm.GOST_R_3411_2012256_K1;
                case "1.2.643.7.1.1.5.1.2":
                    return CryptAlgorithm.GOST_R_3411_2012256_K1;
                case "1.2.643.7.1.1.5.2.1":
                    return CryptAlgorithm.GOST_R_3411_2012256_K2;
                case "1.2.643.7.1.1.5.2.2":
                    return CryptAlgorithm.GOST_R_3411_2012256_K2;
                default:
                    return CryptAlgorithm.Unknown;
            }
        }
        #endregion
        #endregion

        #region Проверка сертификата на возможность шифрования/подписи
        /// <summary>
        /// Функция проверяет возможно ли построить цепочку проверки подписи
        /// </summary>
        /// <param name="pcertPtr">указатель на сертификат</param>
        /// <returns>возможно/невозможно построить цепочку для проверки подписи</returns>
        public bool CheckChainForCert(IntPtr pcertPtr)
        {
            var usage = new CERT_ENHKEY_USAGE
            {
                cUsageIdentifier = 0,
                rgpszUsageIdentifier = IntPtr.Zero
            };

            var certUsage = new CERT_USAGE_MATCH
            {
                dwType = 0,
                Usage = usage
            };

            var chainPara = new CERT_CHAIN_PARA
            {
                cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_PARA)),
                RequestedUsage = certUsage
            };

            ChainContextHandle chainHandler = null;
            // Chain build failure means the chain cannot be used, so it returns false instead of
            // throwing.
            if (!_cryptoNativeApi.CertGetCertificateChain(IntPtr.Zero, pcertPtr, IntPtr.Zero, IntPtr.Zero, ref chainPara,
                    CommonConst.CERT_CHAIN_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT, IntPtr.Zero,
                    out chainHandler, _tokenLogon))
                return false;

            using (chainHandler)
            {
                var chain = (CERT_CHAIN_CONTEXT)Marshal.PtrToStructure(chainHandler.DangerousGetHandle(), typeof(CERT_CHAIN_CONTEXT));
                // An untrusted root alone is accepted; any other status bit, alone or combined
                // with that one, rejects the chain.
                if (chain.dwErrorStatus != (uint)ProblemsWithSertificate.None &&
                    chain.dwErrorStatus != (uint)ProblemsWithSertificate.CERT_TRUST_IS_UNTRUSTED_ROOT)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Проверка, что сертификат не подписан сам собой
        /// </summary>
        /// <param name="pCertInfo">Контекст сертификата</param>
        public bool CheckCertForNotSignByHimSelft(IntPtr pCertInfo)
        {
            byte keyUsage = 0;
            // Only the first key-usage byte is read, which is enough for the digital-signature
            // bit.
            var res = _cryptoNativeApi.CertGetIntendedKeyUsage(CommonConst.MyEncodingType, pCertInfo, ref keyUsage, 1);

            // True only when the call succeeded and the digital-signature bit is set.
            return res && (keyUsage & CommonConst.CERT_DIGITAL_SIGNATURE_KEY_USAGE) != 0;
        }
        #endregion

        /// <summary>
        /// Создание контекста сертификата по массиву байт из памяти, файла и пр.
        /// </summary>
        /// <param name="inputBytes">Входные данные сертификата</param>
        /// <returns>Контекст сертификата</returns>
        public SafeCertContextHandle CreateCertFromByteArray(byte[] inputBytes)
        {
            // Both encoding types are allowed so that either X.509 or PKCS#7 encoded input is
            // accepted.
            var retVal = _cryptoNativeApi.CertCreateCertificateContext(CertEncodingType.X509_ASN | CertEncodingType.PKCS_7_ASN, inputBytes, inputBytes.Length);
            if (retVal.IsInvalid)
                throw new IxdeTroException(ErrorCodes.CreateCertificateContextFailed, 
                    "При попытке создания сертификата из переданных данных произошла ошибка", _cryptoNativeApi.GetLastError).LogException(_logger);
            return retVal;
        }
        /// <summary>
        /// Проверка привязки контейнера с закрытым ключом к сертификату
        /// </summary>
        /// <param name="pcertPtr">указатель на сертификат</param>
        /// <returns>Привязан или нет сертификат к контейнеру с закрытым ключом</returns>
        public bool CertCheckPrivateKey(IntPtr pcertPtr)
        {
            var intPtrSize = 0;
            // If the key provider property is absent, no private-key container is bound and the
            // result is false.
            if (!_cryptoNativeApi.CertGetCertificateContextProperty(pcertPtr, CommonConst.CERT_KEY_PROV_INFO_PROP_ID, null, ref intPtrSize))
                return false;
            // The second call confirms the property can really be read into a buffer of the
            // reported size.
            var pvData = new byte[intPtrSize];
            return _cryptoNativeApi.CertGetCertificateContextProperty(pcertPtr, CommonConst.CERT_KEY_PROV_INFO_PROP_ID, pvData, ref intPtrSize);
        }

        #region Обработка данных
        /// <summary>
        /// Обработка и запись данных
        /// </summary>
        /// <param name="msgSafeKeyHandle">Открытый хендл сообщения для шифрования/дешифрования</param>
        /// <param name="sourceStream">Поток источника данных</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <param name="asn1Length"></param>
        /// <returns>true - если есть что записывать false - если мы ничего не записали или данные закончилась</returns>
        public bool ProcessNextOneBlockOfData(SafeCryptMsgHandle msgSafeKeyHandle, Stream sourceStream, CancellationToken cancellationToken, int? asn1Length = null)
        {
            long currentSourcePosition = sourceStream.Position;

            // With asn1Length set and at most 32768 bytes left before it, only the remainder is
            // read, so bytes past the ASN.1 body never reach the message; otherwise a fixed
            // 32768-byte block is read. Example: asn1Length 40000 at position 32768 reads 7232
            // bytes.
            var bytesCountForRead = ((asn1Length ?? 0) != 0 && (asn1Length.Value - currentSourcePosition) <= 32768) ? asn1Length.Value - currentSourcePosition : 32768; //размер новой порции данных
            // A position at or past asn1Length yields zero or a negative count, which ends
            // processing without a call.
            if (bytesCountForRead <= 0) return false;

            var bytesForRead = new byte[bytesCountForRead];
            var readByteCount = sourceStream.Read(bytesForRead, 0, bytesForRead.Length);
            if (readByteCount <= 0) return false;

            // The final flag is set when the stream is exhausted or, if asn1Length is given, once
            // the position reaches that length; CryptMsgUpdate must see exactly one final call.
            bool finalCall = sourceStream.Position == sourceStream.Length || (asn1Length > 0 && sourceStream.Position >= asn1Length);

            // The buffer is pinned so the native call sees a fixed address for the whole
            // CryptMsgUpdate.
            var pinnedBuffer = GCHandle.Alloc(bytesForRead, GCHandleType.Pinned);
            try
            {
                CancellationTokenExtensions.Check(cancellationToken, _logger);

                //Обработка - посил
                if (!_cryptoNativeApi.CryptMsgUpdate(msgSafeKeyHandle, pinnedBuffer.AddrOfPinnedObject(), readByteCount, finalCall))
                    throw new IxdeTroException(ErrorCodes.DataCryptographicError, "Ошибка при работе с данными", _cryptoNativeApi.GetLastError).LogException(_logger);
            }
            finally
            {
                pinnedBuffer.Free();
            }

            return true;
        }

        /// <summary>
        /// Попытка обработки сообщения по алгоритмам
        /// </summary>
        /// <param name="safeCryptMsgHandle"></param>
        /// <param name="sourceStream"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public CryptAlgorithm? TryFindAlgoritmForMessage(SafeCryptMsgHandle safeCryptMsgHandle, Stream sourceStream, CancellationToken cancellationToken = default(CancellationToken))
        {
            CryptAlgorithm? algorithm = null;
            // Пытаем обработать весь поток
            while (sourceStream.Position != sourceStream.Length && ProcessNextOneBlockOfData(safeCryptMsgHandle, sourceStream, cancellationToken))
            {
                try
                {
                    // Получаем используемый алгоритм
                    CryptMsgGetParamSupport(safeCryptMsgHandle, CryptMsgParamType.CMSG_ENVELOPE_ALGORITHM_PARAM, 0, "используемом алгоритме")
                        .ByteArrayToStructureExecAction<CRYPT_ALGORITHM_IDENTIFIER>(
                            algorithmIdentifier => algorithm = GetEncryptionAlgorithm(algorithmIdentifier.pszObjId));

                    // Проверим, что наше окружение поддерживает пролагаемый алгоритм шифрования
                    CheckEnvironment(algorithm.Value);
                }
                catch(ObsoleteCryptoVersionException)
                {
                    // Rethrown as is so the caller sees the provider-version error rather than a
                    // generic algorithm-lookup failure.
                    throw;
                }
                catch (IxdeTroException exception)
                {
                    // ReSharper disable once InvertIf
                    if (exception.CryptoErrorCode != unchecked((int)0x80091010)) // CRYPT_E_STREAM_MSG_NOT_READY
                        throw new IxdeTroException(exception, ErrorCodes.CanNotGetUsingAlgorith, "Не удалось загрузить используемый алгоритм", exception.CryptoErrorCode).LogException(_logger);
                    continue;
                }

                // The algorithm was read and accepted, so the loop stops; the rest of the stream
                // is left for the caller to process.
                break;
            }

            // Null when the stream ended before the algorithm could be read.
            return algorithm;
        }
        #endregion

        #region Функции простой расшифровки
        /// <summary>
        /// Расшифровка данных из потоков
        /// </summary>
        /// <param name="exchangeHandler">Ключ</param>
        /// <param name="sourceStream">Источник данных</param>
        /// <param name="destenyStream">Данные, куда будем расшифровывать</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        public void CryptDecryptProcessForStream(SafeKeyHandle exchangeHandler, Stream sourceStream, Stream destenyStream, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rawMessageByteArr = new byte[32768];
            var fileLength = sourceStream.Length;

            while (true)
            {
                CancellationTokenExtensions.Check(cancellationToken, _logger);

                // For the last block (32768 bytes or fewer remaining) the buffer grows to 49152
                // bytes, leaving room for the padding a final call may add.
                if (fileLength - sourceStream.Position <= 32768)
                    Array.Resize(ref rawMessageByteArr, 32768 * 3 / 2);

                int buffLength = sourceStream.Read(rawMessageByteArr, 0, rawMessageByteArr.Length);

                if (buffLength <= 0)
                    break;

                CancellationTokenExtensions.Check(cancellationToken, _logger);

                // The final flag is tied to reaching the end of the source stream, so the source
                // must report an accurate Length.
                var isFinalCall = sourceStream.Position == sourceStream.Length;

                if (!_cryptoNativeApi.CryptDecrypt(exchangeHandler, SafeKeyHandle.InvalidHandle, isFinalCall, 0, rawMessageByteArr, ref buffLength))
                    throw new IxdeTroException(ErrorCodes.DataDecodingError, "Ошибка при расшифровке данных", _cryptoNativeApi.GetLastError).LogException(_logger);

                destenyStream.Write(rawMessageByteArr, 0, buffLength);
            }
        }

        #region Функции простого шифрования



        /// <summary>
        /// Шифрование данных из потоков
        /// </summary>
        /// <param name="hSessionKey">Ключ</param>
        /// <param name="sourceStream">Источник данных</param>
        /// <param name="destenyStream">Данные, куда будем шифровать</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        public void CryptEncryptProcessForStream(SafeKeyHandle hSessionKey, Stream sourceStream, Stream destenyStream, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rawMessageByteArr = new byte[32768];
            var fileLength = sourceStream.Length;

            while (true)
            {
                CancellationTokenExtensions.Check(cancellationToken, _logger);

                // Same growth as in decryption: the final block needs spare room, and the last
                // argument passes the whole buffer size to CryptEncrypt as capacity.
                if (fileLength - sourceStream.Position <=32768)
                    Array.Resize(ref rawMessageByteArr, 32768 * 3 / 2);

                int buffLength = sourceStream.Read(rawMessageByteArr, 0, rawMessageByteArr.Length);

                if (buffLength <= 0)
                    break;

                CancellationTokenExtensions.Check(cancellationToken, _logger);

                var isFinalCall = sourceStream.Position == sourceStream.Length;

                // buffLength goes in as the plaintext size and comes back as the ciphertext size
                // written into the same buffer.
                if (!_cryptoNativeApi.CryptEncrypt(hSessionKey, SafeKeyHandle.InvalidHandle, isFinalCall, 0, rawMessageByteArr, ref buffLength, rawMessageByteArr.Length))
                    throw new IxdeTroException(ErrorCodes.DataEncodingError, "Ошибка при шифровании данных", _cryptoNativeApi.GetLastError).LogException(_logger);

                destenyStream.Write(rawMessageByteArr, 0, buffLength);
            }
        }
        #endregion


        /// <summary>
        /// Функция экспорта ключа 
        /// </summary>
        /// <param name="hKey">Хендл ключевого контейнера</param>
        /// <param name="hExpKey">Хендл ключа обмена</param>
        /// <param name="dwBlobType">Тип ключа</param>
        /// <param name="dwFlags">Флаги</param>
        /// <param name="nameOf">Имя для ошибки</param>
        /// <returns></returns>
        public byte[] CryptExportKeySupport(SafeKeyHandle hKey, SafeKeyHandle hExpKey, CryptExportKeyBlobType dwBlobType, CryptExportKeyTypes dwFlags, string nameOf)
        {
            int pdwDataLen = 0;

            // The first call with a null buffer gets the blob size; the second fills it. Both
            // failures throw with the same message.
            if (!_cryptoNativeApi.CryptExportKey(hKey, hExpKey, dwBlobType, dwFlags, null, ref pdwDataLen))
                throw new IxdeTroException(ErrorCodes.ExportKeyError, $"Не удалось экспортировать {nameOf}", _cryptoNativeApi.GetLastError).LogException(_logger);

            var pbData = new byte[pdwDataLen];

            if (!_cryptoNativeApi.CryptExportKey(hKey, hExpKey, dwBlobType, dwFlags, pbData, ref pdwDataLen))
                throw new IxdeTroException(ErrorCodes.ExportKeyError, $"Не удалось экспортировать {nameOf}", _cryptoNativeApi.GetLastError).LogException(_logger);

            return pbData;
        }

        #region Работа с параметрами ключа

        /// <summary>
        /// Установка параметра ключа
        /// </summary>
        /// <param name="hKey">Хендл ключа</param>
        /// <param name="dwParam">Параметр</param>
        /// <param name="pbData">Данные для установки</param>
        /// <param name="dwFlags">Флаги</param>
        /// <param name="nameOfParametr">Имя параметра для ошибки</param>
        public void CryptSetKeyParamSupport(SafeKeyHandle hKey, CryptGetKeyParamFlags dwParam, byte[] pbData, uint dwFlags, string nameOfParametr)
        {
            if (!_cryptoNativeApi.CryptSetKeyParam(hKey, dwParam, pbData, dwFlags))
                throw new IxdeTroException(ErrorCodes.CanNotSetParameter, $"Не удалось установить {nameOfParametr}", _cryptoNativeApi.GetLastError).LogException(_logger);
        }


        /// <summary>
        /// Получение параметра ключа
        /// </summary>
        /// <param name="hKey">Хендл ключа</param>
        /// <param name="dwParam">Параметр</param>
        /// <param name="dwFlags">Флаги</param>
        /// <param name="nameOfPrametr">Имя параметра для ошибки</param>
        /// <returns>Массив байт с данными</returns>
        public byte[] CryptGetKeyParamSupport(SafeKeyHandle hKey, CryptGetKeyParamFlags dwParam, int dwFlags, string nameOfPrametr)
        {
            var pdwDataLen = 0;

            // Two-call pattern: size query first, then the data.
            if (!_cryptoNativeApi.CryptGetKeyParam(hKey, dwParam, null, ref pdwDataLen, dwFlags))
                throw new IxdeTroException(ErrorCodes.CanNotGetKeyParameter, $"Не удалось получить {nameOfPrametr}", _cryptoNativeApi.GetLastError).LogException(_logger);

            var pbData = new byte[pdwDataLen];

            if (!_cryptoNativeApi.CryptGetKeyParam(hKey, dwParam, pbData, ref pdwDataLen, dwFlags))
                throw new IxdeTroException(ErrorCodes.CanNotGetKeyParameter, $"Не удалось получить {nameOfPrametr}", _cryptoNativeApi.GetLastError).LogException(_logger);

            return pbData;
        }

        /// <summary>
        /// Получение датаблоба из сообщения
        /// </summary>
        /// <param name="hCryptMsg">Хендл сообщения</param>
        /// <param name="dwParamType">Тип получаемого параметра</param>
        /// <param name="dwIndex">Внутренний индекс</param>
        /// <param name="nameOfForError">Имя для ошибки</param>
        /// <returns>Массив байт в датаблобе</returns>
        public byte[] CryptMsgGetParamSupport(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, string nameOfForError)
        {
            var size = 0;

            // Two-call pattern: size query first, then the data.
            if (!_cryptoNativeApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, null, ref size))
                throw new IxdeTroException(ErrorCodes.CanNotGetMessageParameter, $"Не удалось получить данные о {nameOfForError}", _cryptoNativeApi.GetLastError).LogException(_logger);

            var pvData = new byte[size];

            if (!_cryptoNativeApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, pvData, ref size))
                throw new IxdeTroException(ErrorCodes.CanNotGetMessageParameter, $"Не удалось получить данные о {nameOfForError}", _cryptoNativeApi.GetLastError).LogException(_logger);

            return pvData;
        }
        #endregion

        /// <summary>
        /// Создание структуры информации потока
        /// </summary>
        /// <param name="sourceStreamLength">Длина входного потока байт</param>
        /// <param name="destenyStream">Выходной поток</param>
        public CMSG_STREAM_INFO CreateStreamInfo(long sourceStreamLength, Stream destenyStream = null)
        {
            var randomStreamInfo = new CMSG_STREAM_INFO
            {
                cbContent = (uint)sourceStreamLength,
                pfnStreamOutput = (pvArg, pbDataCallBack, cbData, fFinal) =>
                {
                    // A callback with no data has nothing to write but must still report success
                    // so encoding continues.
                    if (pbDataCallBack.Equals(IntPtr.Zero))
                        return true;

                    if (destenyStream != null)
                    {
                        var buffer = new byte[cbData];
                        Marshal.Copy(pbDataCallBack, buffer, 0, cbData);
                        destenyStream.Write(buffer, 0, cbData);

                        // After the final chunk the stream is dropped, so any later callback
                        // writes nothing.
                        if (fFinal) destenyStream = null;
                    }

                    return true;
                },
                pvArg = IntPtr.Zero
            };
            return randomStreamInfo;
        }

        ///  <summary>
        /// Для декод. данных - поместить последовательную пачку блоков данных из входного потока в CAN API и сделать перекачку.
        /// Пытаемся дешифровать поток небольшими блоками
        ///</summary>
        ///  <param name="cryptMsgHandle">Обработчик сообщения</param>
        ///  <param name="sourceStream">входной поток</param>
        ///  <param name="cancellationToken">Токен отмены операции</param>
        /// <param name="asn1Length">Количество байт (исходного (ASN1)), которые после декодирования из потока необходимо обработать</param>
        public void ProcessAllStreamByCryptMsgUpdate(SafeCryptMsgHandle cryptMsgHandle, Stream sourceStream, CancellationToken cancellationToken, int? asn1Length = null)
        {
            do
            {
                // The token is checked before each block, including the first, so a cancelled
                // token stops before any data is fed.
                CancellationTokenExtensions.Check(cancellationToken, _logger);
            } while (ProcessNextOneBlockOfData(cryptMsgHandle, sourceStream, cancellationToken, asn1Length));
        }
        #endregion

        /// <summary>
        /// Освобождение контекста сертификата
        /// </summary>
        /// <param name="certPtr">Указатель на контекст сертификата</param>
        public void FreeCertContext(IntPtr certPtr)
        {
            // A zero pointer is skipped, so this can be called for a context that was never
            // created.
            if (!certPtr.Equals(IntPtr.Zero))
                _cryptoNativeApi.CertFreeCertificateContext(certPtr);
        }


        #region Специальные функции CryptoPro
        /// <summary>
        /// Получение Enhanced Key Usage из контекста сертификата
        /// </summary>
        /// <param name="pCertInfo">Контекст сертификата</param>
        /// <returns>Строка с поддерживаемыми сертификатом OID'ами</returns>
        public string GetCertEkuInfoByCertContextPtr(IntPtr pCertInfo)
        {
            try
            {
                var result = new StringBuilder();
                // The first call only measures; a size of zero means no usage data, and an empty
                // string is returned.
                if (_cryptoNativeApi.CertGetEnhancedKeyUsage(pCertInfo, 0, IntPtr.Zero, out var size) && size != 0)
                {
                    var enhKeyUsagePtr = Marshal.AllocHGlobal(size);

                    try
                    {
                        if (_cryptoNativeApi.CertGetEnhancedKeyUsage(pCertInfo, 0, enhKeyUsagePtr, out size))
                        {
                            var enhKeyUsage = Marshal.PtrToStructure<CERT_ENHKEY_USAGE>(enhKeyUsagePtr);

                            var ofs = enhKeyUsage.rgpszUsageIdentifier;
                            for (int i = 0; i < enhKeyUsage.cUsageIdentifier; i++)
                            {
                                // Each entry is a pointer to an ANSI OID string, read at offset i
                                // times the pointer size.
                                var iP = Marshal.ReadIntPtr(ofs, i * Marshal.SizeOf(ofs));
                                result.Append(Marshal.PtrToStringAnsi(iP) + "; ");
                            }
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(enhKeyUsagePtr);
                    }
                }

                return result.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Создание и вызов функции действия в цепочке сертификата
        /// </summary>
        /// <param name="certInf">Контекст сертификата для которого делаем действие</param>
        /// <param name="rootCertAction">Функция действия навешивающегося на корневой сертификат</param>
        public unsafe void MakeRootCertAction(IntPtr certInf, Action<IntPtr> rootCertAction)
        {
            ChainContextHandle chainHandler = null;
            try
            {
                var usage = new CERT_ENHKEY_USAGE
                {
                    cUsageIdentifier = 0,
                    rgpszUsageIdentifier = IntPtr.Zero
                };

                var certUsage = new CERT_USAGE_MATCH
                {
                    dwType = 0,
                    Usage = usage
                };

                var chainPara = new CERT_CHAIN_PARA
                {
                    cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_PARA)),
                    RequestedUsage = certUsage
                };

                var currentTime = new FILETIME();
                // The current time is converted to FILETIME form, split into the low and high
                // 32-bit halves.
                var ft = DateTime.Now.ToFileTimeUtc();
                currentTime.dwLowDateTime = (int)(ft & uint.MaxValue);
                currentTime.dwHighDateTime = (int)(ft >> 32);

                var handle = new SafeLocalAllocHandle(Marshal.SizeOf(currentTime));
                using (handle)
                {
                    var ufPtr = handle.DangerousGetHandle();
                    // Revocation is checked from cache only, so the chain build does not go to the
                    // network.
                    if (_cryptoNativeApi.CertGetCertificateChain(IntPtr.Zero, certInf, ufPtr, IntPtr.Zero, ref chainPara, CommonConst.CERT_CHAIN_REVOCATION_CHECK_CACHE_ONLY, IntPtr.Zero, out chainHandler, _tokenLogon))
                    {
                        if (chainHandler.IsInvalid) return;

                        using (chainHandler)
                        {
                            var chain = (CERT_CHAIN_CONTEXTUnsafe*)chainHandler.DangerousGetHandle();
                            var firstSimpleChain = *chain->rgpChain;
                            // The root is the last element of the first simple chain.
                            var rootElement = *(firstSimpleChain->rgpElement + (firstSimpleChain->cElement - 1));

                            // The root context is valid only while the chain handle is open, so
                            // the action must not keep the pointer.
                            rootCertAction(rootElement->pCertContext);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                exception.LogException(_logger);
            }
        }
        #endregion

        #region Проверка окружения
        /// <summary>
        /// Метод проверки окружения, потому что CryptoApi в любых версиях может неадекватно себя вести и кидать ExAcc.
        /// </summary>
        private void CheckEnvironment(CryptAlgorithm algorithm)
        {
            // Only the K1 and K2 algorithms need a minimum provider version; the default algorithm
            // is not checked.
            if (algorithm == CryptAlgorithm.GOST_R_3411_2012256_K1 || algorithm == CryptAlgorithm.GOST_R_3411_2012256_K2)
            {
                var cspVersion = _serviceHelper.GetCspVersion(CspType.Gost_R_3411_2012_256);
                // Versions below 5.0.12000 are rejected, for example 5.0.11999 or 4.x, while 5.1
                // passes whatever its build number.
                if (cspVersion.MajorVer < 5 ||
                    (cspVersion.MajorVer == 5 && cspVersion.MinorVer == 0 && cspVersion.BuildVer < 12000))
                    throw new ObsoleteCryptoVersionException(algorithm);
            }
        }
        #endregion
    }
}
