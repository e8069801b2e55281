/*
 * Decrypts a raw ciphertext stream with a session key blob and IV supplied by the caller. The key
 * is unwrapped through key agreement between the receiver's private key and the sender's
 * certificate public key. Decrypt first checks both streams, both certificates and the
 * cancellation token. It then acquires the receiver certificate's key provider, takes its exchange
 * key, imports the sender's public key, exports it as a blob and imports that blob under the
 * private key to get the agreement key. The agreement key unwraps the session blob, the resulting
 * key gets the IV and mode set, and a helper streams the output into the destination.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.CryptOperations
{
    /// <summary>
    /// Keeps no per-call state beyond its injected services; every handle and key lives in locals
    /// of Decrypt.
    /// </summary>
    internal class IxdeTroDecryptRaw : IIxdeTroDecryptRaw
    {
        #region тут сходится внутренняя логика модуля


        /// <summary>
        /// Native crypto wrapper; every provider, key and import call below goes through it, and
        /// its GetLastError supplies the code for each native failure exception.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;
        /// <summary>
        /// Used for exporting the public key blob, setting key parameters and running the stream
        /// decryption.
        /// </summary>
        private readonly ICryptHelper _cryptHelper;
        /// <summary>
        /// Passed into CryptAcquireCertificatePrivateKey when the receiver's key provider is
        /// acquired.
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;
        /// <summary>
        /// Exceptions created in this class are logged here when they are built, so the catch
        /// clauses that only rethrow do not log again.
        /// </summary>
        private readonly ICryptoLoggerAdapter _logger;

        #endregion

        #region Конструктор

        /// <summary>
        /// Only stores the dependencies; nothing is checked or acquired until Decrypt runs.
        /// </summary>
        public IxdeTroDecryptRaw(
            IElraVo cryptoNativeApi,
            ICryptHelper cryptHelper,
            IVellaTecTokenLogon tokenLogon,
            ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _cryptHelper = cryptHelper;
            _tokenLogon = tokenLogon;
            _logger = logger;
        }

        #endregion

        #region Реализация IIxdeTroDecryptRaw

        /// <summary>
        /// Nested using blocks release handles innermost first: session key, agreement key,
        /// imported public key, key info holder, exchange key, then the provider that created them
        /// all.
        /// </summary>
        public void Decrypt(Stream sourceOf, Stream destination, X509Certificate2Tx sender,
            X509Certificate2Tx receiver,
            RawEncryptorParams keyAndVectorData,
            System.Threading.CancellationToken cancellationToken = default)
        {
            // Read before the try block, so a null keyAndVectorData surfaces as a
            // NullReferenceException rather than the wrapped TransformDecryptError.
            var session = keyAndVectorData.SessionKey;
            var iv = keyAndVectorData.InitializeVector;

            try
            {
                #region Проверяем параметры

                if (!sourceOf.CheckStreamForWorkWithLength())
                    throw new TxArgumentException(nameof(sourceOf)).LogException(_logger);

                if (!destination.CheckStreamForWork(true))
                    throw new TxArgumentException(nameof(destination)).LogException(_logger);

                sender.CheckCertificate(nameof(sender), _logger);
                receiver.CheckCertificate(nameof(receiver), _logger);
                // The token is checked here, again before key work starts, and handed to the
                // streaming helper for the long part.
                cancellationToken.Check(_logger);

                #endregion

                #region Получаем закрытый ключ

                var providerHandle = IntPtr.Zero;

                // Uses default flags and a null reserved pointer; on failure the provider handle
                // has not been wrapped yet, so nothing needs releasing before
                // PrivateKeyNotFoundException is thrown.
                if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
                        receiver.InnerHandle as SafeCertContextHandle
                        , default(CryptAcquireCertificatePrivateKeyFlags)
                        , IntPtr.Zero, out providerHandle, out CryptKeySpec keySpec, out bool fCallerFreeProv, _tokenLogon))
                    throw new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);

                // The handle is owned only when the caller must free the provider, so disposing it
                // here releases the provider in that case.
                using var hProv = new SafeCryptProvHandle(providerHandle, fCallerFreeProv);

                #endregion

                #region получаем ключ отправителя

                // The receiver's exchange key taken here becomes the private half of the key
                // agreement performed by the second import below.
                if (!_cryptoNativeApi.CryptGetUserKey(hProv, CryptKeySpec.AtKeyexchange,
                        out var privateKeyHandle))
                    throw new IxdeTroException(ErrorCodes.DecryptError,
                        "Не удалось получить ключ AT_KEYEXCHANGE отправителя",
                        _cryptoNativeApi.GetLastError).LogException(_logger);

                using (privateKeyHandle)
                {
                    cancellationToken.Check(_logger);

                    // Получаем открытый ключ отправителя
                    var publicKeyHandle = new SafeKeyHandle();
                    // Marshal.PtrToStructure copies the sender certificate's CERT_INFO into a
                    // managed struct; its SubjectPublicKeyInfo is what gets imported.
                    var publicKeyInfo = sender.GetCertContext().pCertInfo;
                    var certInfo = (CERT_INFO) Marshal.PtrToStructure(publicKeyInfo,
                        typeof(CERT_INFO));
                    var publicKeyAll = certInfo.SubjectPublicKeyInfo;
                    // The holder's handle is passed to the native import and released when this
                    // using block ends.
                    var publicLocalPointer = publicKeyAll.GetIntPtr();
                    using (publicLocalPointer)
                    {
                        // Imports the sender's public key into the receiver's provider so it can
                        // then be exported in blob form.
                        if (!_cryptoNativeApi.CryptImportPublicKeyInfo(hProv,
                                MsgEncodingType.PKCS_7_OR_X509_ASN_ENCODING,
                                publicLocalPointer.DangerousGetHandle(), ref publicKeyHandle))
                            throw new IxdeTroException(ErrorCodes.DecryptError,
                                    "Не удалось импортировать открытый ключ получателя",
                                    _cryptoNativeApi.GetLastError)
                                .LogException(_logger);

                        using (publicKeyHandle)
                        {
                            // Exported as a public key blob with no wrapping key, the input the
                            // agreement import below needs.
                            var bData = _cryptHelper.CryptExportKeySupport(publicKeyHandle,
                                SafeKeyHandle.InvalidHandle,
                                CryptExportKeyBlobType.PublicKeyBlob,
                                CryptExportKeyTypes.None,
                                "открытый ключ получателя");
                            var dataSize = bData.Length;
                            // Importing the public key blob with the receiver's exchange key as
                            // the import key yields the agreement key hKey instead of a plain
                            // public key.
                            if (!_cryptoNativeApi.CryptImportKey(hProv, bData,
                                    dataSize,
                                    privateKeyHandle, (int) CspFlagCryptImportKey.None,
                                    out var hKey))
                                throw new IxdeTroException(ErrorCodes.DecryptError,
                                        "Не удалось получить ключ обмена (ключ согласования)",
                                        _cryptoNativeApi.GetLastError)
                                    .LogException(_logger);
                            using (hKey)
                            {
                                // The session blob from keyAndVectorData is unwrapped with the
                                // agreement key, giving the symmetric key named code that decrypts
                                // the data.
                                if (!_cryptoNativeApi.CryptImportKey(hProv, session, session.Length,
                                        hKey, (int)CspFlagCryptImportKey.None,
                                        out var code))
                                    throw new IxdeTroException(ErrorCodes.DecryptError,
                                        "Не удалось получить ключ обмена (ключ согласования)",
                                            _cryptoNativeApi.GetLastError)
                                        .LogException(_logger);
                                using (code)
                                {
                                    // IV and mode are set on the key before any data passes
                                    // through it, since the streaming helper uses the key as
                                    // configured.
                                    _cryptHelper.CryptSetKeyParamSupport(code, CryptGetKeyParamFlags.KpIv, iv, 0, "вектор инициализации");
                                    // The mode value is passed as the four bytes BitConverter
                                    // produces for an int, in machine byte order.
                                    byte[] mode = BitConverter.GetBytes((int) CryptGetKeyParamFlags.KpMode);
                                    _cryptHelper.CryptSetKeyParamSupport(code, CryptGetKeyParamFlags.KpMode, mode, 0, "режим блочного шифрования");
                                    // Streams sourceOf through the key into destination; the token
                                    // goes along so cancellation can stop a long stream.
                                    _cryptHelper.CryptDecryptProcessForStream(code, sourceOf, destination, cancellationToken);
                                }
                            }
                        }
                    }
                }
            }
            catch (CancellationException)
            {
                // Cancellation and module exceptions pass through unchanged and are not logged
                // again here.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as marshalling or stream IO errors, becomes
                // TransformDecryptError with the original message in brackets and the original
                // exception passed along.
                throw new IxdeTroException(ex, ErrorCodes.TransformDecryptError, $"Ошибка при распаковке данных [{ex.Message}]").LogException(_logger);
            }

            #endregion
        }

        #endregion
    }
}
