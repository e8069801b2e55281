/*
 * Holds certificate details as settable properties: subject and issuer names, national
 * identifiers, validity dates, root-certificate data, key data and flags. Equality is by value
 * over a subset of these properties, and GetHashCode hashes the same subset. InnFl, InnStrict,
 * InnFlStrict, PublicKeyBodyInBase64, ProviderName, StoreName, both private-key dates,
 * HasCryptoProLicence and ExtendedKeyUsage are ignored by both.
 */
using IxdeTro.Interface.Support.CertInfo;
using System;
namespace IxdeTro.Model.CertInfo
{
#pragma warning disable
    internal class CertInfo : ICertInfo
    {
        public string? Cn { get; set; }
        public string? O { get; set; }
        public string? Inn { get; set; }
        public string? InnFl { get; set; }
        public string? InnStrict { get; set; }
        public string? InnFlStrict { get; set; }
        public string SerialNumber { get; set; }
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public string? Issuer { get; set; }
        public string? IssuerCn { get; set; }
        public string? IssuerO { get; set; }
        public string Thumb { get; set; }
        public string? RootThumb { get; set; }
        public string? RootSerialNumber { get; set; }
        public string? RootCn { get; set; }
        public string? Rns { get; set; }
        public string? RnsFss { get; set; }
        public string? Eku { get; set; }
        public string? SurName { get; set; }
        public string? GivenName { get; set; }
        public string? Country { get; set; }
        public string? State { get; set; }
        public string? Locality { get; set; }
        public string? Street { get; set; }
        public string? Ou { get; set; }
        public string? Title { get; set; }
        public string? Ogrn { get; set; }
        public string? Snils { get; set; }
        public bool IsFL63Cert { get; set; }
        public string PublicKeyBodyInBase64 { get; set; }
        public string? PublicKeyOid { get; set; } 
        public string? Email { get; set; }
        public string? CnReal { get; set; }
        public string? ProviderName { get; set; }
        public string? StoreName { get; set; }
        public string? Ogrnip { get; set; }
        public DateTime? NotAfterPrivateKey { get; set; }
        public DateTime? NotBeforePrivateKey { get; set; }
        public bool HasCryptoProLicence { get; set; }
        public bool ExtendedKeyUsage { get; set; }

        /// <summary>
        /// The pattern test also accepts subclasses of CertInfo. Strings are compared with ==,
        /// which is ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not CertInfo other) return false;

            return Cn == other.Cn &&
                O == other.O &&
                Inn == other.Inn &&
                SerialNumber == other.SerialNumber &&
                NotBefore.Equals(other.NotBefore) &&
                NotAfter.Equals(other.NotAfter) &&
                Issuer == other.Issuer &&
                Thumb == other.Thumb &&
                RootThumb == other.RootThumb &&
                RootSerialNumber == other.RootSerialNumber &&
                RootCn == other.RootCn &&
                RnsFss == other.RnsFss &&
                (Eku?.Trim().Length ?? 0) == (other.Eku?.Trim().Length ?? 0) &&
                SurName == other.SurName &&
                GivenName == other.GivenName &&
                Country == other.Country &&
                State == other.State &&
                Locality == other.Locality &&
                Street == other.Street &&
                Ou == other.Ou &&
                Title == other.Title &&
                Ogrn == other.Ogrn &&
                Snils == other.Snils &&
                IsFL63Cert == other.IsFL63Cert &&
                PublicKeyOid == other.PublicKeyOid &&
                Email == other.Email &&
                CnReal == other.CnReal &&
                Ogrnip == other.Ogrnip &&
                IssuerCn == other.IssuerCn &&
                IssuerO == other.IssuerO &&
                Rns == other.Rns;
        }

        /// <summary>
        /// The hash covers only fields that Equals compares, and takes Eku by its trimmed length,
        /// so objects that are equal produce the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            // System.HashCode is seeded per process, so these values must not be stored or
            // compared across runs.
            var hash = new HashCode();
            hash.Add(Cn);
            hash.Add(O);
            hash.Add(Inn);
            hash.Add(SerialNumber);
            hash.Add(NotBefore);
            hash.Add(NotAfter);
            hash.Add(Issuer);
            hash.Add(IssuerCn);
            hash.Add(IssuerO);
            hash.Add(Thumb);
            hash.Add(RootThumb);
            hash.Add(RootSerialNumber);
            hash.Add(RootCn);
            hash.Add(Rns);
            hash.Add(RnsFss);
            hash.Add(Eku?.Trim().Length ?? 0);
            hash.Add(SurName);
            hash.Add(GivenName);
            hash.Add(Country);
            hash.Add(State);
            hash.Add(Locality);
            hash.Add(Street);
            hash.Add(Ou);
            hash.Add(Title);
            hash.Add(Ogrn);
            hash.Add(Snils);
            hash.Add(IsFL63Cert);
            hash.Add(PublicKeyOid);
            hash.Add(Email);
            hash.Add(CnReal);
            hash.Add(Ogrnip);
            return hash.ToHashCode();
        }
    }
#pragma warning restore
}
