using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;

namespace IxdeTro.Interface.Data
{
    /// <summary>Where to look for a certificate.</summary>
    public class AdditionalCertParams
    {
        public string NameOfStorage { get; set; } = "My";
        public StoreLocation StoreLocation { get; set; } = StoreLocation.CurrentUser;
    }

    /// <summary>Session key and IV of a raw encryption.</summary>
    public class RawEncryptorParams
    {
        public byte[] SessionKey { get; set; }
        public byte[] InitializeVector { get; set; }
    }

    /// <summary>A certificate found in a key container.</summary>
    public class CertificateContainerInfo
    {
        public X509Certificate2Tx Certificate { get; set; }
        public string ContainerName { get; set; }
    }
}

namespace IxdeTro.Interface.Data.ReenroleManager
{
    /// <summary>Provider and store of an operation on a key container.</summary>
    public class CspParams
    {
        public CspType LocalProvider { get; set; }
        public StoreLocation StoreLocation { get; set; } = StoreLocation.CurrentUser;
    }

    /// <summary>Request for a certificate with a new key in a provider container.</summary>
    public class CertRequestParams : CspParams
    {
        public string DN { get; set; }
        public string StorageName { get; set; }
        public string Password { get; set; }
        public bool ExportedKey { get; set; }
        public string EKU { get; set; }
        public string CertTemplate { get; set; }
        public int IdentificationKind { get; set; }
        public IList<KeyValuePair<string, string>> AltNames { get; set; }
        public int Months { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }

    /// <summary>Request for a certificate with a new key on a token.</summary>
    public class TokenCertRequestParams : CspParams
    {
        public string DN { get; set; }
        public ITokenInfo TokenInfo { get; set; }
        public string EKU { get; set; }
        public string CertTemplate { get; set; }
        public int IdentificationKind { get; set; }
        public IList<KeyValuePair<string, string>> AltNames { get; set; }
    }

    /// <summary>Installs an issued certificate next to its key.</summary>
    public class InstallCertificateParams : CspParams
    {
        public X509Certificate2Tx Certificate { get; set; }
        public string ContainerName { get; set; }
        public string Password { get; set; }
        public ITokenInfo TokenInfo { get; set; }
        public bool RemoveOtherFromToken { get; set; }
    }

    /// <summary>Copies a key container as a backup.</summary>
    public class BackupKeyParams : CspParams
    {
        public string ContainerName { get; set; }
        public string StorageName { get; set; }
        public string SenderPassword { get; set; }
        public string ResponderPassword { get; set; }
        public int BackupCount { get; set; }
        public bool BothStores { get; set; }
    }

    /// <summary>Copies a key container under a new name.</summary>
    public class CreateContainerDublicateParams : CspParams
    {
        public string ContainerName { get; set; }
        public string Password { get; set; }
    }

}

namespace IxdeTro.Interface.Models.Validators
{
    /// <summary>Which checks a certificate validator runs.</summary>
    public class CommonValidatorParams
    {
        public CommonValidatorParams() { }

        /// <summary>A copy of the checks of another parameter set.</summary>
        public CommonValidatorParams(CommonValidatorParams other)
        {
            CheckTimeValidity = other.CheckTimeValidity;
            CheckPrivateCertValidity = other.CheckPrivateCertValidity;
            CheckChain = other.CheckChain;
            CheckCrl = other.CheckCrl;
            CheckSelfSign = other.CheckSelfSign;
            OnlyGost = other.OnlyGost;
            ValidatePrivateKey = other.ValidatePrivateKey;
        }

        public bool CheckTimeValidity { get; set; }
        public bool CheckPrivateCertValidity { get; set; }
        public bool CheckChain { get; set; }
        public bool CheckCrl { get; set; }
        public bool CheckSelfSign { get; set; }
        public bool OnlyGost { get; set; }
        public bool ValidatePrivateKey { get; set; }
    }

    /// <summary>Checks for a certificate being re-enrolled, at a given date.</summary>
    public class ReenroleValidatorParams : CommonValidatorParams
    {
        public DateTime DateForValidate { get; set; } = DateTime.Now;
    }
}

namespace IxdeTro.Interface.Enums
{
    /// <summary>Kinds of key storage of a provider.</summary>
    public static class CspStorageTypes
    {
        public const int Registry = 1;
        public const int HdImage = 2;
        public const int Fat12 = 3;
        public const int Token = 4;
        public const int Ds = 5;
    }
}
