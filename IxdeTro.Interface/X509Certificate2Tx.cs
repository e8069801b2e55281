using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Interface.Enums;

namespace IxdeTro.Interface.Data.InternalAbstract
{
    /// <summary>
    /// A certificate held by the crypto provider: the .NET certificate plus the subject fields of
    /// the Russian qualified-certificate profile and the provider's data about its key.
    /// </summary>
    public abstract class X509Certificate2Tx : X509Certificate2
    {
        protected X509Certificate2Tx(byte[] rawData) : base(rawData) { }
        protected X509Certificate2Tx(X509Certificate2 certificate) : base(certificate) { }

        public abstract bool IsDisposed { get; }
        public abstract string SimpleName { get; }
        public new abstract bool HasPrivateKey { get; }
        public abstract SafeHandle InnerHandle { get; }
        public abstract string CompanyName { get; }
        public abstract string Country { get; }
        public abstract string Eku { get; }
        public abstract string Email { get; }
        public abstract string GivenName { get; }
        public abstract string Inn { get; }
        public abstract string InnFl { get; }
        public abstract string InnStrict { get; }
        public abstract string InnFlStrict { get; }
        public abstract bool IsFL63Cert { get; }
        public abstract string IssuerCompanyName { get; }
        public abstract string IssuerO { get; }
        public abstract string Locality { get; }
        public abstract string O { get; }
        public abstract string Ogrn { get; }
        public abstract string Ou { get; }
        public abstract string PublicKeyOid { get; }
        public abstract string Rns { get; }
        public abstract string RnsFss { get; }
        public abstract string RootCn { get; }
        public abstract string RootSerialNumber { get; }
        public abstract string RootThumb { get; }
        public abstract string Snils { get; }
        public abstract string State { get; }
        public abstract string Street { get; }
        public abstract string Surname { get; }
        public abstract string Title { get; }
        public abstract string ProviderName { get; }
        public abstract string StoreName { get; }
        public abstract DateTime? NotAfterPrivateKey { get; }
        public abstract DateTime? NotBeforePrivateKey { get; }
        public abstract HashAlgorithm HashAlgorithm { get; }
        public abstract string AuthorityKeyIdentifier { get; }
        public abstract ITokenInfo TokenInfo { get; }
        public abstract string SubjectWithOids { get; }
        public abstract string Ogrnip { get; }
        public abstract bool HasCryptoProLicence { get; }
        public abstract bool ExtendedKeyUsage { get; }
    }
}
