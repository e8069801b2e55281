/*
 * Acts as a facade that holds the hash, sign, verify, encrypt, decrypt, CRL, reenrollment,
 * certificate and token services supplied to the constructor and exposes each as a read-only
 * property. Version and license queries go to the service helper. Store, validator and
 * certificate-from-base64 calls go to the certificate operations object. Only the base64 method
 * adds logic of its own, an optional validation step.
 */
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.Interface.Support;
using IxdeTro.InternalInterfaces;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Models.Validators;



#pragma warning disable 1591

namespace IxdeTro.CryptoProviders
{
    /// <inheritdoc />
    internal class IxdeTro : IIxdeTro
    {
        private readonly IServiceHelper _serviceHelper;

        /// <summary>
        /// Each dependency is stored as given. The certificate operations object backs four of the
        /// public methods below and the service helper backs the two CSP queries.
        /// </summary>
        public IxdeTro(IIxdeTroHash hash, IIxdeTroSign sign, IIxdeTroVerifySign verifySign,
            IIxdeTroEncrypt encrypt, IIxdeTroDecrypt decrypt,
            ITxCrlManager crlManager, ITxReenroleManager reenroleManager,
            IIxdeTroCertificateOperations ixdeTroCertificateOperations, IServiceHelper serviceHelper, IIxdeTroToken token)
        {
            Hash = hash;
            Sign = sign;
            VerifySign = verifySign;
            Encrypt = encrypt;
            Decrypt = decrypt;
            CrlManager = crlManager;
            ReenroleManager = reenroleManager;
            IxdeTroCertificateOperations = ixdeTroCertificateOperations;
            _serviceHelper = serviceHelper;
            Token = token;
        }

        /// <inheritdoc />
        public ICspVersion GetCspVersion(CspType cspType = CspType.Type_4)
        {
            // When the caller passes no provider type, CspType.Type_4 is used. The helper performs
            // the lookup.
            return _serviceHelper.GetCspVersion(cspType);
        }

        /// <inheritdoc />
        public ILicenseValidationResult ValidateLicense(CspType cspType = CspType.Type_4)
        {
            return _serviceHelper.ValidateLicense(cspType);
        }

        /// <inheritdoc />
        public IIxdeTroHash Hash { get; }

        /// <inheritdoc />
        public IIxdeTroSign Sign { get; }

        /// <inheritdoc />
        public IIxdeTroVerifySign VerifySign { get; }

        /// <inheritdoc />
        public IIxdeTroEncrypt Encrypt { get; }

        /// <inheritdoc />
        public IIxdeTroDecrypt Decrypt { get; }

        /// <inheritdoc />
        public ITxCrlManager CrlManager { get; }

        /// <inheritdoc />
        public ITxReenroleManager ReenroleManager { get; }

        /// <inheritdoc />
        public IIxdeTroCertificateOperations IxdeTroCertificateOperations { get; }

        /// <inheritdoc />
        public IIxdeTroToken Token { get; }

        /// <inheritdoc />
        public ITxCertStore OpenStore(StoreLocation storeLocation, string storeName = "My") =>
            IxdeTroCertificateOperations.OpenStore(storeLocation, storeName);

        /// <inheritdoc />
        public IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters) =>
            IxdeTroCertificateOperations.CreateValidator(parameters);

        /// <inheritdoc />
        public IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters) =>
            IxdeTroCertificateOperations.CreateValidatorForReenroll(parameters);

        /// <inheritdoc />
        public X509Certificate2Tx CreateCertByPublicKeyBase64(string value, IX509CertificateTx2Validator validator = null)
        {
            // The certificate is built first and validated afterwards. With no validator it is
            // returned without any check.
            var certificate = IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(value);
            if (validator == null || validator.TryValidate(certificate, out var error))
                return certificate;
            // A certificate that fails validation is disposed before the throw so its handle does
            // not outlive the call. The validator's error text becomes the message under
            // CAPI_CertNotFound.
            certificate.Dispose();
            throw new IxdeTroException(ErrorCodes.CAPI_CertNotFound, error);
        }
    }
}
