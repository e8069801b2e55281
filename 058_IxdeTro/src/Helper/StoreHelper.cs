/*
 * Finds, enumerates and decodes certificates through a native certificate and message API wrapper.
 * A lookup by thumbprint goes straight to UnsafeFindCertInStore. Any other lookup, and every full
 * listing, opens a system store through StoreHandler or StoreHandlerFunc and walks it with
 * CertEnumCertificatesInStore. Each certificate it finds is wrapped by the certificate factory,
 * filtered by an optional validator, and then either returned as the first match or handed to a
 * callback. Signed messages are fed through a decode handle, with one retry as Base64 text when
 * the message type is rejected. A read-only store opened over the message then yields its embedded
 * certificates. Failures are logged and rethrown as IxdeTroException, and CancellationException
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;
using HashAlgId = IxdeTro.Interface.Enums.HashAlgId;
using CertParams = IxdeTro.Interface.Enums.CertParams;

namespace IxdeTro.Helper
{
    internal class StoreHelper : IStoreHelper
    {
        /// <summary>
        /// Native API wrapper used for every store, enumeration, context and message call, and as
        /// the source of GetLastError codes in thrown exceptions.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;
        private readonly ICryptHelper _cryptHelper;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly IX509CertificateFactory _certFactory;
        private readonly ICryptoLoggerAdapter _logger;

        public StoreHelper(IElraVo cryptoNativeApi, ICryptHelper cryptoHelper,
            IVellaTecTokenLogon tokenLogon, IX509CertificateFactory certFactory, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _cryptHelper = cryptoHelper;
            _tokenLogon = tokenLogon;
            _certFactory = certFactory;
            _logger = logger;
        }

        /// <summary>
        /// Returns one certificate matching certFindParam from the named store, or throws. Every
        /// exception except CancellationException is wrapped again with CAPI_CertNotFound,
        /// including the not-found and validation exceptions thrown inside. Callers therefore
        /// receive the original exception as the inner exception.
        /// </summary>
        public X509CertificateTx GetX509Certificate2ByParam(ICertFindParam certFindParam,
            AdditionalCertParams additionalCertParams, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default)
        {
            try
            {
                if (certFindParam.TypeToSearchBy == CertParams.Thumb)
                {
                    var cert = UnsafeFindCertInStore.GetCertFromStoreByString(additionalCertParams.StoreLocation,
                        additionalCertParams.NameOfStorage, CertFindTypeByString.Thumb, certFindParam.DataToSearch, _certFactory, _logger);
                    _logger.LogTrace($"Получили сертификат {cert.Thumbprint}"); 
                    // With no validator the thumbprint hit is returned as is; a failed validation
                    // disposes it and throws with the validator's message.
                    if (validator == null || validator.TryValidate(cert, out string validationError))
                        return cert;
                    cert.Dispose();
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CAPI_CertNotFound, "Ошибка при проверке найденного по отпечатку сертификата: " + validationError, _cryptoNativeApi.GetLastError), _logger);
                }
                return StoreHandlerFunc(additionalCertParams.StoreLocation, additionalCertParams.NameOfStorage , store =>
                {
                    // Enumeration cursor: each call receives the previous context pointer and
                    // returns the next one, and zero marks the end of the store.
                    var pBeginCert = IntPtr.Zero;
                    try
                    {
                        while (true)
                        {
                            // Checked before every step, so a long scan can be stopped between two
                            // certificates.
                            cancellationToken.Check(_logger);
                            pBeginCert = _cryptoNativeApi.CertEnumCertificatesInStore(store.DangerousGetHandle(), pBeginCert);
                            if (pBeginCert.Equals(IntPtr.Zero))
                                break;
                            // A duplicate is wrapped so the returned certificate holds its own
                            // context, independent of the cursor that the next enumeration call
                            // moves past.
                            var cert = _certFactory.Create(_cryptoNativeApi.CertDuplicateCertificateContext(pBeginCert));
                            _logger.LogTrace($"Получили сертификат {cert.Thumbprint}"); 
                            // Validation runs before matching, so a matching but invalid
                            // certificate is skipped and the scan keeps looking for a later match.
                            if (validator != null && !validator.TryValidate(cert, out string validationError))
                            {
                                cert.Dispose();
                                continue;
                            }
                            if (cert.IsEqualToCertFindParam(certFindParam))
                            {
                                // The cursor is freed here and zeroed, so the finally block does
                                // not free it a second time.
                                _cryptoNativeApi.CertFreeCertificateContext(pBeginCert);
                                pBeginCert = IntPtr.Zero;
                                return cert;
                            }
                            cert.Dispose();
                        }
                    }
                    finally
                    {
                        // The cursor is non-zero here only when the loop is left by an exception;
                        // a normal end of enumeration leaves it zero.
                        if (!pBeginCert.Equals(IntPtr.Zero))
                            _cryptoNativeApi.CertFreeCertificateContext(pBeginCert);
                    }
                    // Reached only after the whole store was scanned without a match; the outer
                    // catch wraps this exception again.
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CAPI_CertNotFound,
                        "Сертификат не был найден в представленном хранилище",
                        _cryptoNativeApi.GetLastError), _logger);
                });
            }
            catch (CancellationException) { throw; }
            catch (Exception e)
            {
                // The original exception becomes the inner exception and its message is reused,
                // with 0 passed as the crypto error code.
                throw LoggerHelper.LogException(new IxdeTroException(e, ErrorCodes.CAPI_CertNotFound, e.Message, 0), _logger);
            }
        }

        /// <summary>
        /// Creates the certificate from its encoded bytes through the crypt helper; an invalid
        /// context handle throws CRYPT_BadData with the native last error.
        /// </summary>
        public X509CertificateTx GetX509Certificate2(byte[] byteArray)
        {
            var safeCertificateContextHandle = _cryptHelper.CreateCertFromByteArray(byteArray);
            if (safeCertificateContextHandle.IsInvalid)
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CRYPT_BadData,
                    "Не удалось создать объект сертификата из данных", _cryptoNativeApi.GetLastError), _logger);
            return _certFactory.Create(safeCertificateContextHandle);
        }

        public X509CertificateTx GetX509Certificate2(string base64str)
        {
            // PEM input is split on '\n' and each line trimmed, which also removes '\r'. The first
            // line (the BEGIN marker) and the last line are dropped and the rest is joined. For
            // example, lines "-----BEGIN…", "AAA", "BBB", "-----END…" give "AAABBB".
            if (base64str.StartsWith("-----BEGIN CERTIFICATE-----"))
            {
                var base64StrData = base64str.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim()).Skip(1);
                var baseStr = base64StrData.Take(base64StrData.Count() - 1);
                base64str = string.Join("", baseStr);
            }
            // Any other input must already be plain Base64; otherwise Convert.FromBase64String
            // throws FormatException.
            return GetX509Certificate2(Convert.FromBase64String(base64str));
        }
        
        
        /// <summary>
        /// Opens the named system store and passes every certificate that passes validation to
        /// certAction. The store is closed once StoreHandler returns.
        /// </summary>
        public void MakeIteratorX509CertByCert(AdditionalCertParams additionalCertParams, Action<X509CertificateTx> certAction, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default)
        {
            try
            {
                StoreHandler(additionalCertParams.StoreLocation, additionalCertParams.NameOfStorage, store =>
                {
                    MakeIteratorX509CertByStore(certAction, store, validator, cancellationToken);
                });
            }
            catch (CancellationException) { throw; }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(new IxdeTroException(e, ErrorCodes.CAPI_CertNotFound, e.Message, 0), _logger);
            }
        }
        
        /// <summary>
        /// Walks a store the caller already opened and still owns. Certificates rejected by the
        /// validator are disposed here; accepted ones are passed on undisposed, so certAction takes
        /// ownership of them.
        /// </summary>
        public void MakeIteratorX509CertByStore(Action<X509CertificateTx> certAction, StoreHandle storeHandle, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default)
        {
            
            var pBeginCert = IntPtr.Zero;
            try
            {
                while (true)
                {
                    // Cancellation is checked once per certificate, before advancing the cursor.
                    cancellationToken.Check(_logger);
                    pBeginCert = _cryptoNativeApi.CertEnumCertificatesInStore(storeHandle.DangerousGetHandle(), pBeginCert);
                    if (pBeginCert.Equals(IntPtr.Zero))
                        break;
                    var cert = _certFactory.Create(_cryptoNativeApi.CertDuplicateCertificateContext(pBeginCert));
                    _logger.LogTrace($"Получили сертификат {cert.Thumbprint}");
                    if (validator != null && !validator.TryValidate(cert, out string validationError))
                    {
                        cert.Dispose();
                        continue;
                    }
                    certAction.Invoke(cert);
                }
            }

            catch (CancellationException) { throw; }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(new IxdeTroException(e, ErrorCodes.CAPI_CertNotFound, e.Message, 0), _logger);
            }
            finally
            {
                // Frees the cursor only when an exception, such as a throwing certAction,
                // interrupts the walk.
                if (!pBeginCert.Equals(IntPtr.Zero))
                    _cryptoNativeApi.CertFreeCertificateContext(pBeginCert);
            }
        }
        
        /// <summary>
        /// Opens a system store by location and name, runs storeAction on it, and closes it when
        /// the action returns or throws. A zero handle from CertOpenStore throws
        /// OpenCertStoreException with the native error.
        /// </summary>
        public void StoreHandler(StoreLocation storeLocation, string nameOfStore, Action<StoreHandle> storeAction)
        {
            var store = _cryptoNativeApi.CertOpenStore(
                VellaTecConstants.CERT_STORE_PROV_SYSTEM,
                0,
                IntPtr.Zero,
                UnsafeFindCertInStore.GetStoreLocationFlags(storeLocation),
                nameOfStore);

            if (store.Equals(IntPtr.Zero))
                throw LoggerHelper.LogException(new OpenCertStoreException(_cryptoNativeApi.GetLastError),_logger);

            // The using declaration disposes the handle at method exit, after the action, so the
            // action must not keep the handle beyond this call.
            using var storeHandle = new StoreHandle(store);
            storeAction.Invoke(storeHandle);
        }
        /// <summary>
        /// Same flow as StoreHandler, but returns the action's result. The store is closed before
        /// the caller receives that result.
        /// </summary>
        public TResult StoreHandlerFunc<TResult>(StoreLocation storeLocation, string nameOfStore, Func<StoreHandle, TResult> storeAction)
        {
            var store = _cryptoNativeApi.CertOpenStore(
                VellaTecConstants.CERT_STORE_PROV_SYSTEM,
                0,
                IntPtr.Zero,
                UnsafeFindCertInStore.GetStoreLocationFlags(storeLocation),
                nameOfStore);

            if (store.Equals(IntPtr.Zero))
                throw LoggerHelper.LogException(new OpenCertStoreException(_cryptoNativeApi.GetLastError),_logger);

            using var storeHandle = new StoreHandle(store);
            return storeAction.Invoke(storeHandle);
        }

        /// <summary>
        /// Decodes a signed message and returns the embedded certificates that pass validation. The
        /// list is filled completely before the message and store handles are released, and the
        /// caller owns the returned certificates.
        /// </summary>
        public IEnumerable<X509Certificate2Tx> GetCertsInfoFromStoreMsg(Stream msg, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default)
        {
             var storedCerts = new List<X509Certificate2Tx>();
            using var hMsg =
                LoadMsgAndGetMsgHandleToDecode(msg, cancellationToken: cancellationToken);

            // Declared after hMsg, so C# disposes the store before the message handle it was
            // opened over.
            using var hStore = GetStoreHandleFromMsg(hMsg);
            MakeIteratorX509CertByStore(cert => storedCerts.Add(cert), hStore, validator, cancellationToken);
            return storedCerts;
        }
        
        /// <summary>
        /// Opens a decode handle and feeds the message into it. On InvalidMessageTypeException, the
        /// stream is read again as Base64 text and decoded once more. If that retry fails, its
        /// error is logged and the original InvalidMessageTypeException is rethrown.
        /// </summary>
        public SafeCryptMsgHandle LoadMsgAndGetMsgHandleToDecode(Stream sign, Stream content = null, CancellationToken cancellationToken = default, uint dwMsgType = 0, uint dwFlags = 0)
        {
            try
            {
                return LoadMsgAndGetMsgHandleToDecodeInternal(sign, content, cancellationToken, dwMsgType, dwFlags);
            } 
            catch(InvalidMessageTypeException)
            {
                try
                {
                    // The first attempt consumed the stream, so sign must be seekable for the
                    // retry.
                    sign.Position = 0;
                    // Disposing the reader also closes sign, so the caller's stream cannot be used
                    // after a retry.
                    using var sr = new StreamReader(sign);
                    var newStrm = new MemoryStream(Convert.FromBase64String(sr.ReadToEnd()));
                    return LoadMsgAndGetMsgHandleToDecodeInternal(newStrm, content, cancellationToken, dwMsgType, dwFlags);
                }
                catch (Exception e)
                {
                    LoggerHelper.LogException(e, _logger);
                }
                throw;
            }
        }

        /// <summary>
        /// Chooses between streaming and whole-message decoding. Streaming is used when sign
        /// exceeds 32 * 1024 = 32768 bytes or when detached content is present. For example, a
        /// 40000-byte signature with no content is streamed, while a 1000-byte one is decoded in
        /// one piece.
        /// </summary>
        private SafeCryptMsgHandle LoadMsgAndGetMsgHandleToDecodeInternal(Stream sign, Stream content = null, CancellationToken cancellationToken = default, uint dwMsgType = 0, uint dwFlags = 0)
        {
            // A null or empty content stream both mean no detached content, so the bare-content
            // flag stays 0.
            var dwBareContentFlag = content != null && content.Length != 0 ? VellaTecConstants.CMSG_BARE_CONTENT_FLAG : 0;
            dwFlags |= (uint)dwBareContentFlag;
            SafeCryptMsgHandleWithStream hMsg = null;
            using var memoryStreamStreamBuffer = new MemoryStream();
            cancellationToken.Check(_logger);
            if (sign.Length > 32 * 1024 || (dwFlags & VellaTecConstants.CMSG_BARE_CONTENT_FLAG) != 0)
            {
                // Streamed decoder output goes into memoryStreamStreamBuffer, which is disposed
                // when this method returns.
                var streamInfo = _cryptHelper.CreateStreamInfo(sign.Length, memoryStreamStreamBuffer);
                // will pass to CryptMsgOpenToDecode by pointer
                var hMsgPure = _cryptoNativeApi.CryptMsgOpenToDecode(
                    MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING,
                    dwFlags,
                    dwMsgType,
                    IntPtr.Zero, // hcryptProv,
                    IntPtr.Zero, // CERT_INFO
                    ref streamInfo,
                    _tokenLogon);
                hMsg = new SafeCryptMsgHandleWithStream(hMsgPure);
                // The stream info is kept on the wrapper and cleared only in ReleaseHandle, tying
                // its lifetime to the message handle.
                hMsg.SetStreamInfoPointers(streamInfo);
            }
            else
            {
                var hMsgPure = _cryptoNativeApi.CryptMsgOpenToDecode(
                    MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING,
                    dwFlags | 0,
                    dwMsgType,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    _tokenLogon);
                hMsg = new SafeCryptMsgHandleWithStream(hMsgPure);
            }
            if (hMsg.IsInvalid)
            {
                // The invalid handle is released before the native error is reported.
                hMsg.Dispose();
                throw LoggerHelper.LogException(new OpenMessageException(OpenMessageException.Direction.Decrypting, _cryptoNativeApi.GetLastError), _logger);
            }
            try
            {
                // The decoder is fed only as many bytes as Asn1Helper measures for the ASN.1
                // object in sign.
                var sz = Asn1Helper.SafeGetActualAsn1ObjectLength(sign);
                _cryptHelper.ProcessAllStreamByCryptMsgUpdate(hMsg, sign, cancellationToken, sz);
            }
            catch (IxdeTroException e)
            {
                hMsg.Dispose();
                // These four native codes become InvalidMessageTypeException, the exception that
                // triggers the Base64 retry in LoadMsgAndGetMsgHandleToDecode; any other code
                // propagates unchanged.
                if (e.CryptoErrorCode == -2146889724 || e.CryptoErrorCode == -2146881269 ||
                    e.CryptoErrorCode == -2146893783 || e.CryptoErrorCode == -2146893819)
                    throw new InvalidMessageTypeException(e.CryptoErrorCode);
                throw;
            }
            catch
            {
                // Any other failure also releases the handle before propagating.
                hMsg.Dispose();
                throw;
            }

            // In detached mode the separate content is fed after the signature has been processed.
            if ((dwFlags & VellaTecConstants.CMSG_BARE_CONTENT_FLAG) != 0)
            {
                _cryptHelper.ProcessAllStreamByCryptMsgUpdate(hMsg, content, cancellationToken);
            }

            // The caller owns the returned handle and must dispose it.
            return hMsg;
        }

        

        /// <summary>
        /// Takes over the native pointer of a decode handle and optionally holds the stream info
        /// passed to the decoder.
        /// </summary>
        private class SafeCryptMsgHandleWithStream : SafeCryptMsgHandle
        {
            /// <summary>
            /// Nullable because whole-message decoding never sets it.
            /// </summary>
            private CMSG_STREAM_INFO? m_StreamInfo;

            public SafeCryptMsgHandleWithStream(SafeCryptMsgHandle handle)
                : base(handle.DangerousGetHandle())
            {
                // Marking the source invalid means only this wrapper releases the native handle,
                // not both objects.
                handle.SetHandleAsInvalid();
            }

            public void SetStreamInfoPointers(CMSG_STREAM_INFO streamInfo)
            {
                m_StreamInfo = streamInfo;
            }
            protected override bool ReleaseHandle()
            {
                m_StreamInfo = null;
                return base.ReleaseHandle();
            }
        }

        /// <summary>
        /// Checks that the message is signed, then opens a read-only message-provider store over
        /// hMsg so its certificates can be enumerated.
        /// </summary>
        public StoreHandle GetStoreHandleFromMsg(SafeCryptMsgHandle hMsg)
        {
            // 4 is the byte size of the DWORD message type that the query writes.
            var dwSize = 4;
            if (!_cryptoNativeApi.CryptMsgGetParam(hMsg, CryptMsgParamType.CMSG_TYPE_PARAM, 0, out CryptMsgType dWord, ref dwSize))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CMSG_LengthError, "Не удалось получить параметр сообщения (тип сообщения)",
                    _cryptoNativeApi.GetLastError), _logger);
            }

            // Any message type other than signed is rejected with PKCS_BadCheck and crypto error
            // code 0.
            if (dWord != CryptMsgType.CMSG_SIGNED)
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.PKCS_BadCheck, "Ошибка: сообщение не является подписью!", 0),_logger);
                
            }

            var hStore = _cryptoNativeApi.CertOpenStore(
                CertStoreConstants.CERT_STORE_PROV_MSG,
                (uint)(MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING),
                IntPtr.Zero,
                (uint)CertRestrictions.CERT_STORE_READONLY_FLAG,
                hMsg.DangerousGetHandle());

            if (hStore.IsInvalid)
            {
                // The Win32Exception is used only to turn the last native error into readable
                // message text.
                var win32Error = new Win32Exception(_cryptoNativeApi.GetLastError);
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CAPI_AccessDenied, $"Ошибка открытия хранилища из криптосообщения: {win32Error.Message}", _cryptoNativeApi.GetLastError), _logger);
            }

            return hStore;
        }
    }
}
