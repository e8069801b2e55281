using System.Collections.Generic;
using System.IO;
using System.Threading;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using Processor.Interfaces.DTO.CertOperation.Common;
using Processor.Interfaces.DTO.CertOperation.GetUninstalledTokenCertificates;

namespace TA.IxdeTro.Abstractions
{
    /// <summary>
    /// The crypto library's callbacks for a PIN and a container name; PINs go to the tray until the
    /// client asks to enter them itself.
    /// </summary>
    public interface ICrossCryptoCallback : ICrossCryptoTokenLogon, ICrossCryptoContainerNameEnquirer
    {
        void SwitchBehaviourToClientHandling();
    }

    /// <summary>The "IxdeTroAdapterSettings" section of the agent's settings.</summary>
    public interface IIxdeTroAdapterSettings
    {
        List<string> AllowCertIssuerInn { get; }
        bool EnableFiltration { get; }
        bool IsAllCertFirstPeron { get; }
    }

    /// <summary>How a certificate is searched: by which field, and that field's value.</summary>
    public interface ICertFindParams
    {
        string DataToSearch { get; set; }
        Enums.CertParams TypeToSearchBy { get; set; }
    }
}

namespace TA.IxdeTro.Abstractions.Enums
{
    public enum CertParams
    {
        Thumbprint = 0,
        Thumb = 0,
        SerialNumber = 1,
        Base64Str = 2
    }
}

namespace TA.IxdeTro.Abstractions.CryptoOperationAdapter
{
    public interface ITokenFunctions
    {
        CryptAlgorithm GetCryptAlgorithm(ITokenInfo tokenInfo);
    }

    public interface IPkcs7DecryptAdapter
    {
        void Decrypt(Stream inputData, Stream outputData, string thumb, CancellationToken cancellationToken);
    }
}

namespace TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations
{
    public interface ICertSearcher
    {
        bool TryGetCertTokenBySerialNumber(string serialNumber, out X509Certificate2Tx cert);
    }

    public interface ICertValidator
    {
        bool IsCertFirstPerson(X509Certificate2Tx cert);
        bool IsCertNewQES(X509Certificate2Tx cert);
    }

    public interface ICertConverter
    {
        StoredCertExtInfos ConvertX509CertTxToStoredCertExt(IEnumerable<X509Certificate2Tx> storedCerts, CancellationToken cancellationToken);
        StoredCertInfos ConvertX509CertTxToStoredCert(IEnumerable<X509Certificate2Tx> storedCerts, CancellationToken cancellationToken);
        TokenCertDesc ConvertX509CertTxToTokenCertDesc(X509Certificate2Tx storedCert, string containerName);
    }
}
