/*
 * Verifies PKCS#7 signatures and extracts the content embedded in attached signatures. Every
 * verify overload funnels into one of two private routines. Each routine opens the message through
 * the store helper, takes the certificate store embedded in it, and hands both to a
 * CheckSignHelper whose result is returned. Unpacking decodes the message through the native API
 * with stream info that writes the embedded data to an output stream. All paths rethrow
 * cancellation and IxdeTroException unchanged and wrap any other exception in a logged
 * IxdeTroException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.SignOperations
{
    class IxdeTroVerifySignPkcs7 : IIxdeTroVerifySignPkcs7
    {


        #region Поля
        private readonly IElraVo _cryptoNativeApi;
        private readonly IStoreHelper       _storeHelper;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly IX509CertificateFactory _certFactory;
        private readonly ICryptHelper _cryptHelper;
        private readonly ICryptoLoggerAdapter _logger;
        #endregion


        /// <summary>
        /// Only stores the collaborators; nothing is opened until a verify or unpack call.
        /// </summary>
        public IxdeTroVerifySignPkcs7(IElraVo cryptoNativeApi, IStoreHelper storeHelper, IVellaTecTokenLogon tokenLogon, IX509CertificateFactory certFactory, ICryptHelper cryptHelper, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _storeHelper = storeHelper;
            _tokenLogon = tokenLogon;
            _certFactory = certFactory;
            _cryptHelper = cryptHelper;
            _logger = logger;
        }

        public IVerifyResult VerifyAttached(Stream signedContent, Stream unpackContent, CancellationToken cancellationToken = default)
        {
            // Content is null because in an attached signature the signed data is inside the
            // signature stream itself.
            IVerifyResult verResult = CheckSignWithCert(null, signedContent, null, cancellationToken);
            signedContent.Position = 0;//Теперь переулечим тогда его для распаковки
            // Verification runs before unpacking, so the returned result reflects only the
            // signature check, while an unpack failure throws instead of returning.
            UnpackSignedFile(signedContent, unpackContent, cancellationToken);
            return verResult;
        }

        public IVerifyResult VerifyAttached(Stream signedContent, IEnumerable<X509Certificate2Tx> certs = null, CancellationToken cancellationToken = default)
        {
            // Same check as the overload above, but it writes no output and lets the caller supply
            // certificates.
            return CheckSignWithCert(null, signedContent, certs, cancellationToken);
        }

        public IVerifyResult VerifyDetached(Stream signedContent, Stream signature, IEnumerable<X509Certificate2Tx> certs = null, CancellationToken cancellationToken = default)
        {
            // Here the data and the signature arrive as separate streams, so the content argument
            // is not null.
            return CheckSignWithCert(signedContent, signature, certs, cancellationToken);
        }

        public IVerifyResult VerifyDetachedByHash(byte[] hash, Stream sgnContent, CancellationToken cancellationToken = default)
        {
            // The public hash overload supplies no certificates, so the checker runs with
            // CertsForCheck set to null.
            return VerifyDetachedByHash(hash, sgnContent, null, cancellationToken);
        }


        /// <summary>
        /// Проверка откреплённой подписи по хешу подписанных данных
        /// </summary>
        /// <exception cref="IxdeTroException"></exception>
        private IVerifyResult VerifyDetachedByHash(byte[] hash, Stream sgnContent, IEnumerable<X509Certificate2Tx> certs, CancellationToken cancellationToken = default)
        {
            // This check sits outside the try, so its exception is not rewrapped into the generic
            // sign-check error below.
            if (hash.Length == 0)
                throw _logger.LogException(new TxArgumentException(nameof(hash)));

            try
            {
                // The hash is wrapped in a stream so it can take the place of the content in the
                // same loader used for full data.
                using (MemoryStream hashStream = new MemoryStream(hash))
                using (SafeCryptMsgHandle phMsg = _storeHelper.LoadMsgAndGetMsgHandleToDecode(sgnContent, hashStream, cancellationToken,
                    18u, 0u))
                using (StoreHandle hStore = _storeHelper.GetStoreHandleFromMsg(phMsg))
                using (CheckSignHelper checker = new CheckSignHelper(
                    _cryptoNativeApi, hStore, phMsg, _certFactory, _logger))
                {
                    // The certificates must be set before CheckSign is called; this path passes
                    // them through unchanged, including null.
                    checker.CertsForCheck = certs;
                    return checker.CheckSign(cancellationToken);
                }
            }
            catch (CancellationException)
            {
                // Cancellation and the library's own exceptions are rethrown as they are, so they
                // are neither wrapped again nor logged a second time.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Any other failure becomes TX_E_FAILED_CHECK_SIGN with the original message
                // embedded and the original exception kept as the inner exception.
                throw _logger.LogException(new IxdeTroException(exc, ErrorCodes.TX_E_FAILED_CHECK_SIGN, $"Ошибка при проверке подписи [{exc.Message}]"));
            }
        }




        /// <summary>
        /// Проверка ЭЦП
        /// </summary>
        /// <param name="content">данные для проверки</param>
        /// <param name="sgnContent">ЭЦП</param>
        /// <param name="certificates">сертификаты для проверки подписи</param>
        /// <param name="cancellationToken">токен отмены</param>
        /// <returns>результат проверки</returns>
        private IVerifyResult CheckSignWithCert(Stream content, Stream sgnContent, IEnumerable<X509Certificate2Tx> certificates, CancellationToken cancellationToken = default)
        {
            try
            {
                // A null content means an attached signature, and a non-null content means a
                // detached one. The nested usings dispose the checker and store before the message
                // handle they come from.
                using (SafeCryptMsgHandle phMsg = _storeHelper.LoadMsgAndGetMsgHandleToDecode(sgnContent, content,
                    cancellationToken))
                using (StoreHandle hStore = _storeHelper.GetStoreHandleFromMsg(phMsg))
                using (CheckSignHelper checker = new CheckSignHelper(
                    _cryptoNativeApi,
                    hStore,
                    phMsg, _certFactory, _logger))
                {
                    // Same flow as the hash variant, but the loader receives the real content
                    // stream and no extra numeric arguments.
                    checker.CertsForCheck = certificates;
                    return checker.CheckSign(cancellationToken);
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Mirrors the hash path: unexpected errors are logged and surfaced under the same
                // error code.
                throw _logger.LogException(new IxdeTroException(exc, ErrorCodes.TX_E_FAILED_CHECK_SIGN, $"Ошибка при проверке подписи [{exc.Message}]"));
            }
        }



        /// <summary>
        /// Получить данные из подписанного файла (прикреплённой подписи)
        /// Если файл в кодировке BASE64, то сначала нужно выполнить декодирование с использованием SetBase64 метода
        /// Результат будет размещён в unpackData
        /// </summary>
        /// <param name="signData">поток подписанных данных</param>
        /// <param name="unpackData">выходной поток для данных, помещенных в подпись</param>
        /// <param name="cancellationToken">токен отмены</param>
        /// <exception cref="IxdeTroException">Ошибка при открытии сообщения</exception>
        /// <exception cref="TxArgumentException">Потоки signData или UnpackData пустые!</exception>
        public void UnpackSignedFile(Stream signData, Stream unpackData, CancellationToken cancellationToken = default)
        {
            try
            {
                // An empty signature stream is rejected before any native handle is opened.
                if (signData.Length == 0)
                    throw _logger.LogException(new TxArgumentException($"Переданные данные подписи пустые"));

                // The stream info is built from the total input length and the output stream, so
                // decoded content lands in unpackData as the message is updated.
                CMSG_STREAM_INFO pvUnpackStreamInfo = _cryptHelper.CreateStreamInfo(signData.Length, unpackData);
                // Cancellation is checked before the native handle is opened; while the data is
                // fed in, the token is passed on to the update loop.
                cancellationToken.Check(_logger);
                // The message type argument is zero, so the type is not fixed at open time; it is
                // read and checked after the data has been processed.
                using (SafeCryptMsgHandle phMsg = _cryptoNativeApi.CryptMsgOpenToDecode(
                    MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING, 0, 0, IntPtr.Zero, IntPtr.Zero,
                    ref pvUnpackStreamInfo, _tokenLogon))
                {
                    // A failed open is reported with the native last-error code.
                    if (phMsg.IsInvalid)
                        throw _logger.LogException(new OpenMessageException(OpenMessageException.Direction.Open, _cryptoNativeApi.GetLastError));
                    _cryptHelper.ProcessAllStreamByCryptMsgUpdate(phMsg, signData, cancellationToken);

                    // If the update wrote nothing, the message carried no embedded content,
                    // meaning the signature was detached.
                    if (unpackData.Length == 0)
                        throw _logger.LogException(new TxArgumentException("Переданные даннные о подписи не представляют прикрипленную подпись!"));

                    // The type parameter comes back as bytes and is read as a 4-byte integer.
                    // Because this check follows the update, the output stream may already hold
                    // data when it fails.
                    int messageType = BitConverter.ToInt32(_cryptHelper.CryptMsgGetParamSupport(phMsg, CryptMsgParamType.CMSG_TYPE_PARAM, 0, "тип криптографического сообщения"), 0);
                    if (messageType != (int)CryptMsgType.CMSG_SIGNED)
                        throw _logger.LogException(new IxdeTroException(ErrorCodes.TX_E_GET_INFO_ABOUT_SIGNED_FILE, "Нет данных об ЭЦП"));
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Unexpected errors while unpacking use TX_E_GET_INFO_ABOUT_SIGNED_FILE rather
                // than the sign-check code.
                throw _logger.LogException(new IxdeTroException(exc, ErrorCodes.TX_E_GET_INFO_ABOUT_SIGNED_FILE, $"Ошибка при получении информации о подписанном файле [{exc.Message}]"));
            }
        }
    }
}
