/*
 * Decrypts a streamed PKCS#7 enveloped message into an output stream. It walks the message's
 * recipients until one has a certificate in the configured store and a private key it can acquire.
 * Decrypt checks both streams and acquires a verify-only provider context. It then opens the
 * message for streamed decoding, with a callback that writes into decrData. Next it alternates
 * between asking for the recipient at the current index and feeding the next input block through
 * the crypt helper. With a key in hand it issues the decrypt control and pushes the remaining
 * input through the message. Failures become library exceptions, and the last certificate looked
 * up is disposed in the finally block.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Model;
using CommonEnums = NativeLibs.Interfaces.Enums;

namespace IxdeTro.Helper
{
    /// <summary>
    /// Помощник для  расшифровки данных
    /// </summary>
    internal class DecryptPkcsHelper :
        InternalInterfaces.IDecryptPkcsHelper
    {
        /// <summary>
        /// Тип криптопровайдера ГОСТ Р 34.10-2001 (Диффи-Хеллман)
        /// </summary>
        private const int CryptProviderTypeGost2001Dh = 75;

        /// <summary>
        /// Флаги вызова CryptMsgControl
        /// </summary>
        private const uint CryptMsgControlFlags = 2;

        /// <summary>
        /// Управляющий код расшифрования сообщения (CMSG_CTRL_DECRYPT)
        /// </summary>
        private const uint CmsgCtrlDecrypt = 2;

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
        /// Ссылка на адаптер логирования
        /// </summary>
        private readonly ICryptoLoggerAdapter _logger;

        /// <summary>
        /// Хелпер работы с хранилищем
        /// </summary>
        private readonly InternalInterfaces.IStoreHelper _storeHelper;

        /// <summary>
        /// Класс настроек библиотеки CrossCrypto
        /// </summary>
        private readonly ICrossCryptoSettings _settings;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DecryptPkcsHelper(IElraVo cryptoNativeApi,
            InternalInterfaces.ICryptHelper cryptHelper, InternalInterfaces.IStoreHelper storeHelper,
            IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger, ICrossCryptoSettings settings)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _cryptHelper = cryptHelper;
            _storeHelper = storeHelper;
            _tokenLogon = tokenLogon;
            _logger = logger;
            _settings = settings;
        }

        /// <summary>
        /// Расшифрование данных
        /// </summary>
        /// <param name="encrData">Ссылка на данные</param>
        /// <param name="decrData">расшифрованное сообщение</param>
        /// <param name="decryptCertificateInfo">Инфоормация о <see cref="IRecipientInfo"/> для которого
        /// расшифрованы данные</param>
        /// <param name="cancellationToken">токен остановки задачи</param>
        /// <param name="useCertificateParam">параметры поиска сертификата</param>
        public void Decrypt(Stream encrData, Stream decrData,
            out IRecipientInfo decryptCertificateInfo,
            System.Threading.CancellationToken cancellationToken = default,
            ICertFindParam useCertificateParam = null)
        {
            // Holds the certificate found on the latest loop pass. It is disposed at the start of
            // every pass and in the finally block, but outlives the loop so its thumbprint can be
            // logged.
            X509CertificateTx certificateSearchedInStore = null;
            // Recipients are appended in index order, so Last() is always the one just read. The
            // whole list is attached to the not-found exceptions.
            List<IRecipientInfo> recipients = new List<IRecipientInfo>();

            //Получения варианта расположения хранилища пользователя из настроек
            decryptCertificateInfo = null;
            // Uses the configured store location, or CurrentUser when none is set. Every
            // serial-number lookup below searches this one location.
            StoreLocation storeLocationUsed = (StoreLocation)(_settings.StoreLocationDefault.HasValue ?
                (int)_settings.StoreLocationDefault.Value : (int)StoreLocation.CurrentUser);
            try
            {
                #region Проверка входных данных
                // The input must pass a check that includes its length, because encrData.Length
                // sizes the stream info and ends the block loop.
                if (!StreamChecker.CheckStreamForWorkWithLength(encrData))
                {
                    throw LoggerHelper.LogException(new TxArgumentException(nameof(encrData)), _logger);
                }
                if (!StreamChecker.CheckStreamForWork(decrData, true))
                {
                    throw LoggerHelper.LogException(new TxArgumentException(nameof(decrData)), _logger);
                }
                #endregion Проверка входных данных
                //callback - функция для обработки блока данных, для классического
                //способа необходимо создать структуру CMSG_CTRL_DECRYPT_PARA
                CMSG_STREAM_INFO oMsgStreamInfo = _cryptHelper.CreateStreamInfo(encrData.Length, decrData);

                // Checks for cancellation before any native resource is acquired.
                cancellationToken.Check(_logger);
                SafeCryptProvHandle cryptProvHandle = new SafeCryptProvHandle();
                // Asks for a verify-only, silent context of the GOST 2001 DH provider type, so no
                // key container is opened here. If acquisition leaves the handle invalid, zero is
                // passed to the decoder instead.
                _cryptoNativeApi.CryptAcquireContext(ref cryptProvHandle, null, null,
                    CryptProviderTypeGost2001Dh,
                    CryptAcquireContextFlags.VerifyContext | CryptAcquireContextFlags.Silent,
                    _tokenLogon);
                // Opens the message in streaming mode: decoded content reaches decrData through
                // the callback in oMsgStreamInfo rather than being returned.
                SafeCryptMsgHandle msgHandle = _cryptoNativeApi.CryptMsgOpenToDecode(
                    MsgEncodingType.PKCS_7_ASN_ENCODING_GOST_R3411_94, 0, 0,
                    cryptProvHandle.IsInvalid ? IntPtr.Zero : cryptProvHandle.DangerousGetHandle(),
                    IntPtr.Zero, ref oMsgStreamInfo, _tokenLogon);

                //Открытие хранилища сообщения
                if (msgHandle.IsInvalid)
                {
                    throw LoggerHelper.LogException(new OpenMessageException(
                        OpenMessageException.Direction.Decrypt, _cryptoNativeApi.GetLastError), _logger);
                }
                //Заполняем необходимые поля для структуры CMSG_CTRL_DECRYPT_PARA
                using (msgHandle)
                {
                    // Only the key spec and structure size are set here. The loop fills
                    // dwRecipientIndex and hKey when a usable recipient is found.
                    CMSG_CTRL_DECRYPT_PARA decryptParam = new CMSG_CTRL_DECRYPT_PARA
                    {
                        dwKeySpec = (int)CryptKeySpec.AT_KEYEXCHANGE,
                        cbSize = Marshal.SizeOf(typeof(CMSG_CTRL_DECRYPT_PARA))
                    };
                    //генерируем IxdeTroException если не смогли получить алгоритм шифровальщика из сообщения
                    var encryptionAlgorithm = _cryptHelper.TryFindAlgoritmForMessage(msgHandle, encrData, cancellationToken);
                    // The algorithm must be readable before recipients are examined. Its value is
                    // also attached to DecryptException if the decrypt phase fails.
                    if (!encryptionAlgorithm.HasValue)
                    {
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.DecryptCantGetEncryptionAlgorithm,
                            _cryptoNativeApi.GetLastError), _logger);
                    }
                    // offset is the index of the next recipient to query and, on success, becomes
                    // dwRecipientIndex. countRecipients is read lazily once the decoder can supply
                    // it.
                    int offset = 0;
                    int? countRecipients = null;
                    // These two flags decide which exception is thrown when no key is obtained.
                    bool isFoundRecipientsPrivateKeys = false, isExistsUseCertParamInOpenMessage = false;
                    //пробегаем по списку получателей
                    while (true)
                    {
                        // Releases the previous pass's certificate so at most one lookup result is
                        // held at a time.
                        certificateSearchedInStore?.Dispose();
                        certificateSearchedInStore = null;
                        bool isRecipientInfoReceived;
                        try
                        {
                            // The count is fetched only once and must be exactly 4 bytes. It is
                            // read with BitConverter in machine byte order.
                            if (!countRecipients.HasValue)
                            {
                                byte[] countRecipientsData = _cryptHelper.CryptMsgGetParamSupport(msgHandle,
                                    CommonEnums.CryptMsgParamType.CMSG_RECIPIENT_COUNT_PARAM, 0,
                                    "количестве сертификатов получателей сообщения");
                                if (countRecipientsData.Length != 4)
                                {
                                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.InvalidRecipientsCountParamSize,
                                        "Получен недопустимый размер параметра кол-ва получателей сообщения", 0), _logger);
                                }
                                countRecipients = BitConverter.ToInt32(countRecipientsData, 0);
                            }
                            // Asking for the recipient at offset can fail while the streamed
                            // decoder has not parsed that far yet. The catch below treats any
                            // failure as a need for more input, and offset stays unchanged so the
                            // same index is retried.
                            IxdeTro.Helper.Static.CertHelper.ByteArrayToStructureExecAction<CERT_INFO>(
                                _cryptHelper.CryptMsgGetParamSupport(msgHandle,
                                    CommonEnums.CryptMsgParamType.CMSG_RECIPIENT_INFO_PARAM,
                                    offset, " сертификате из зашифрованного документа"),
                                certInfo =>
                                {
                                    recipients.Add(new RecipientInfo(certInfo));
                                });
                            // This is set only when the count and the recipient info were both
                            // obtained without an exception.
                            isRecipientInfoReceived = true;
                        }
                        catch
                        {
                            //сведения о получателе еще не доступны - нужно дочитать следующий блок сообщения
                            isRecipientInfoReceived = false;
                        }

                        // A recipient was read, so its certificate is looked up in the store by
                        // serial number alone.
                        if (isRecipientInfoReceived)
                        {
                            //Нашли сертификат и проверяем наличие контейнера закрытого ключа
                            string serialNumberCert = recipients.Last().SerialNumber;
                            //нашли сертификат и проверяем наличие контейнера закрытого ключа
                            try
                            {
                                // Only storeLocationUsed is searched. A certificate that exists
                                // only in the other location is treated as absent.
                                certificateSearchedInStore = _storeHelper.GetX509Certificate2ByParam(
                                new CertFindParam
                                {
                                    DataToSearch = serialNumberCert,

                                    TypeToSearchBy = CertParams.SerialNumber
                                }, new AdditionalCertParams
                                {
                                    StoreLocation = storeLocationUsed
                                }, null, cancellationToken);
                            }
                            catch (CancellationException)
                            {
                                // Cancellation propagates, while every other lookup error just
                                // means this recipient is skipped.
                                throw;
                            }
                            catch (Exception)
                            {
                                //в данном случае ошибка поиска говорит об отсутствии сертификата
                                //нужно попробовать другой сертификат
                                //Так может быть если поиск мы начинали из хранилища пользователя, а сообщение направлено в корневое хранилище
                                //и наоборот.
                            }
                            // A certificate with a valid handle counts as found even if it later
                            // fails the filter or its private key cannot be acquired.
                            if (certificateSearchedInStore != null && !certificateSearchedInStore.InnerHandle.IsInvalid)
                            {
                                isFoundRecipientsPrivateKeys = true;
                                // With no filter, any found certificate qualifies. With a filter,
                                // only a certificate that matches useCertificateParam is tried.
                                if (useCertificateParam == null ||
                                certificateSearchedInStore.IsEqualToCertFindParam(useCertificateParam))
                                {
                                    isExistsUseCertParamInOpenMessage = true;
                                    //Получаем закрытый ключ сертификата, который будем использовать
                                    cancellationToken.Check(_logger);
                                    // If the private key cannot be acquired, the loop moves on to
                                    // the next recipient instead of failing.
                                    if (_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
                                        certificateSearchedInStore.Handle,
                                        CryptAcquireCertificatePrivateKeyFlags.CryptAcquireCacheFlag
                                        | CryptAcquireCertificatePrivateKeyFlags.CryptAcquireCompareKeyFlag,
                                        IntPtr.Zero, out var hCryptProvOrNCryptKey, out var pdwKeySpec,
                                        out var pfCallerFreeProvOrNCryptKey, _tokenLogon))
                                    {
                                        // The break keeps this certificate in
                                        // certificateSearchedInStore, and decryptCertificateInfo
                                        // points at the matching recipient.
                                        decryptParam.dwRecipientIndex = offset;
                                        decryptParam.hKey = new SafeCryptProvHandle(hCryptProvOrNCryptKey, false);
                                        decryptCertificateInfo = recipients.Last();
                                        break;
                                    }
                                }
                            }

                            // offset advances only after a recipient was actually read, whether or
                            // not its key was usable.
                            ++offset;
                        }
                        //Если у нас несколько сертификатов шифрования, то выволняем обновления CryptMsgUpdate
                        if (encrData.Position != encrData.Length && _cryptHelper.ProcessNextOneBlockOfData(msgHandle, encrData,
                            cancellationToken))
                        {
                            // More input was fed to the decoder, so the loop retries the same or
                            // the next recipient index.
                            continue;
                        }
                        //данные потока закончились - перебираем оставшихся получателей
                        if (isRecipientInfoReceived && offset < countRecipients)
                        {
                            // Input is exhausted but indexes remain, so recipients are still
                            // queried. If the last query failed, or the count was never read, the
                            // comparison is false and the loop stops.
                            continue;
                        }
                        // No input is left and there are no more recipients to try, so the search
                        // ends with or without a key.
                        break;
                    }
                    //сертификат не был найден - возможно из подходящих сертификатов отсутствуют закрытые ключи
                    if (decryptParam.hKey == null || decryptParam.hKey.IsInvalid)
                    {
                        //нет closeException - выдаем closeException - соответствующие этому случаю
                        if (!isFoundRecipientsPrivateKeys)
                        {
                            // Picks the exception for the failure. No recipient certificate found
                            // in the store gives CertsNotFoundException. Certificates found but
                            // none matching the filter gives MessageDoesntContainsCertException.
                            // Otherwise a matching certificate's private key could not be
                            // acquired, which gives PrivateKeysNotFoundException.
                            throw LoggerHelper.LogExceptionPrivateKeys(new CertsNotFoundException(_cryptoNativeApi.GetLastError,
                               recipients), _logger);
                        }
                        else if (useCertificateParam != null && !isExistsUseCertParamInOpenMessage)
                        {
                            throw LoggerHelper.LogExceptionPrivateKeys(new MessageDoesntContainsCertException(_cryptoNativeApi.GetLastError,
                              recipients), _logger);
                        }
                        else
                        {
                            throw LoggerHelper.LogExceptionPrivateKeys(new PrivateKeysNotFoundException(_cryptoNativeApi.GetLastError,
                              recipients), _logger);
                        }
                    }
                    _logger.LogInformation("Расшифровка данных");
                    // This is the certificate whose key was acquired, since the loop broke
                    // immediately after setting hKey.
                    _logger.LogInformation("Отпечаток сертификата: " + certificateSearchedInStore.Thumbprint);
                    //Расшифровка
                    //begin расшифровывания сообщения
                    try
                    {
                        // The key handle is disposed once the decrypt control and the remaining
                        // stream processing finish or fail.
                        using (decryptParam.hKey)
                        {
                            // The decrypt control must come before the rest of the input is
                            // processed. Decoded bytes then arrive in decrData through the stream
                            // callback.
                            if (!_cryptoNativeApi.CryptMsgControl(msgHandle,
                             CryptMsgControlFlags,
                             CmsgCtrlDecrypt, ref decryptParam))
                            {
                                throw LoggerHelper.LogException(new IxdeTroException(
                                            ErrorCodes.NoCanDecryptData, "Не удалось расшифровать сообщение",
                                           _cryptoNativeApi.GetLastError), _logger);
                            }
                            // Feeds every remaining block of encrData into the message so the
                            // callback receives all of the plaintext.
                            _cryptHelper.ProcessAllStreamByCryptMsgUpdate(msgHandle,
                                encrData, cancellationToken);
                        }
                    }
                    catch (CancellationException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any non-cancellation failure in this phase, including the
                        // IxdeTroException thrown just above, is wrapped together with the chosen
                        // recipient and the message algorithm.
                        throw new DecryptException(ex, decryptCertificateInfo,
                            encryptionAlgorithm.Value);
                    }
                }
            }
            catch (CancellationException)
            {
                // Cancellation is rethrown unchanged.
                throw;
            }
            catch (IxdeTroException)
            {
                // Library exceptions, already logged where they were thrown, pass through without
                // being wrapped again.
                throw;
            }
            catch (Exception exc)
            {
                // Any other exception is logged and wrapped with NoCanDecryptData, with its
                // message embedded in the text.
                throw LoggerHelper.LogException(new IxdeTroException(exc,
                    ErrorCodes.NoCanDecryptData, $"Ошибка дешифровки данных [{exc.Message}]",
                   0), _logger);
            }
            finally
            {
                // Disposes the last looked-up certificate on every exit path, including after a
                // successful decrypt.
                if (certificateSearchedInStore != null)
                {
                    certificateSearchedInStore.Dispose();
                }
            }
        }
    }
}
