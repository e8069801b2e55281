using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl.Entities;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Interface.Support;
using IxdeTro.Interface;
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Model;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using System.Buffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml;
using System;
// Internal service interfaces of the library, written from their implementations and callers.

namespace IxdeTro.InternalInterfaces
{
    internal interface IXmlSign : IDisposable
    {
        byte[] GetHash(int signerIndex = 0, CancellationToken cancellationToken = default);
        void SetSignature(byte[] signature, int signerIndex = 0);
        void WriteEncode(Stream output, CancellationToken cancellationToken = default);
    }

    internal interface ISignHelper
    {
        void MrSignEx(Stream contentToSign, Stream signedData, X509Certificate2Tx certInfo, PkcsSignType signType, CspParams cspParams = null, CancellationToken cancellationToken = default);
        void MrSignByHash(byte[] hashToSign, Stream signedData, X509Certificate2Tx certInfo, bool cadesTsign = false, CancellationToken cancellationToken = default);
        byte[] AddTimeStampToCms(Stream signedData, bool isAttach, X509Certificate2Tx certInfo, CancellationToken cancellationToken);
    }

    internal interface ITimeStampHelper
    {
        byte[] RequestTimeStamp(byte[] signedValueHash, int hashAlgorithm, CancellationToken cancellationToken);
    }

    internal interface IServiceHelper
    {
        ICspVersion GetCspVersion(CspType cspType = CspType.Default);
        ILicenseValidationResult ValidateLicense(CspType cspType = CspType.Default);
    }

    internal interface IX509CertificateFactory
    {
        X509CertificateTx Create(SafeCertContextHandle safeCertContextHandle);
        X509CertificateTx Create(IntPtr handle);
        X509CertificateTx Create(byte[] rawData);
    }

    internal interface IStoreHelper
    {
        X509CertificateTx GetX509Certificate2ByParam(ICertFindParam certFindParam, AdditionalCertParams additionalCertParams, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default);
        X509CertificateTx GetX509Certificate2(byte[] byteArray);
        X509CertificateTx GetX509Certificate2(string base64str);
        void MakeIteratorX509CertByCert(AdditionalCertParams additionalCertParams, Action<X509CertificateTx> certAction, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default);
        void MakeIteratorX509CertByStore(Action<X509CertificateTx> certAction, StoreHandle storeHandle, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default);
        void StoreHandler(StoreLocation storeLocation, string nameOfStore, Action<StoreHandle> storeAction);
        TResult StoreHandlerFunc<TResult>(StoreLocation storeLocation, string nameOfStore, Func<StoreHandle, TResult> storeAction);
        IEnumerable<X509Certificate2Tx> GetCertsInfoFromStoreMsg(Stream msg, IX509CertificateTx2Validator validator = null, CancellationToken cancellationToken = default);
        SafeCryptMsgHandle LoadMsgAndGetMsgHandleToDecode(Stream sign, Stream content = null, CancellationToken cancellationToken = default, uint dwMsgType = 0, uint dwFlags = 0);
        StoreHandle GetStoreHandleFromMsg(SafeCryptMsgHandle hMsg);
    }

    internal interface IXmlSignHelper
    {
        XmlNode SignXml(XmlDocument xmlDoc, XmlSigner certInfo, XmlDocType docType, bool bSilentFlag, CancellationToken cancellationToken = default, SoapXmlSigner? signer = null, bool skipReference = false);
        XmlDocument GetEncryptBlock(CERT_CONTEXT pCert);
        byte[] CalculateBodyHash(XmlDocument xmlDoc, XmlDocType docType, int hashAlgorithm, CancellationToken cancellationToken = default);
    }

    internal interface IXDocXmlSignHelper
    {
        XElement SignXml( byte[] bodyHash, XmlSigner certInfo, XmlDocType docType, bool bSilentFlag, XDocument xmlDocument, CancellationToken cancellationToken = default, SoapXmlSigner signer = default, bool skipReference = false);
        (XElement, string?) GetSignedInfo(byte[] bodyHash, int hashAlgorithm, XmlDocType docType, XmlSigner? signer = null, bool skipReference = false, XElement[]? nodesToTransform = default);
        XElement CreateSignatureElement( nint certContext, XElement nodeSignInfo, string? referenceId, byte[] signature, XmlDocType docType, XmlSigner signer, XElement? qualifyingProperties = default, string? propGuid = default);
        (string?, XElement?, XElement?) CreateXmlQualifyingProperties( XmlSigner certInfo, byte[] certBody, XmlDocType docType, int hashAlgorithm, XDocument xmlDocument, CancellationToken cancellationToken = default);
        byte[] GetCanonicalizeSignedInfo(XElement signedInfoNode, XmlDocType docType);
        byte[] CalculateElementHash(Stream xmlDoc, string prefixes, XmlDocType docType, nint certContext, Stream? textNodesStream = null, CancellationToken cancellationToken = default);
        byte[] CalculateElementHash(Stream prepared, string prefixesForTransform, XmlDocType type, int hashAlgorithm, Stream? textNodesStream = null, CancellationToken cancellationToken = default);
        byte[] CalculateElementHash(XElement xmlDoc, XmlDocType docType, int hashAlgorithm, Stream? textNodesStream = null, CancellationToken cancellationToken = default);
        XElement SignXades( byte[] bodyHash, X509Certificate2Tx cert, string signGuid, string rootId, bool bSilentFlag, XDocument xmlDocument, CancellationToken cancellationToken = default);
        byte[] HashData(byte[] data, int hashAlgorithm, CancellationToken cancellationToken);
    }

}

namespace IxdeTro.Interface.Support.CertInfo
{
    internal interface ICertInfoCreator
    {
        ICertInfo CreateCertInfo(X509Certificate2Tx certificate, bool fillRootInfo = true);
        void FillRootInfo(X509Certificate2Tx certificate, ICertInfo certInfo);
        string GetCertProviderName(X509Certificate2Tx certificate);
        (DateTime? NotBeforePrivateKey, DateTime? NotAfterPrivateKey) GetPrivateKeyUsagePeriod(X509Certificate2Tx certificate);
        bool GetCryptoProLicenceInfo(X509Certificate2Tx certificate);
        bool GetExtendedKeyUsage(X509Certificate2Tx certificate);
    }

}

namespace IxdeTro.InternalInterfaces.Crl
{
    internal interface ICrlDownloader
    {
        int Timeout { get; }
        byte[] CrlDownload(string url);
    }

    internal interface ICrlParser
    {
        X509Crl2 Parse(byte[] rawData);
    }

}
