/*
 * Produces a bare signature value, with no container around it, using the native crypto API and
 * the private key tied to a certificate. Both methods follow the same path: log, check the input
 * stream and the certificate, acquire the key provider, run the extended certificate check, pick
 * the hash algorithm from the certificate's info, and build a hash object. SignData then hashes
 * the stream content, while SignHash loads the stream's bytes as a finished hash value. Both then
 * sign using a size query followed by a fill call and write the result to the output stream.
 * Cancellation is checked between the native steps, and any unexpected exception is wrapped the
 * same way in each method.
 */
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using CERT_CONTEXT = NativeLibs.Interfaces.CommonObject.CommonStructure.CERT_CONTEXT;
using CERT_INFO = NativeLibs.Interfaces.CommonObject.CommonStructure.CERT_INFO;


namespace IxdeTro.CryptoProviders.SignOperations
{
    internal class IxdeTroSignRaw : IIxdeTroSignRaw
    {
        /// <summary>
        /// Handles every provider, hash and signing call; when a call fails, the reason is read
        /// from GetLastError straight afterwards.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;

        /// <summary>
        /// Passed along each time a private key is acquired.
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        public IxdeTroSignRaw(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _tokenLogon = tokenLogon;
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        ///<inheritdoc/>
        public void SignData(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default)
        {
            // Unlike the PKCS#7 signer, the checks run inside this try, so a check failure that is
            // not an IxdeTroException or CancellationException is wrapped by the last catch.
            try
            {
                _logger.LogInformation("Подпись данных");
                _logger.LogInformation("Отпечаток сертификата: " + certificate.Thumbprint);

                // The stream's Length sizes the read buffer below, so the stream must pass this
                // length check.
                if (!StreamChecker.CheckStreamForWorkWithLength(contentToSign))
                {
                    throw new TxArgumentException(nameof(contentToSign)).LogException(_logger);
                }

                certificate.CheckCertificate(nameof(certificate), _logger);

                cancellationToken.Check(_logger);

                // This context's pCertInfo is read later to get the certificate info that chooses
                // the hash algorithm.
                CERT_CONTEXT certContext = CertHelper.CreateCertContextFromPtr(certificate.InnerHandle.DangerousGetHandle());

                // A false return and a zero provider handle both count as "no private key".
                // fCallerFreeProv records whether this code must release the provider.
                if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
                        certificate.InnerHandle as SafeCertContextHandle, 
                        0, 
                        IntPtr.Zero, 
                        out IntPtr hprov, 
                        out _, 
                        out bool fCallerFreeProv,
                        _tokenLogon) || hprov.IsZeroPtr())
                {
                    // The native error code is taken before any other native call can replace it.
                    throw new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);
                }
                // Runs after key acquisition, so a certificate with no reachable key fails with
                // PrivateKeyNotFoundException before this check is reached.
                CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);

                // The wrapper owns the provider only when the caller must free it, and then
                // releases it when the block ends.
                using (SafeCryptProvHandle hProv = new SafeCryptProvHandle(hprov, fCallerFreeProv))
                {
                    // The hash algorithm comes from the certificate's own info, not from the
                    // caller.
                    CERT_INFO certInfo = CertHelper.CreateCertInfoFromPtr(certContext.pCertInfo);
                    CryptParamSelector cryptParams = new CryptParamSelector();
                    cryptParams.InitializeCryptParams(certInfo);

                    SafeKeyHandle hKey = new SafeKeyHandle();

                    // The hash object is created on the acquired provider, so it cannot outlive
                    // that provider's using block.
                    if (!_cryptoNativeApi.CryptCreateHash(hProv, cryptParams.HashAlgorithm, hKey, CryptCreateHashFlags.None, out SafeHashHandle hHash))
                    {
                        throw new IxdeTroException(ErrorCodes.SErrorCreateCryptObject, @"Не удалось получить хеш", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    using (hHash)
                    {
                        // A seekable stream is rewound so that the whole content is hashed even if
                        // the caller left it at the end; a non-seekable stream is read from where
                        // it currently is.
                        if (contentToSign.CanSeek)
                        {
                            contentToSign.Position = 0;
                        }

                        cancellationToken.Check(_logger);

                        // The whole content is held in memory; for example, a 100 MB stream
                        // allocates a 100 MB array. Reads repeat until the array is full or the
                        // stream ends, and count bytes are hashed.
                        byte[] toSign = new byte[contentToSign.Length];
                        int count = contentToSign.ReadAtLeast(toSign, toSign.Length, throwOnEndOfStream: false);
                        
                        // Only count bytes are hashed, so a stream that ends early hashes just the
                        // bytes that were read.
                        if (!_cryptoNativeApi.CryptHashData(hHash, toSign, count, 0))
                        {
                            throw new IxdeTroException(ErrorCodes.SCErrorCryptHashData, _cryptoNativeApi.GetLastError);
                        }

                        cancellationToken.Check(_logger);

                        // The first signing call, with a null buffer and a size of 0, only asks
                        // how large the signature is; for example, if it reports 64, a 64-byte
                        // array is allocated and filled by the second call.
                        int bufferSize = 0;

                        if (!_cryptoNativeApi.CryptSignHash(hHash, CryptKeySpec.XchgKeySpec, null, CryptSignAndVerifyHashFlags.None, null, ref bufferSize))
                        {
                            throw new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning, @"Ошибка при подписи хеша", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        byte[] sBuffer = new byte[bufferSize];

                        if (!_cryptoNativeApi.CryptSignHash(hHash, CryptKeySpec.XchgKeySpec, null, CryptSignAndVerifyHashFlags.None, sBuffer, ref bufferSize))
                        {
                            throw new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning, @"Ошибка при подписи хеша", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        // The signature is written at the output stream's current position, and
                        // the output is not rewound.
                        signedData.Write(sBuffer, 0, sBuffer.Length);
                    }
                }
            }
            catch (CancellationException)
            {
                // Caught before the general handler so that cancellation is not reported as a
                // signing error.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // Covers failures such as stream read errors; the original exception is kept as
                // the inner exception and its message appears inside the brackets.
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }

        /// <summary>
        /// Signs a hash value read from the stream instead of hashing content; apart from the
        /// CryptSetHashParam step, it follows the same steps as SignData.
        /// </summary>
        public void SignHash(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default)
        {
            try
            {
                _logger.LogInformation("Подпись хэша");
                _logger.LogInformation("Отпечаток сертификата: " + certificate.Thumbprint);

                if (!StreamChecker.CheckStreamForWorkWithLength(contentToSign))
                {
                    throw new TxArgumentException(nameof(contentToSign)).LogException(_logger);
                }

                certificate.CheckCertificate(nameof(certificate), _logger);

                cancellationToken.Check(_logger);

                CERT_CONTEXT certContext = CertHelper.CreateCertContextFromPtr(certificate.InnerHandle.DangerousGetHandle());

                if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
                        certificate.InnerHandle as SafeCertContextHandle,
                        0,
                        IntPtr.Zero,
                        out IntPtr hprov,
                        out _,
                        out bool fCallerFreeProv,
                        _tokenLogon) || hprov.IsZeroPtr())
                {
                    throw new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);
                }
                CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);

                using (SafeCryptProvHandle hProv = new SafeCryptProvHandle(hprov, fCallerFreeProv))
                {
                    // As in SignData, the certificate decides the hash algorithm, so the hash
                    // supplied in the stream must come from that algorithm.
                    CERT_INFO certInfo = CertHelper.CreateCertInfoFromPtr(certContext.pCertInfo);
                    CryptParamSelector cryptParams = new CryptParamSelector();
                    cryptParams.InitializeCryptParams(certInfo);

                    SafeKeyHandle hKey = new SafeKeyHandle();
                    if (!_cryptoNativeApi.CryptCreateHash(hProv, cryptParams.HashAlgorithm, hKey, CryptCreateHashFlags.None, out SafeHashHandle hHash))
                    {
                        throw new IxdeTroException(ErrorCodes.SErrorCreateCryptObject, @"Не удалось получить объект хеша", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    using (hHash)
                    {
                        if (contentToSign.CanSeek)
                        {
                            contentToSign.Position = 0;
                        }

                        cancellationToken.Check(_logger);

                        // The whole array becomes the hash value, so the stream's length sets the
                        // hash value's size; for example, a 32-byte stream gives a 32-byte hash
                        // value.
                        byte[] toSign = new byte[contentToSign.Length];
                        // Reads repeat until the array is full or the stream ends.
                        contentToSign.ReadAtLeast(toSign, toSign.Length, throwOnEndOfStream: false);

                        // Setting the hash value takes the place of hashing data; no CryptHashData
                        // call happens on this path.
                        if (!_cryptoNativeApi.CryptSetHashParam(hHash, CryptHashProperty.HashVal, toSign, 0))
                        {
                            throw new IxdeTroException(ErrorCodes.SErrorCryptSetHashParam, _cryptoNativeApi.GetLastError);
                        }

                        cancellationToken.Check(_logger);

                        int bufferSize = 0;
                        // The same two-call pattern as in SignData: a size query first, then the
                        // call that fills the buffer.
                        if (!_cryptoNativeApi.CryptSignHash(hHash, CryptKeySpec.XchgKeySpec, null, CryptSignAndVerifyHashFlags.None, null, ref bufferSize))
                        {
                            throw new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning, @"Ошибка при подписи хеша", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        byte[] sBuffer = new byte[bufferSize];
                        if (!_cryptoNativeApi.CryptSignHash(hHash, CryptKeySpec.XchgKeySpec, null, CryptSignAndVerifyHashFlags.None, sBuffer, ref bufferSize))
                        {
                            throw new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning, @"Ошибка при подписи хеша", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        // The signature is written at the output stream's current position.
                        signedData.Write(sBuffer, 0, sBuffer.Length);
                    }
                }
            }
            catch (CancellationException)
            {
                // Cancellation passes through unwrapped, the same as in SignData.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // The error code and message wrapping match SignData, so callers cannot tell from
                // the code which of the two methods failed.
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }
    }
}
