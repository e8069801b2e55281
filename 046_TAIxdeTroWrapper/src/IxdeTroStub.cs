/*
 * Stands in for the crypto library when the factory wrapper could not initialize it. Each method
 * and property getter throws the not-initialized exception, so the failure shows up at first use
 * instead of at creation. This lets the rest of the program start without the library. It holds no
 * fields, so the one static instance kept by the wrapper serves every caller.
 */
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.Interface.Support;

namespace TA.IxdeTro.Wrapper
{
    /// <summary>
    /// Internal, so code outside this assembly only gets it as the interface type returned by the
    /// wrapper's Create.
    /// </summary>
    internal class IxdeTroStub : IIxdeTro
    {
        public IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters)
        {
            throw new IxdeTroLibNotInitializedException();
        }

        public X509Certificate2Tx CreateCertByPublicKeyBase64(string value, IX509CertificateTx2Validator validator = null)
        {
            throw new IxdeTroLibNotInitializedException();
        }

        /// <summary>
        /// Getters throw on read, so even getting a sub-interface such as hashing or signing fails
        /// before any operation is called.
        /// </summary>
        public IIxdeTroHash Hash => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroSign Sign => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroVerifySign VerifySign => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroEncrypt Encrypt => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroDecrypt Decrypt => throw new IxdeTroLibNotInitializedException();
        public ITxCrlManager CrlManager => throw new IxdeTroLibNotInitializedException();
        public ITxReenroleManager ReenroleManager => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroCertificateOperations IxdeTroCertificateOperations => throw new IxdeTroLibNotInitializedException();
        public IIxdeTroToken Token => throw new IxdeTroLibNotInitializedException();
        /// <summary>
        /// The exception is thrown before any argument is used, so the store location and name make
        /// no difference.
        /// </summary>
        public ITxCertStore OpenStore(StoreLocation storeLocation, string storeName = "My")
        {
            throw new IxdeTroLibNotInitializedException();
        }

        /// <summary>
        /// Throws for every CSP type, including the default.
        /// </summary>
        public ICspVersion GetCspVersion(CspType cspType = CspType.GOST_R3410_2001_CryptoPro)
        {
            throw new IxdeTroLibNotInitializedException();
        }

        public ILicenseValidationResult ValidateLicense(CspType cspType = CspType.GOST_R3410_2001_CryptoPro)
        {
            throw new IxdeTroLibNotInitializedException();
        }

        /// <summary>
        /// Fails in the same way as the reenroll validator factory above, so no validator of either
        /// kind can be obtained.
        /// </summary>
        public IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters)
        {
            throw new IxdeTroLibNotInitializedException();
        }
    }
}
