/*
 * Builds XML digital signatures whose key and hash operations go through a native crypto API, and
 * also an unfilled XML encryption template. SignXml drives the flow: it acquires the certificate's
 * private key, lets the certificate choose the hash algorithm, and digests the canonicalized
 * document. It then builds a SignedInfo carrying that digest, canonicalizes and signs it, and
 * wraps everything in a Signature element. For plain XML with an authority GUID, XAdES signed
 * properties are added and their digest becomes a second Reference. For SOAP, the Signature is
 * placed inside a WS-Security header. Each builder returns a node owned by its own new
 * XmlDocument.
 */
using System;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Xml;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Extensions;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Model;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.CommonModel.Helpers;
using NativeLibs.Interfaces.Handles;

namespace IxdeTro.Helper;

internal class XmlSignHelper : IXmlSignHelper
{
    /// <summary>
    /// Native API used to acquire the private key, create the hash object and read the last error
    /// code.
    /// </summary>
    private readonly IElraVo _cryptoNativeApi;
    /// <summary>
    /// Passed both to key acquisition and to every HashHelper call.
    /// </summary>
    private readonly IVellaTecTokenLogon _tokenLogon;
    private readonly ICryptoLoggerAdapter _logger;

    public XmlSignHelper(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon,
        ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _tokenLogon = tokenLogon;
        _logger = logger;
    }

    /// <summary>
    /// Returns a Signature element for XML, or a Security element wrapping it for SOAP. The node
    /// belongs to a new XmlDocument, so the caller must import it before inserting it. For SOAP, a
    /// signer must be supplied, because its Actor is read and it is cast to SoapXmlSigner.
    /// </summary>
    public XmlNode SignXml(XmlDocument xmlDoc, XmlSigner certInfo, XmlDocType docType,
        bool bSilentFlag, CancellationToken cancellationToken = default,
        SoapXmlSigner? signer = null, bool skipReference = false)
    {
        // These are passed by ref; their starting values go into the native call and may be
        // overwritten by it.
        var hCryptProvHandle = new SafeCryptProvHandle();
        var bDoNotUseCachedKey = true;
        var dWCertPrivateFlags = 1u;

        var acquireFlags = 0x5;

        // When bSilentFlag is set, an extra bit is added to the acquire flags.
        if (bSilentFlag)
            acquireFlags |= 0x40;

        // Raw pointer to the certificate context. It is used with no added reference, so
        // certInfo.Certificate must stay alive until signing ends.
        IntPtr hCertContext = certInfo.Certificate.InnerHandle.DangerousGetHandle();
        cancellationToken.Check(_logger);
        if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(hCertContext, acquireFlags, IntPtr.Zero, ref hCryptProvHandle,
                ref dWCertPrivateFlags, ref bDoNotUseCachedKey, _tokenLogon))
        {
            // A key that cannot be acquired is logged and rethrown with the native last error
            // code.
            throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
        }

        // The provider handle is disposed only after hashing and signing are done inside this
        // block.
        using (hCryptProvHandle)
        {
            var cert = (CERT_CONTEXT)Marshal.PtrToStructure(hCertContext, typeof(CERT_CONTEXT))!;
            // The certificate's CERT_INFO is unmarshalled so that the algorithm selector can pick
            // the hash algorithm from it.
            var certInfoStruct = (CERT_INFO)Marshal.PtrToStructure(cert.pCertInfo, typeof(CERT_INFO))!;
            var algSelector = new CryptParamSelector();
            // The selected HashAlgorithm drives every digest below, the native hash object and the
            // algorithm URIs written into SignedInfo.
            algSelector.InitializeCryptParams(certInfoStruct);

            cancellationToken.Check(_logger);
            // Подготавливаем подписываемый блок, временные копии подписи и бинарнего представления раб сетификата
            var certBody = new byte[cert.cbCertEncoded];
            // DER certificate bytes. They feed the XAdES certificate digest, the X509Certificate
            // element and, for SOAP, the security token.
            Marshal.Copy(cert.pbCertEncoded, certBody, 0, cert.cbCertEncoded);

            // All three items are null unless docType is Xml and certInfo has a non-empty
            // AuthorityGuid.
            var (guidId, newBodyClone, qualProps) = CreateXmlQualifyingProperties(certInfo, certBody, docType,
                algSelector.HashAlgorithm, cancellationToken);
            var bodyHash = CalculateBodyHash(xmlDoc, docType, algSelector.HashAlgorithm, cancellationToken);

            // Set only when a signer is given, skipReference is false and the signer's
            // AuthorityGuid is non-empty. For example, AuthorityGuid "abc" gives "Reference_abc".
            // The same value becomes the SOAP Reference Id and the authority referenceId text.
            var referenceId = signer is not null && !skipReference && (!string.IsNullOrEmpty(signer.AuthorityGuid))
                ? "Reference_" + signer.AuthorityGuid
                : null;
            //Формируем SignInfo блок подписи
            var signedInfo = CreateSignedInfoNode(bodyHash, signer?.Id, docType, algSelector.HashAlgorithm,
                referenceId, newBodyClone);

            //Canonicalize - SignInfo
            var canonicalizeBodySig = GetCanonicalizeSignedInfo(signedInfo);

            // The hash object is created in the acquired provider, so the signature comes from the
            // certificate's key. No key handle is attached to the hash itself.
            if (!_cryptoNativeApi.CryptCreateHash(hCryptProvHandle,
                    algSelector.HashAlgorithm,
                    SafeKeyHandle.InvalidHandle,
                    CryptCreateHashFlags.None,
                    out var hashHandle))
            {
                // Failure is logged and thrown with error code CreateHashFailed and the native
                // last error.
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CreateHashFailed,
                    "Не удалось получить объект-хэш", _cryptoNativeApi.GetLastError), _logger);
            }

            using (hashHandle)
            {
                cancellationToken.Check(_logger);
                // Only the canonical SignedInfo bytes are signed. The document is covered
                // indirectly, through the digest stored in SignedInfo.
                var signature = SignatureHelper.CalculateSignature(_cryptoNativeApi, hashHandle, canonicalizeBodySig, _logger);
                
                // For SOAP with a signer, the signer supplies the Actor and AuthorityGuid.
                // Otherwise certInfo is used, and its AuthorityGuid decides whether the authority
                // block is added.
                var result = CreateSignatureNode(signedInfo, signature, docType, certBody,
                    docType == XmlDocType.Soap && signer is not null ? signer : certInfo, referenceId, qualProps, guidId);
                if (docType == XmlDocType.Soap)
                {
                    // The signature value is already computed, so wrapping it in the Security
                    // header does not change what was signed.
                    result = CreateSecurityBlock(result, cert, signer!.Actor);
                }
                return result;
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    private (string? sigId, XmlDocument? sigNewFileImport, XmlDocument? sigNewFileImportXadesProperty)
        CreateXmlQualifyingProperties(XmlSigner certInfo,
            byte[] certBody,
            XmlDocType docType, int hashAlgorithm,
            CancellationToken cancellationToken = default)
    {
        // Returning nulls means no XAdES properties: SignedInfo gets one Reference, and Signature
        // gets no Id and no QualifyingProperties.
        if (docType != XmlDocType.Xml || string.IsNullOrEmpty(certInfo.AuthorityGuid))
            return (null, null, null);

        // One identifier links four values: the Signature Id, the QualifyingProperties Target
        // "#Id-…", the SignedProperties Id "Id-…-SignedProperties", and the URI of the Reference
        // built below.
        var sigId = "Id-" + Guid.NewGuid();
        var sigNewFileImportXadesProperty =
            CreateSignedProperties(sigId, hashAlgorithm, certInfo.Certificate, certBody);

        // SignedProperties is digested as a standalone document with the Xml branch of
        // CalculateBodyHash. It therefore gets the same namespace rewriting and newline
        // normalization as a signed document body.
        var bodyHash =
            CalculateBodyHash(sigNewFileImportXadesProperty, docType, hashAlgorithm, cancellationToken);

        // GetAlgoMethod is destructured elsewhere as (signMethod, digestMethod); here its second
        // item is taken and written as a DigestMethod.
        var digestMethodValue = SignatureHelper.GetAlgoMethod(hashAlgorithm).Item2;
        // This Reference is created without a namespace in its own document. CreateSignedInfoNode
        // later appends it to SignedInfo after the body Reference.
        var xml = new XmlDocument();
        var xadesReferenceNode = xml.CreateElement("Reference");
        xml.AppendChild(xadesReferenceNode);
        xadesReferenceNode.SetAttribute("Type", "http://uri.etsi.org/01903#SignedProperties");
        xadesReferenceNode.SetAttribute("URI", "#" + sigId + "-SignedProperties");

        var transform = xml.CreateElement("Transforms");
        xadesReferenceNode.AppendChild(transform);
        var transformValue = xml.CreateElement("Transform");
        transform.AppendChild(transformValue);
        transformValue.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");
        
        var digestMethodNode = xml.CreateElement("DigestMethod");
        xadesReferenceNode.AppendChild(digestMethodNode);
        digestMethodNode.SetAttribute("Algorithm", digestMethodValue);

        var digestValueNode = xml.CreateElement("DigestValue");
        digestValueNode.InnerText = Convert.ToBase64String(bodyHash);
        xadesReferenceNode.AppendChild(digestValueNode);
        
        var newFileImportXml = new XmlDocument();
        var xadesQualifyingPropsNode = newFileImportXml.CreateElement("xades", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
        xadesQualifyingPropsNode.SetAttribute("Target", "#" + sigId);
        xadesQualifyingPropsNode.SetAttribute("xmlns:xades", "http://uri.etsi.org/01903/v1.3.2#");
        newFileImportXml.AppendChild(xadesQualifyingPropsNode);
        
        // SignedProperties belongs to another document, so it must be imported (a deep copy)
        // before it can become a child of QualifyingProperties.
        var importNode = newFileImportXml.ImportNode(sigNewFileImportXadesProperty.DocumentElement!, true);
        xadesQualifyingPropsNode.AppendChild(importNode);
        
        return (sigId, xml, newFileImportXml);
    }

    // ReSharper disable once InconsistentNaming
    private XmlDocument CreateSignedProperties(string guidId, int hashAlgorithm, X509Certificate2Tx cert, byte[] certBody)
    {
        // ReSharper disable once IdentifierTypo
        const string xadesnamespaces = "http://uri.etsi.org/01903/v1.3.2#";

        var digestMethodValue = SignatureHelper.GetAlgoMethod(hashAlgorithm).Item2;

        using var ms = new MemoryStream(certBody);
        // Digest of the DER certificate bytes, computed with the hash algorithm mapped from the
        // selected GOST identifier.
        var certHash = HashHelper.HashDataByAlg(ms, HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon, _logger);

        const string prefix = "xades";
        const string ns = xadesnamespaces;
        const string top_level_node = "SignedProperties";
        const string suffix_id = "-SignedProperties";
 
        var xml = new XmlDocument();
        var propertyNode = xml.CreateElement(prefix, top_level_node, ns);
        // The Id must equal the Reference URI built in CreateXmlQualifyingProperties minus its
        // leading "#".
        propertyNode.SetAttribute("Id", guidId + suffix_id);
        xml.AppendChild(propertyNode);

        var signedSignatureProps = xml.CreateElement(prefix, "SignedSignatureProperties", ns);
        propertyNode.AppendChild(signedSignatureProps);

        var signingTime = xml.CreateElement(prefix, "SigningTime", ns);
        // Local time with its UTC offset, at second precision.
        signingTime.InnerText = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        signedSignatureProps.AppendChild(signingTime);

        var signingCertificate = xml.CreateElement(prefix, "SigningCertificate", ns);
        signedSignatureProps.AppendChild(signingCertificate);

        var certificateNode = xml.CreateElement(prefix, "Cert", ns);
        signingCertificate.AppendChild(certificateNode);


        var certDigestNode = xml.CreateElement(prefix, "CertDigest", ns);
        certificateNode.AppendChild(certDigestNode);

        var certDigestMethod = xml.CreateElement(prefix, "DigestMethod", ns);
        certDigestMethod.SetAttribute("Algorithm", digestMethodValue);
        certDigestNode.AppendChild(certDigestMethod);

        var certDigestValue = xml.CreateElement(prefix, "DigestValue", ns);
        certDigestValue.InnerText = Convert.ToBase64String(certHash);
        certDigestNode.AppendChild(certDigestValue);

        var issuerSerial = xml.CreateElement(prefix, "IssuerSerial", ns);
        certificateNode.AppendChild(issuerSerial);

        var x509IssuerName = xml.CreateElement(prefix, "X509IssuerName", ns);
        x509IssuerName.InnerText = cert.IssuerName.Name;
        issuerSerial.AppendChild(x509IssuerName);

        var x509SerialNumber = xml.CreateElement(prefix, "X509SerialNumber", ns);
        // SerialNumber is a hex string and is written as a decimal integer. For example, "0A1F"
        // becomes 2591.
        x509SerialNumber.InnerText = BigInteger.Parse(cert.SerialNumber, NumberStyles.HexNumber).ToString();
        issuerSerial.AppendChild(x509SerialNumber);
        return xml;
    }

    /// <summary>
    /// Builds an XML encryption skeleton: a GOST 28147 content method, a transport key method, and
    /// the recipient certificate in the key's KeyInfo. CipherValue is left empty, and no data or
    /// key is encrypted here.
    /// </summary>
    public XmlDocument GetEncryptBlock(CERT_CONTEXT pCert)
    {
        var xmlDoc = new XmlDocument();
        var encryptedData = xmlDoc.CreateElement("EncryptedData");
        // The namespace is set as a plain xmlns attribute. The elements themselves are created
        // without a namespace, and it takes effect when the document is serialized.
        encryptedData.SetAttribute("xmlns", "http://www.w3.org/2001/04/xmlenc#");
        encryptedData.SetAttribute("Type", "http://www.w3.org/2001/04/xmlenc#Element");
        xmlDoc.AppendChild(encryptedData);

        var encryptionMethod = xmlDoc.CreateElement("EncryptionMethod");
        encryptionMethod.SetAttribute("Algorithm", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147");
        encryptedData.AppendChild(encryptionMethod);

        var ki = xmlDoc.CreateElement("KeyInfo");
        ki.SetAttribute("xmlns", "http://www.w3.org/2000/09/xmldsig#");
        encryptedData.AppendChild(ki);

        var encryptedKey = xmlDoc.CreateElement("EncryptedKey");
        encryptedKey.SetAttribute("xmlns", "http://www.w3.org/2001/04/xmlenc#");
        ki.AppendChild(encryptedKey);

        var keyEncryptionMethod = xmlDoc.CreateElement("EncryptionMethod");
        keyEncryptionMethod.SetAttribute("Algorithm", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001");
        encryptedKey.AppendChild(keyEncryptionMethod);

        var encryptedKeyInfo = xmlDoc.CreateElement("KeyInfo");
        encryptedKeyInfo.SetAttribute("xmlns", "http://www.w3.org/2000/09/xmldsig#");
        encryptedKey.AppendChild(encryptedKeyInfo);

        var x509Data = xmlDoc.CreateElement("X509Data");
        encryptedKeyInfo.AppendChild(x509Data);

        var x509Certificate = xmlDoc.CreateElement("X509Certificate");
        x509Data.AppendChild(x509Certificate);

        var cert = new byte[pCert.cbCertEncoded];
        // The recipient certificate is copied from unmanaged memory as its DER bytes.
        Marshal.Copy(pCert.pbCertEncoded, cert, 0, pCert.cbCertEncoded);

        x509Certificate.InnerText = Convert.ToBase64String(cert);

        var cipherData = xmlDoc.CreateElement("CipherData");
        encryptedKey.AppendChild(cipherData);

        var cipherValue = xmlDoc.CreateElement("CipherValue");
        cipherData.AppendChild(cipherValue);

        return xmlDoc;
    }

    /// <summary>
    /// Produces a Security element holding a BinarySecurityToken with the Base64 DER certificate,
    /// followed by an imported copy of the signature. The token's Id is the actor string, which is
    /// also the target of the "#" + Actor reference written into KeyInfo by CreateSignatureNode.
    /// </summary>
    internal XmlNode CreateSecurityBlock(XmlNode signatureNode, CERT_CONTEXT cContext, string actor)
    {
        const string wssNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        const string soapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        // <wsse:Security xmlns:S="http://schemas.xmlsoap.org/soap/envelope/" 
        // soapenv:actor="http://smev.gosuslugi.ru/actors/smev" xmlns:wsse="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd">
        // <wsse:BinarySecurityToken xmlns:wsu="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" 
        // EncodingType="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary" 
        // ValueType="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3" wsu:Id="soapenv:actor">
        var securityBlock = new XmlDocument();
        // Security is created in the WSS namespace without a prefix. The xmlns:S declaration binds
        // the SOAP envelope namespace that the actor attribute belongs to.
        var securityNode = securityBlock.CreateElement("Security", wssNamespace);
        securityNode.SetAttribute("xmlns:S", soapNamespace);
        securityNode.SetAttribute("actor", soapNamespace, actor);
        securityBlock.AppendChild(securityNode);
        var cert = new byte[cContext.cbCertEncoded];
        Marshal.Copy(cContext.pbCertEncoded, cert, 0, cContext.cbCertEncoded);

        // ReSharper disable once IdentifierTypo
        const string xsuNamespace =
            "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";


        var binarySecurityToken = securityBlock.CreateElement("BinarySecurityToken", wssNamespace);
        binarySecurityToken.SetAttribute("xmlns:wsu", xsuNamespace);
        securityNode.AppendChild(binarySecurityToken);
        binarySecurityToken.InnerText = Convert.ToBase64String(cert);
        binarySecurityToken.SetAttribute("EncodingType",
            "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
        binarySecurityToken.SetAttribute("ValueType",
            "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
        // The Id attribute is in the WSS utility namespace, declared above as xmlns:wsu.
        binarySecurityToken.SetAttribute("Id", xsuNamespace, actor);

        // A deep import is needed because signatureNode belongs to another document.
        var importedSignature = securityBlock.ImportNode(signatureNode, true);
        securityNode.AppendChild(importedSignature);
        return securityBlock.DocumentElement!;
    }

    /// <summary>
    /// Children are added in this order: SignedInfo, SignatureValue, KeyInfo, then an optional
    /// Object. SignedInfo is imported unchanged, because its canonical bytes were signed before
    /// this call.
    /// </summary>
    internal XmlNode CreateSignatureNode(XmlNode signedInfoNode, byte[] signature,
        XmlDocType docType,
        byte[] certBody, XmlSigner signer, string? referenceId,
        XmlDocument? qualPropsNode = null, string? propsGuid = null)
    {
        // ReSharper disable once StringLiteralTypo
        const string dsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        // Создание документа SignatureNode
        var xmlDoc = new XmlDocument();

        var signatureNode = xmlDoc.CreateElement("Signature");

        // Only the XAdES case passes propsGuid, so the QualifyingProperties Target resolves to
        // this Id.
        if (!string.IsNullOrEmpty(propsGuid))
            signatureNode.SetAttribute("Id", propsGuid);

        // The dsig namespace is set as a plain default xmlns attribute. Unprefixed children were
        // created without a namespace and fall under it when the XML is serialized.
        signatureNode.SetAttribute("xmlns", dsigNamespace);

        var importnode = xmlDoc.ImportNode(signedInfoNode, true);
        xmlDoc.AppendChild(signatureNode);
        signatureNode.AppendChild(importnode);

        var signatureValue = xmlDoc.CreateElement("SignatureValue");
        signatureValue.InnerText = Convert.ToBase64String(signature);
        signatureNode.AppendChild(signatureValue);

        XmlNode keyInfoNode = xmlDoc.CreateElement("KeyInfo");
        signatureNode.AppendChild(keyInfoNode);

        // SOAP KeyInfo does not embed the certificate; it points at the BinarySecurityToken in the
        // Security header. The cast requires signer to be a SoapXmlSigner.
        if (docType == XmlDocType.Soap)
        {
            var securityTokenReference = xmlDoc.CreateElement("wsse", "SecurityTokenReference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            keyInfoNode.AppendChild(securityTokenReference);
            var sref = xmlDoc.CreateElement("wsse", "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            securityTokenReference.AppendChild(sref);
            sref.SetAttribute("URI", "#" + ((SoapXmlSigner)signer).Actor);
            sref.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
        }
        else if(docType == XmlDocType.Xml)
        {
            var x509Data = xmlDoc.CreateElement("X509Data");
            keyInfoNode.AppendChild(x509Data);
            var x509Certificate = xmlDoc.CreateElement("X509Certificate");
            x509Certificate.InnerText = Convert.ToBase64String(certBody);
            x509Data.AppendChild(x509Certificate);
        }
            
        // The authority block is written only when the signer carries a non-empty AuthorityGuid.
        if (!string.IsNullOrEmpty(signer.AuthorityGuid))
        {
            const string signatureTypesNamespace = "urn:ru:fss:integration:types:signature:v01";
            const string mchdNamespace = "urn:ru:fss:integration:types:mchd:v01";
            // The prefixes differ by format: "urn" and "urn1" for SOAP, "sign" and "mchd" for XML.
            // The namespaces are the same in both.
            var otherPrefix = docType == XmlDocType.Soap ? "urn" : "sign"; 
            var otherPrefixMchd = docType == XmlDocType.Soap ? "urn1" : "mchd"; 
            // For SOAP, Object is unprefixed and sits under the default dsig declaration. For XML,
            // it is ds:Object with its own xmlns:ds.
            var objectNode = docType == XmlDocType.Soap
                ? xmlDoc.CreateElement("Object")
                : xmlDoc.CreateElement("ds", "Object", dsigNamespace);
            signatureNode.AppendChild(objectNode);
            if (docType == XmlDocType.Xml)
            {
                objectNode.SetAttribute("xmlns:ds", dsigNamespace);
                
                // In the XAdES case, QualifyingProperties comes first inside Object, before the
                // authorities element.
                if (qualPropsNode is not null)
                {
                    var importedQualProps = xmlDoc.ImportNode(qualPropsNode.DocumentElement!, true);
                    objectNode.AppendChild(importedQualProps);
                }
            }

            var authorities = xmlDoc.CreateElement(otherPrefix, "authorities", signatureTypesNamespace);
            objectNode.AppendChild(authorities);
            // Both prefixes are declared explicitly on authorities, so the mchd elements below
            // resolve without further declarations.
            authorities.SetAttribute("xmlns:" + otherPrefix, signatureTypesNamespace);
            authorities.SetAttribute("xmlns:" + otherPrefixMchd, mchdNamespace);

            var authority = xmlDoc.CreateElement(otherPrefix, "authority", signatureTypesNamespace);
            authorities.AppendChild(authority);
            // Present only when SignXml built a referenceId.
            if (referenceId is not null)
            {
                var referenceIdNode = xmlDoc.CreateElement(otherPrefix, "referenceId", signatureTypesNamespace);
                referenceIdNode.InnerText = referenceId;
                authority.AppendChild(referenceIdNode);
            }

            var powerOfAttorneyLink = xmlDoc.CreateElement(otherPrefixMchd, "powerOfAttorneyLink", mchdNamespace);
            authority.AppendChild(powerOfAttorneyLink);

            var uuid = xmlDoc.CreateElement(otherPrefixMchd, "uuid", mchdNamespace);
            uuid.InnerText = signer.AuthorityGuid;
            powerOfAttorneyLink.AppendChild(uuid);
        }

        return xmlDoc.DocumentElement!;
    }

    /// <summary>
    /// Canonicalizes SignedInfo on its own, as the native signature input. The node is reparsed
    /// from OuterXml into a fresh whitespace-preserving document before the exclusive C14N
    /// transform is applied.
    /// </summary>
    internal byte[] GetCanonicalizeSignedInfo(XmlNode signedInfoNode)
    //Преобразования Exclusive XML Canonicalization
    {
        var xmlInput = new XmlDocument() { PreserveWhitespace = true };

        var outerXml = signedInfoNode.OuterXml;
        xmlInput.LoadXml(outerXml);
        var canonicalizationTransform = new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform();
        canonicalizationTransform.LoadInput(xmlInput);
        var str = new StreamReader((MemoryStream)canonicalizationTransform.GetOutput()!).ReadToEnd();
        //Требования ответа
        str = str.Replace("<SignedInfo>", "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">");
        return Encoding.ASCII.GetBytes(str);
    }

    /// <summary>
    /// Returns the digest of the document's canonical form. The root is imported into a new
    /// document first, so the namespace attributes added below never alter the caller's xmlDoc. A
    /// document without a root is logged and rejected with TxArgumentException.
    /// </summary>
    public byte[] CalculateBodyHash(XmlDocument xmlDoc, XmlDocType docType, int hashAlgorithm,
        CancellationToken cancellationToken = default)
    {
        var xmlInput = new XmlDocument { PreserveWhitespace = true };

        var importedNode = xmlInput.ImportNode(
            xmlDoc.DocumentElement ??
            throw LoggerHelper.LogException(new TxArgumentException(nameof(XmlDocument.DocumentElement)), _logger), true);
        xmlInput.AppendChild(importedNode);

        var xmlDocumentElement = xmlInput.DocumentElement;
        if (docType == XmlDocType.Xml)
        {
            var existingAttributes = xmlInput.DocumentElement?.Attributes;

            if (existingAttributes is not null)
            {
                var xmlnsManager = new XmlNamespaceManager(xmlInput.NameTable);
                // Each root attribute other than plain xmlns is treated as a prefix-to-URI pair,
                // using its local name and value. Every element with that prefix whose parent is
                // in a different namespace then gets the declaration written on itself. Example:
                // for root xmlns:a="urn:x", an a:item under an element of another namespace
                // receives xmlns:a="urn:x".
                foreach (XmlAttribute attribute in existingAttributes)
                {
                    var xmlNamespace = new XmlNamespace { prefix = attribute.LocalName, uri = attribute.InnerText };

                    if (!attribute.LocalName.Equals("xmlns"))
                    {
                        xmlnsManager.AddNamespace(attribute.LocalName, attribute.InnerText);

                        var nodeList = xmlInput.SelectNodes("//" + xmlNamespace.prefix + ":*", xmlnsManager);

                        if (nodeList is not null)
                        {
                            foreach (XmlElement item in nodeList)
                            {
                                //В SPO требуется вывести определения namespace для случая если parent
                                //и child namespace не совпадают
                                if (item.ParentNode?.NamespaceURI != item.NamespaceURI)
                                {
                                    item.SetAttribute("xmlns:" + xmlNamespace.prefix, xmlNamespace.uri);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Outside the Xml branch, only the WSS utility namespace is declared on the root
            // before canonicalization.
            xmlDocumentElement?.SetAttribute("xmlns:wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
        }

        var canonicalizationTransform = new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform();
        canonicalizationTransform.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
        // The modified tree is serialized to text and given to the transform as UTF-16 bytes.
        canonicalizationTransform.LoadInput(new MemoryStream(Encoding.Unicode.GetBytes(xmlInput.OuterXml)));
        var canonicalized = (MemoryStream)canonicalizationTransform.GetOutput();
        try
        {
            // For Xml, the canonical output is reloaded and rewritten with "\n" newlines, no XML
            // declaration and UTF-8 without a BOM. That rewritten form is what gets hashed. The
            // other formats hash the canonical output as it is.
            if (docType == XmlDocType.Xml)
            {
                canonicalized.Position = 0;
                xmlInput.Load(canonicalized);
                var xmlWriterSettings = new XmlWriterSettings
                {
                    NewLineChars = "\n",
                    OmitXmlDeclaration = true,
                    Encoding = new UTF8Encoding(false)
                };

                using var memoryNewln = new MemoryStream();
                using (var writer = XmlWriter.Create(memoryNewln, xmlWriterSettings))
                {
                    xmlInput.Save(writer);
                }

                memoryNewln.Position = 0;

                return HashHelper.HashDataByAlg(memoryNewln, HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon, _logger, cancellationToken);
            }

            return HashHelper.HashDataByAlg(canonicalized, HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon, _logger, cancellationToken);
        }
        finally
        {
            // The canonical stream is disposed on both return paths and on failure.
            canonicalized?.Dispose();
        }
    }

    /// <summary>
    /// Builds a SignedInfo with one Reference to the signed content. It has enveloped-signature and
    /// exclusive C14N transforms, plus the digest. The algorithm URIs come from the selected hash
    /// algorithm.
    /// </summary>
    internal XmlNode CreateSignedInfoNode(byte[] hash, string? idReference, XmlDocType docType,
        int hashAlgorithm, string? referenceId, XmlDocument? refNode = null)
    {
        var (signMethod, digestMethod) = SignatureHelper.GetAlgoMethod(hashAlgorithm);

        var xmlDoc = new XmlDocument();

        var signedInfo = xmlDoc.CreateElement("SignedInfo");
        xmlDoc.AppendChild(signedInfo);

        var canonMethod = xmlDoc.CreateElement("CanonicalizationMethod");
        signedInfo.AppendChild(canonMethod);
        canonMethod.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");

        var signatureMethod = xmlDoc.CreateElement("SignatureMethod");
        signedInfo.AppendChild(signatureMethod);
        signatureMethod.SetAttribute("Algorithm", signMethod);

        var reference = xmlDoc.CreateElement("Reference");
        signedInfo.AppendChild(reference);
        
        // For Xml, an empty URI references the whole document. For SOAP, the URI points at an
        // element Id; for example, idReference "body" gives "#body".
        reference.SetAttribute("URI", docType == XmlDocType.Soap ? "#" + idReference : "");


        if (docType == XmlDocType.Soap && referenceId is not null)
        {
            // The Reference Id is set only for SOAP. An XML authority referenceId therefore has no
            // matching Reference Id in SignedInfo.
            reference.SetAttribute("Id", referenceId);
        }

        var transforms = xmlDoc.CreateElement("Transforms");
        reference.AppendChild(transforms);
        
        var transform = xmlDoc.CreateElement("Transform");
        transforms.AppendChild(transform);
        transform.SetAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");

        var c14nTransform = xmlDoc.CreateElement("Transform");
        transforms.AppendChild(c14nTransform);
        c14nTransform.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");

        var digestMethodNode = xmlDoc.CreateElement("DigestMethod");
        reference.AppendChild(digestMethodNode);
        digestMethodNode.SetAttribute("Algorithm", digestMethod);

        var digestValue = xmlDoc.CreateElement("DigestValue");
        digestValue.InnerText = Convert.ToBase64String(hash);
        reference.AppendChild(digestValue);

        if (refNode is not null)
        {
            // The optional XAdES Reference is imported and appended as the second Reference, so it
            // is covered by the signature over SignedInfo.
            var importNode = xmlDoc.ImportNode(refNode.DocumentElement!, true);
            signedInfo.AppendChild(importNode);
        }

        return xmlDoc.DocumentElement!;
    }
}
