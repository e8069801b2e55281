/*
 * Signs streams or precomputed hashes in CAdES form by checking the certificate and then handing
 * the work to the sign helper with a signature type that each method fixes. In every method that
 * signs, both certificate checks run before the try block, so a failed check reaches the caller
 * unwrapped. Inside the try, library exceptions are rethrown unchanged, and in the cancellable
 * methods so are cancellation exceptions. Any other exception becomes an IxdeTroException that is
 * logged and keeps the original as its inner exception.
 */
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace IxdeTro.CryptoProviders.SignOperations
{
    /// <inheritdoc />
    internal class IxdeTroSignPkcs7 : IIxdeTroSignPkcs7
    {
        /// <summary>
        /// Builds every signature this class produces; the methods here only validate and choose a
        /// PkcsSignType.
        /// </summary>
        private readonly ISignHelper _signHelper;

        private readonly ICryptoLoggerAdapter _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        public IxdeTroSignPkcs7(ISignHelper signHelper, ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings)
        {
            _signHelper = signHelper;
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        /// <inheritdoc />
        public void Sign(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, bool attached = false)
        {
            // Both checks sit outside the try, so their exceptions are not turned into the generic
            // signing error below.
            certificate.CheckCertificate("certificate", _logger);
            CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);
            
            try
            {
                // With the default attached = false, a call such as Sign(input, output, cert)
                // produces CadesBes_Detach.
                _signHelper.MrSignEx(contentToSign, signedData, certificate, attached ? PkcsSignType.CadesBes_Attach : PkcsSignType.CadesBes_Detach);
            }
            catch (IxdeTroException)
            {
                // Rethrowing first stops library exceptions from being wrapped a second time by
                // the general catch below.
                throw;
            }
            catch (System.Exception e)
            {
                // The same error code is used for any unexpected failure, whatever its cause; the
                // original message appears inside the brackets.
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }

        /// <inheritdoc />
        public void SignCadesT(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate)
        {
            certificate.CheckCertificate("certificate", _logger);
            CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);

            try
            {
                // No attached form is offered here, so CAdES-T output from this method is always
                // detached.
                _signHelper.MrSignEx(contentToSign, signedData, certificate, PkcsSignType.CadesT_Detach);
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }

        /// <inheritdoc />
        public void Sign(Stream contentToSign, Stream signedData, IEnumerable<X509Certificate2Tx> certificates, bool Attached = false)
        {
            throw new IxdeTroException(ErrorCodes.NowNeedImplement).LogException(_logger);
        }

        /// <inheritdoc />
        public void SignAttachByCategory(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CspParams cspParams = null, CancellationToken cancellationToken = default)
        {
            certificate.CheckCertificate("certificate", _logger);
            CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);

            try
            {
                // Of the stream-signing methods, only this one passes CSP parameters and a
                // cancellation token to the helper; a null cspParams is passed on as given.
                _signHelper.MrSignEx(contentToSign, signedData, certificate, PkcsSignType.CadesB_Attach, cspParams, cancellationToken);
            }
            catch (CancellationException)
            {
                // Listed before the general catch so that cancellation reaches the caller as
                // itself and is not reported as a signing error.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }

        /// <inheritdoc />
        public void SignByHash(byte[] contentHash, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default(CancellationToken), bool cadesTsign = false)
        {
            certificate.CheckCertificate("certificate", _logger);
            CertHelper.CheckSignCertificateExtended(certificate, _crossCryptoSettings, _logger);

            try
            {
                // The caller supplies the hash, and cadesTsign is forwarded so the helper can
                // choose the CAdES-T form.
                _signHelper.MrSignByHash(contentHash, signedData, certificate, cadesTsign, cancellationToken);
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new IxdeTroException(e, ErrorCodes.SNoPrivateKeyFoundForSigning, $"Ошибка при подписи данных [{e.Message}]").LogException(_logger);
            }
        }
    }
}
