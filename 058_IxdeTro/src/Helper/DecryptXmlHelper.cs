/*
 * Decrypts XML-encryption payloads whose session key arrives as encrypted key data. Both
 * DecryptXml overloads unpack that data with GetKeyBlobsFromEncrypted, using a HeapBlockRetainer
 * that lives for the whole call. AcquireSessionKey derives a session key from the recipient
 * certificate's private key and the sender's public key. DecryptStreamWithSessionKey then reads
 * the IV from the start of the stream and decrypts the rest into destination. The collection
 * overload tries certificates in order until one yields a session key, while the
 * single-certificate overload lets every failure propagate.
 */
using CommonEnums = NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Handles;
using System.Runtime.InteropServices;
using System;
using System.IO;
using IxdeTro.Interface.Exceptions;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Enums;
using IxdeTro.Interface;
using IxdeTro.Extensions;
using System.Threading;
using IxdeTro.SignHashHelper;
using IxdeTro.Interface.Base;
using System.Collections.Generic;
using IxdeTro.Interface.Data.InternalAbstract;

namespace IxdeTro.Helper
{
    /// <summary>
    /// Помощник для  расшифровки данных
    /// </summary>
    internal partial class DecryptXmlHelper :
        InternalInterfaces.IDecryptXmlHelper
    {
        /// <summary>
        /// Ссылка интерфейсы Native методов
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;

        /// <summary>
        ///  Ссылка на хелпер работы с криптографией
        /// </summary>
        private readonly InternalInterfaces.ICryptHelper _cryptHelper;

        /// <summary>
        /// Ссылка на объект авторизации доступа к аппаратному устройству носителя закрытого ключа
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;

        /// <summary>
        /// Адаптер логирования
        /// </summary>
        private readonly ICryptoLoggerAdapter _logger;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DecryptXmlHelper(IElraVo cryptoNativeApi,
            InternalInterfaces.ICryptHelper cryptHelper, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _cryptHelper = cryptHelper;
            _tokenLogon = tokenLogon;
            _logger = logger;
        }

        /// <summary>
        /// Дешифрование XML
        /// </summary>
        /// <param name="bEncryptedKey">Данные ключа в закодированном в Base64 виде</param>
        /// <param name="encryptedData">Данные для расшифровки</param>
        /// <param name="destination">Расшифрованные данные</param>
        /// <param name="certEncrypts">Коллекция сертификатов, которыми шифровалось сообщение</param>
        /// <param name="cancellationToken">токен отмены операции</param>
        public void DecryptXml(byte[] bEncryptedKey, Stream encryptedData, Stream destination,
            IEnumerable<X509Certificate2Tx> certEncrypts, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // The retainer is handed to GetKeyBlobsFromEncrypted and disposed at the end of this
            // block, so pSenderPublicKeyInfo is used only inside it.
            using (HeapBlockRetainer heapBlockRetainer = new HeapBlockRetainer())
            {
                // The key data is unpacked once and reused for every candidate certificate.
                var (keyBlob, pSenderPublicKeyInfo) = GetKeyBlobsFromEncrypted(bEncryptedKey, heapBlockRetainer);
                foreach (var CertData in certEncrypts)
                {
                    // The certificate check runs outside the try, so a certificate that fails it
                    // ends the whole call rather than being skipped.
                    CertData.CheckCertificate("сертификат из списка certEncrypts", _logger);
                    SafeKeyHandle hSessionKeyHandle;
                    try
                    {
                        // Any failure to derive a session key skips to the next certificate, while
                        // cancellation propagates.
                        hSessionKeyHandle = AcquireSessionKey(CertData, pSenderPublicKeyInfo, keyBlob,
                            cancellationToken);
                    }
                    catch (CancellationException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        //если не получилось расшифровать текущий сертификатом, то 
                        //переходим к следующему
                        continue;
                    }
                    _logger.LogInformation("Расшифровка файла");
                    _logger.LogInformation("Отпечаток сертификата: " + CertData.Thumbprint);
                    //если доступен расшифровываем данные
                    using (hSessionKeyHandle)
                    {
                        // Only the first certificate that yields a session key is used. A failure
                        // while decrypting the stream is not retried with other certificates,
                        // because the stream has already been read. If the collection is empty or
                        // every certificate fails, XmlDecryptException is thrown after the loop.
                        DecryptStreamWithSessionKey(encryptedData, destination, hSessionKeyHandle,
                            cancellationToken);
                        //раз функция прошла успешно, то выходим
                        return;
                    }
                }
                //не нашли закрытого ключа и не инициализировали провайдер
                throw LoggerHelper.LogException(new XmlDecryptException(ErrorCodes.CantFindPrivateKeyOrInitProvider,
                    "Не найден закрытый ключ и не инициализирован провайдер", _cryptoNativeApi.GetLastError), _logger);
            }
        }

        /// <summary>
        /// Дешифрование XML
        /// </summary>
        /// <param name="bEncryptedKey">Данные ключа в закодированном в Base64 виде</param>
        /// <param name="encryptedData">Данные для расшифровки</param>
        /// <param name="destination">Расшифрованные данные</param>
        /// <param name="certToDecrypt">Сертификат, которым будем дешифровать</param>
        /// <param name="cancellationToken">токен отмены операции</param>
        public void DecryptXml(byte[] bEncryptedKey, Stream encryptedData, Stream destination,
            X509Certificate2Tx certToDecrypt, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // This overload has no fallback, so a missing private key or a key-derivation error
            // reaches the caller directly. The thumbprint is logged before any work starts.
            _logger.LogInformation("Расшифровка файла");
            _logger.LogInformation("Отпечаток сертификата: " + certToDecrypt.Thumbprint);
            using (HeapBlockRetainer heapBlockRetainer = new HeapBlockRetainer())
            {
                // Unpacks the key blob and the sender public key pointer, both valid only while
                // heapBlockRetainer is alive.
                var (keyBlob, pSenderPublicKeyInfo) = GetKeyBlobsFromEncrypted(bEncryptedKey, heapBlockRetainer);
                // The returned session key is owned here and released after decryption.
                using (SafeKeyHandle hSessionKeyHandle = AcquireSessionKey(certToDecrypt, pSenderPublicKeyInfo,
                    keyBlob, cancellationToken))
                {
                    DecryptStreamWithSessionKey(encryptedData, destination, hSessionKeyHandle,
                        cancellationToken);
                }
            }
        }

        /// <summary>
        /// Расшифровка потока с сессионным ключом
        /// </summary>
        /// <param name="encryptedData">зашифрованный поток</param>
        /// <param name="destination">куда скопировать сырые данные</param>
        /// <param name="hSessionKeyHandle">сессионный ключ</param>
        /// <param name="cancellationToken">токен отмены задачи</param>
        private void DecryptStreamWithSessionKey(Stream encryptedData, Stream destination,
            SafeKeyHandle hSessionKeyHandle,
            CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            //получаем размер блока
            int blockSize = BitConverter.ToInt32(_cryptHelper.CryptGetKeyParamSupport(hSessionKeyHandle,
                CommonEnums.CryptGetKeyParamFlags.KP_BLOCKLEN, 0, "размера блока"), 0);
            // KP_BLOCKLEN is reported in bits, and the shift converts it to bytes, so 64 bits
            // gives an 8-byte IV.
            blockSize >>= 3;// division by 8
            //читаем первый блок encryptedData для извлечения IV
            byte[] iv = new byte[blockSize];
            // The first block of the stream is the IV. A short read throws, and otherwise the
            // stream is left at the start of the ciphertext.
            if (encryptedData.Read(iv, 0, iv.Length) != blockSize)
            {
                throw LoggerHelper.LogException(new XmlDecryptException(ErrorCodes.NoCanDecryptData,
                    "Не удалось прочитать данные из потока",
                                _cryptoNativeApi.GetLastError), _logger);
            }
            // The IV must be set on the session key before any data is decrypted.
            _cryptHelper.CryptSetKeyParamSupport(hSessionKeyHandle, CommonEnums.CryptGetKeyParamFlags.KP_IV,
                iv, 0, "вектор инициализации");
            //расшифровыванием данные
            _cryptHelper.CryptDecryptProcessForStream(hSessionKeyHandle, encryptedData,
                destination, cancellationToken);
        }

        /// <summary>
        /// Открытия сессионного ключа
        /// </summary>
        /// <param name="CertData">сертификат для расшифрования данных</param>
        /// <param name="pSenderPublicKeyInfo">указатель на CERT_PUBLIC_KEY_INFO_64 отправителя</param>
        /// <param name="objSimpleBlob">Ключ декодирования данных</param>
        /// <param name="cancellationToken">токен отмены задачи</param>
        /// <returns>сессионный ключ</returns>
        private SafeKeyHandle AcquireSessionKey(X509Certificate2Tx CertData, IntPtr pSenderPublicKeyInfo,
            CRYPT_SIMPLEBLOB objSimpleBlob, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            //контекст провайдера
            IntPtr hProvSender;
            SafeCryptProvHandle safeHProvRecepient;
            // Checks for cancellation before the private key is looked up.
            CancellationTokenExtensions.Check(cancellationToken, _logger);
            //находим закрытый ключ по сертификату получателя
            if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(CertData.InnerHandle as SafeCertContextHandle,
                 CryptAcquireCertificatePrivateKeyFlags.CryptAcquireCacheFlag | CryptAcquireCertificatePrivateKeyFlags.CryptAcquireCompareKeyFlag,
                 IntPtr.Zero, out hProvSender, out var pdwKeySpec, out var pfNameCryptFree, _tokenLogon))
            {
                //ошибка поиск закрытого ключа - "Cannot acquire SenderPrivateKey "
                throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError),
                        _logger);
            }
            // Wraps the acquired provider handle so the finally block can dispose it on every exit
            // path.
            safeHProvRecepient = new SafeCryptProvHandle(hProvSender, false);

            // Derivation order: recipient exchange key, then the sender public key imported and
            // re-exported as a blob, then the agreement key, then the session key unwrapped from
            // the simple blob.
            try
            {
                //необходимо получить первоначальный обменный ключ отправителя
                //он же понадобится для создания сессионного ключа
                if (!_cryptoNativeApi.CryptGetUserKey(safeHProvRecepient, CryptKeySpec.AT_KEYEXCHANGE, out var hExKeyRecepient))
                {
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CantGetKeyExchangeKey,
                        "Не удалось получить ключ AT_KEYEXCHANGE отправителя",
                                _cryptoNativeApi.GetLastError), _logger);
                }
                using (hExKeyRecepient)
                {
                    SafeKeyHandle safeHKey = new SafeKeyHandle();
                    // The sender's public key info is imported into the recipient's provider only
                    // so it can be exported as a public-key blob for the next import.
                    if (!_cryptoNativeApi.CryptImportPublicKeyInfo(safeHProvRecepient, MsgEncodingType.PKCS_7_ASN_ENCODING_GOST_R3411_94,
                        pSenderPublicKeyInfo, ref safeHKey))
                    {
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CantImportPublicRecipientKey,
                            "Не удалось импортировать открытый ключ получателя",
                                _cryptoNativeApi.GetLastError), _logger);
                    }
                    using (safeHKey)
                    {
                        // Exports with no wrapping key, giving a plain public-key blob.
                        byte[] senderPublicKeyBlob = _cryptHelper.CryptExportKeySupport(safeHKey, SafeKeyHandle.InvalidHandle,
                            CommonEnums.Enums.CryptExportKeyBlobType.PublickeyBlob, CommonEnums.Enums.CryptExportKeyTypes.None,
                             "открытый ключ отправителя");

                        //аппоиинтмент ключ согласование
                        if (!_cryptoNativeApi.CryptImportKey(safeHProvRecepient, senderPublicKeyBlob, senderPublicKeyBlob.Length,
                            hExKeyRecepient, 0, out var hAgrKey))
                        {
                            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CantGetKeyExchangeKey,
                                "Не удалось получить ключ обмена (ключ согласования)",
                                    _cryptoNativeApi.GetLastError), _logger);
                        }
                        using (hAgrKey)
                        {
                            // The agreement key's KP_ALGID is set before the simple blob is
                            // imported, so the unwrap below runs with that algorithm.
                            CancellationTokenExtensions.Check(cancellationToken, _logger);
                            //алгоритм экспорта ключа
                            _cryptHelper.CryptSetKeyParamSupport(hAgrKey, CommonEnums.CryptGetKeyParamFlags.KP_ALGID,
                                BitConverter.GetBytes(26143), 0, "режим блочного шифрования");

                            //structureToPtr
                            using (SafeLocalAllocHandle intPtrCryptSimpleBlobSafeLocal =
                                new SafeLocalAllocHandle(Marshal.SizeOf(objSimpleBlob)))
                            {
                                //Структура в неуправляемую область
                                Marshal.StructureToPtr(objSimpleBlob, intPtrCryptSimpleBlobSafeLocal.DangerousGetHandle(), false);
                                //creating byte array!
                                byte[] bKeyBlob = new byte[Marshal.SizeOf(objSimpleBlob)];
                                // Marshals the CRYPT_SIMPLEBLOB structure through unmanaged
                                // memory, so the byte array has exactly the native layout and size
                                // that CryptImportKey expects.
                                Marshal.Copy(intPtrCryptSimpleBlobSafeLocal.DangerousGetHandle(), bKeyBlob, 0, bKeyBlob.Length);

                                // Unwraps the session key from the simple blob using the agreement
                                // key.
                                if (!_cryptoNativeApi.CryptImportKey(safeHProvRecepient, bKeyBlob, bKeyBlob.Length,
                                            hAgrKey, 0, out var hSessionKeyHandle))
                                {
                                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CantGetSessionKey,
                                        "Не удалось получить сессионный ключ",
                                                _cryptoNativeApi.GetLastError), _logger);
                                }
                                // The mode and padding are set on the session key before it is
                                // handed back, each value passed as a 4-byte integer.
                                using (hSessionKeyHandle)
                                {
                                    //Режим шифрофования блочный
                                    _cryptHelper.CryptSetKeyParamSupport(hSessionKeyHandle,
                                        CommonEnums.CryptGetKeyParamFlags.KP_MODE, BitConverter.GetBytes(1), 0,
                                        "режима шифрования");
                                    //Режим дополнения блока
                                    _cryptHelper.CryptSetKeyParamSupport(hSessionKeyHandle,
                                        CommonEnums.CryptGetKeyParamFlags.KP_PADDING, BitConverter.GetBytes(4), 0,
                                        "установки паддинга шифрования");
                                    // Hands ownership to the caller: the raw handle goes into a
                                    // new SafeKeyHandle, and the original is marked invalid so the
                                    // using block does not release the key being returned.
                                    var hSessionKeyHandleResult = new SafeKeyHandle(hSessionKeyHandle.DangerousGetHandle());
                                    hSessionKeyHandle.SetHandleAsInvalid();
                                    return hSessionKeyHandleResult;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the recipient provider handle on every exit path, including after the
                // session key has been returned.
                safeHProvRecepient?.Dispose();
            }
        }
    }
}
