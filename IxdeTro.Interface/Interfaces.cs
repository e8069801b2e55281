// Public surface of the crypto library, written from its implementations and callers.
using System;
using System.Collections.Generic;
using System.IO;
using HashAlgorithm = IxdeTro.Interface.Enums.HashAlgorithm;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crl.Entities;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.Interface.Support;
using IxdeTro.Interface.Support.CertInfo;

namespace IxdeTro.Interface
{
    public interface IX509CertificateTx2Validator
    {
        bool TryValidate(X509Certificate2Tx certificate, out string error);
    }

}


namespace IxdeTro.Interface.Data.InternalAbstract
{
    public interface ITokenInfo
    {
        ulong SlotId { get; }
        uint TokenType { get; }
        TokenFormatType FormatType { get; }
        string Version { get; }
        string TokenName { get; }
        string SerialNumber { get; }
    }

}


namespace IxdeTro.Interface.Data.CheckSignDto
{
    public interface IVerifyResult
    {
        IEnumerable<ISigner> Signers { get; }
        DateTime? SignTime { get; }
        void Dispose();
    }

    public interface ISigner
    {
        X509Certificate2Tx SignerCert { get; }
        bool IsValidSign { get; }
        void Dispose();
    }

    public interface ISignInfo
    {
        bool CertValid { get; }
        bool SgnValid { get; }
        string SgnCn { get; }
        DateTime SgnDt { get; }
        string SgnCertThumb { get; }
        string ErrorMsg { get; }
        string PublicKeyBodyInBase64 { get; }
        bool SignOk { get; }
    }

}


namespace IxdeTro.Interface.Data
{
    public interface IRecipientInfo
    {
        string SerialNumber { get; }
        string Issuer { get; }
    }

    public interface ISignerInfo
    {
        X509Certificate2Tx Certificate { get; }
        DateTime SignDate { get; }
        void Dispose();
    }

    public interface ICertFindParam
    {
        string DataToSearch { get; }
        CertParams TypeToSearchBy { get; }
    }

}


namespace IxdeTro.Interface.Support
{
    public interface ICspVersion
    {
        string ProvName { get; }
        uint MajorVer { get; }
        uint MinorVer { get; }
        uint BuildVer { get; }
    }

    public interface ILicenseValidationResult
    {
        bool IsValid { get; }
        string Key { get; }
    }

}


namespace IxdeTro.Interface.Data.ReenroleManager
{
    public interface IShortCertRequestResult
    {
        byte[] BdRequest { get; }
        string ContainerName { get; }
    }

    public interface ICertRequestResult : IShortCertRequestResult
    {
        int StorageType { get; }
        string StorageName { get; }
        string VolumeLabel { get; }
        string TokenAppType { get; }
    }

    public interface IStorageInfo
    {
        string Name { get; }
        int Type { get; }
        bool HasSpace { get; }
        string VolumeLabel { get; }
        string SerialNumber { get; }
        ITokenInfo TokenInfo { get; }
    }

}


namespace IxdeTro.Interface.Support.CertInfo
{
    public interface ICertInfo
    {
        string? Cn { get; set; }
        string? O { get; set; }
        string? Inn { get; set; }
        string? InnFl { get; set; }
        string? InnStrict { get; set; }
        string? InnFlStrict { get; set; }
        string SerialNumber { get; set; }
        DateTime NotBefore { get; set; }
        DateTime NotAfter { get; set; }
        string? Issuer { get; set; }
        string? IssuerCn { get; set; }
        string? IssuerO { get; set; }
        string Thumb { get; set; }
        string? RootThumb { get; set; }
        string? RootSerialNumber { get; set; }
        string? RootCn { get; set; }
        string? Rns { get; set; }
        string? RnsFss { get; set; }
        string? Eku { get; set; }
        string? SurName { get; set; }
        string? GivenName { get; set; }
        string? Country { get; set; }
        string? State { get; set; }
        string? Locality { get; set; }
        string? Street { get; set; }
        string? Ou { get; set; }
        string? Title { get; set; }
        string? Ogrn { get; set; }
        string? Snils { get; set; }
        bool IsFL63Cert { get; set; }
        string PublicKeyBodyInBase64 { get; set; }
        string? PublicKeyOid { get; set; }
        string? Email { get; set; }
        string? CnReal { get; set; }
        string? ProviderName { get; set; }
        string? StoreName { get; set; }
        string? Ogrnip { get; set; }
        DateTime? NotAfterPrivateKey { get; set; }
        DateTime? NotBeforePrivateKey { get; set; }
        bool HasCryptoProLicence { get; set; }
        bool ExtendedKeyUsage { get; set; }
    }

    public interface IStoredCertificates
    {
        List<ICertInfo> Certificates { get; }
    }

}


namespace IxdeTro.Interface
{
    public interface IIxdeTroToken
    {
        CryptAlgorithm CheckSupportedAlgorithms(ITokenInfo tokenInfo);
    }

    public interface IIxdeTroCertificateOperations
    {
        ITxCertStore OpenStore(StoreLocation storeLocation, string storeName = "My");
        IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters);
        IEnumerable<X509Certificate2Tx> GetCertsInfoFromSign(Stream signData, IX509CertificateTx2Validator? validator = null, CancellationToken cancellationToken = default);
        X509Certificate2Tx CreateCertByPublicKeyBase64(string value);
        X509Certificate2Tx CreateCertByPublicKey(byte[] value);
        IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters);
        bool ValidateCrl(X509Certificate2Tx certificate, X509RevocationMode revocationMode);
        IEnumerable<ISignerInfo> GetSignersInfoFromPkcs7Sign(Stream signData, CancellationToken cancellationToken = default);
        IEnumerable<CertificateContainerInfo> GetCertsFromTokenContainers(CancellationToken cancellationToken = default);
    }

    public interface ITxCertStore
    {
        IEnumerable<X509Certificate2Tx> GetAllCertificates(IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default);
        IEnumerable<X509Certificate2Tx> Find(X509FindType findType, object findValue, IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default);
        X509Certificate2Tx FindByThumb(string thumb, IX509CertificateTx2Validator validator = default);
        X509Certificate2Tx FindBySerialNumber(string serialNumber, IX509CertificateTx2Validator validator = default, CancellationToken cancellationToken = default);
        void Add(X509Certificate2Tx certificate);
        IEnumerable<IRecipientInfo> GetRecipientInfo(Stream encryptedContent, CancellationToken cancellationToken = default);
        void AddCertificate(X509Certificate2Tx certificate);
        string GetPrivateKeyStoreName(X509Certificate2Tx certificate, CancellationToken cancellationToken = default);
        void AddWithBindingToContainer(X509Certificate2Tx certificate, string containerName, CspType cspType = CspType.TxCsp);
    }

    public interface IIxdeTroHash : IDisposable
    {
        Guid InitHashByBlock(HashAlgorithm hshAlg);
        bool HashBlockData(Guid idBlockHash, Stream dataToAppendInHash, CancellationToken cancellationToken = default);
        byte[]? GetHash(Guid idBlockHash);
        byte[]? GetHashAboutBlock(Guid idBlockHash, bool releaseBlockHash);
        byte[]? GetHash(Guid idBlockHash, bool releaseBlockHash);
        bool ReleaseBlockHashObject(Guid idBlockHash);
        byte[]? CalcHash(Stream contentToHash);
        byte[]? CalcHash(Stream contentToHash, HashAlgorithm hashAlgorithm);
    }

    public interface IIxdeTroSignPkcs7
    {
        void Sign(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, bool attached = false);
        void SignCadesT(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate);
        void Sign(Stream contentToSign, Stream signedData, IEnumerable<X509Certificate2Tx> certificates, bool Attached = false);
        void SignAttachByCategory(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CspParams cspParams = null, CancellationToken cancellationToken = default);
        void SignByHash(byte[] contentHash, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default(CancellationToken), bool cadesTsign = false);
    }

    public interface IIxdeTroVerifySignPkcs7
    {
        IVerifyResult VerifyAttached(Stream signedContent, Stream unpackContent, CancellationToken cancellationToken = default);
        IVerifyResult VerifyAttached(Stream signedContent, IEnumerable<X509Certificate2Tx> certs = null, CancellationToken cancellationToken = default);
        IVerifyResult VerifyDetached(Stream signedContent, Stream signature, IEnumerable<X509Certificate2Tx> certs = null, CancellationToken cancellationToken = default);
        IVerifyResult VerifyDetachedByHash(byte[] hash, Stream sgnContent, CancellationToken cancellationToken = default);
        void UnpackSignedFile(Stream signData, Stream unpackData, CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroVerifySignXml
    {
        IVerifyResult Verify(Stream signedContent, Stream unpackContent, CancellationToken cancellationToken = default);
        IVerifyResult Verify(Stream signedContent, CancellationToken cancellationToken = default);
        void DetachSignXml(Stream signStream, Stream dataStream, CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroVerifySignSoap
    {
        IVerifyResult Verify(Stream signedContent, Stream unpackContent, CancellationToken cancellationToken = new CancellationToken());
        IVerifyResult Verify(Stream signedContent, CancellationToken cancellationToken = new CancellationToken());
        void DetachSignSoap(Stream signStream, Stream dataStream, CancellationToken cancellationToken = new CancellationToken());
    }

    public interface IIxdeTroSign
    {
        IIxdeTroSignRaw Raw { get; }
        IIxdeTroSignPkcs7 Pkcs7 { get; }
        IIxdeTroSignXml Xml { get; }
        IIxdeTroSignSoap Soap { get; }
    }

    public interface IIxdeTroSignRaw
    {
        void SignData(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default);
        void SignHash(Stream contentToSign, Stream signedData, X509Certificate2Tx certificate, CancellationToken cancellationToken = default);
    }

}


namespace IxdeTro.Interface.Base
{
    public interface IIxdeTro
    {
        ICspVersion GetCspVersion(CspType cspType = CspType.Type_4);
        ILicenseValidationResult ValidateLicense(CspType cspType = CspType.Type_4);
        IIxdeTroHash Hash { get; }
        IIxdeTroSign Sign { get; }
        IIxdeTroVerifySign VerifySign { get; }
        IIxdeTroEncrypt Encrypt { get; }
        IIxdeTroDecrypt Decrypt { get; }
        ITxCrlManager CrlManager { get; }
        ITxReenroleManager ReenroleManager { get; }
        IIxdeTroCertificateOperations IxdeTroCertificateOperations { get; }
        IIxdeTroToken Token { get; }

        /// <summary>Opens a certificate store of the provider.</summary>
        ITxCertStore OpenStore(StoreLocation storeLocation, string storeName = "My");

        IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters);

        IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters);

        /// <summary>A certificate from its base64 body, checked by the validator when one is given.</summary>
        X509Certificate2Tx CreateCertByPublicKeyBase64(string value, IX509CertificateTx2Validator validator = null);
    }

    public interface ICryptoLoggerAdapter
    {
        void LogError(string message);
        void LogError(Exception exception, string message);
        void LogInformation(string message);
        void LogWarning(string message);
        void LogTrace(string message);
    }

}


namespace IxdeTro.Interface.Crypt.EncryptOperations
{
    public interface IIxdeTroEncryptSoap
    {
        void Encrypt( Stream sourceData, Stream encrData, X509Certificate2Tx recipient, X509Certificate2Tx sender, CancellationToken cancellationToken = default);
        void EncryptEln20( Stream sourceData, Stream encrData, X509Certificate2Tx recipient, X509Certificate2Tx sender, CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroEncryptPkcs7
    {
        void Encrypt( Stream sourceData, Stream encrData, IEnumerable<X509Certificate2Tx> certificates, CancellationToken cancellationToken = default, CryptType cryptType = CryptType.Simple, CryptAlgorithm algorithm = CryptAlgorithm.Tx1, bool ignoreSupportCheck = true);
    }

    public interface IIxdeTroEncrypt
    {
        IIxdeTroEncryptRaw Raw { get; }
        IIxdeTroEncryptPkcs7 Pkcs7 { get; }
        IIxdeTroEncryptXml Xml { get; }
        IIxdeTroEncryptSoap Soap { get; }
    }

    public interface IIxdeTroEncryptXml
    {
        void Encrypt( Stream sourceData, Stream encrData, X509Certificate2Tx cert, CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroEncryptRaw
    {
        RawEncryptorParams EncryptData( Stream sourceOf, Stream destination, X509Certificate2Tx sender, X509Certificate2Tx receiver, CancellationToken cancellationToken = default);
    }

}


namespace IxdeTro.Interface.Crypt.DecryptOperations
{
    public interface IIxdeTroDecryptRaw
    {
        void Decrypt(Stream sourceOf, Stream destination, X509Certificate2Tx sender, X509Certificate2Tx receiver, RawEncryptorParams keyAndVectorData, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroDecryptXml
    {
        void Decrypt(Stream encrData, Stream decrData, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroDecrypt
    {
        IIxdeTroDecryptRaw Raw { get; }
        IIxdeTroDecryptPkcs7 Pkcs7 { get; }
        IIxdeTroDecryptXml Xml { get; }
        IIxdeTroDecryptSoap Soap { get; }
    }

    public interface IIxdeTroDecryptSoap
    {
        void Decrypt(Stream encrData, Stream decrData, System.Threading.CancellationToken cancellationToken = default);
        void Decrypt(Stream encrData, Stream decrData, IEnumerable<X509Certificate2Tx> certificatesToDecrypt, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IIxdeTroDecryptPkcs7
    {
        void Decrypt(Stream encrData, Stream decrData, out IRecipientInfo? decryptCertificateInfo, CancellationToken cancellationToken = default, ICertFindParam? useCertificateParams = null);
    }

}


namespace IxdeTro.Interface.ReenroleManager
{
    public interface ITxReenroleManager
    {
        IEnumerable<IStorageInfo> GetStoragesInfo(CspType localCspType, CancellationToken cancellationToken = default);
        X509Certificate2Tx? FindExistingCertificateInToken( ITokenInfo tokenInfo);
        void DeleteContainerFromCsp( CspType cspType, string containerName);
        ICertRequestResult CreateCertificateRequest( CertRequestParams requestParams);
        IShortCertRequestResult CreateCertificateRequest( TokenCertRequestParams requestParams);
        void InstallCertificate(InstallCertificateParams installParams);
        string CreateContainerDublicate( CreateContainerDublicateParams createDublParams);
        void BackupKey(BackupKeyParams backupKeyParams);
    }

}


namespace IxdeTro.Interface.Crl
{
    public interface ITxCrlManager
    {
        CrlData GetCrlRawDataByUrls(IEnumerable<string> urls);
        X509Crl2 GetCrlByBin(byte[] crlData);
        IEnumerable<string> GetCrlUrlsByCertificate(X509Certificate2 cert);
    }

}

namespace IxdeTro.Interface
{
    /// <summary>XML signatures (enveloped XMLDSig and XAdES).</summary>
    public interface IIxdeTroSignXml
    {
        void Sign(Stream contentToSign, Stream signedData, XmlSigner signer, CancellationToken cancellationToken = default);
        void SignXades(Stream contentToSign, Stream signedData, XadesSignData xadesData, CancellationToken cancellationToken = default);
    }

    /// <summary>WS-Security signatures of SOAP messages, one per signer.</summary>
    public interface IIxdeTroSignSoap
    {
        void Sign(Stream contentToSign, Stream signedData, IEnumerable<SoapXmlSigner> signers, CancellationToken cancellationToken = default);
    }

    /// <summary>Groups the verification services.</summary>
    public interface IIxdeTroVerifySign
    {
        IIxdeTroVerifySignPkcs7 Pkcs7 { get; }
        IIxdeTroVerifySignXml Xml { get; }
        IIxdeTroVerifySignSoap Soap { get; }
    }
}

namespace IxdeTro.Interface.Data
{
    /// <summary>A signer of an XML document.</summary>
    public class XmlSigner
    {
        public X509Certificate2Tx Certificate { get; set; }
        /// <summary>Id of the signed block; gives the Reference_ id of the signature.</summary>
        public string AuthorityGuid { get; set; }
        /// <summary>Id of the Signature element.</summary>
        public string Id { get; set; }
    }

    /// <summary>A signer of a SOAP message; Actor names its security header.</summary>
    public class SoapXmlSigner : XmlSigner
    {
        public string Actor { get; set; }
    }

    /// <summary>Certificate and block id of a XAdES signature.</summary>
    public class XadesSignData
    {
        public X509Certificate2Tx Certificate { get; set; }
        public string Guid { get; set; }
    }
}
