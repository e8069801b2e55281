/*
 * Builds XML digital signature elements for three document kinds (plain XML, SOAP and XAdES) and
 * computes the digests and signature values that go into them. SignXml first reads the
 * certificate's native context and picks the hash algorithm from the certificate info. It then
 * optionally builds qualifying properties, wraps a body hash the caller already computed in
 * SignedInfo, canonicalizes and signs it with the certificate's private key, and wraps the result,
 * adding a WS-Security header for SOAP. SignXades has its own order: signed properties and KeyInfo
 * are hashed into SignedInfo, SignedInfo is signed, and the SignatureValue hash is timestamped
 * into unsigned properties. Key acquisition and hashing go through the injected native API and
 * token logon objects.
 */
using System;
using System.Buffers;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Linq;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.Helper;

internal class XDocXmlSignHelper : IXDocXmlSignHelper
{
	/// <summary>
	/// Passed by reference to CryptAcquireCertificatePrivateKey in both signing paths, so that call
	/// may overwrite the local copy.
	/// </summary>
	private const uint KeySpecExchange = 1;
	/// <summary>
	/// The acquire flags are ORed together: cache and compare-key are always set, and the silent
	/// flag is added only when bSilentFlag is true, giving 0x5 or 0x45.
	/// </summary>
	private const int AcquireCacheFlag = 0x1;
	private const int AcquireCompareKeyFlag = 0x4;
	private const int AcquireSilentFlag = 0x40;

	private readonly IElraVo _cryptoNativeApi;
	/// <summary>
	/// Passed to private key acquisition and to each HashDataByAlg call in this class.
	/// </summary>
	private readonly IVellaTecTokenLogon _tokenLogon;
	private readonly ICryptoLoggerAdapter _logger;
	/// <summary>
	/// Only its TempFilePath is read, when a text-nodes stream makes hashing go through a temporary
	/// file.
	/// </summary>
	private readonly ICrossCryptoSettings _crossCryptoSettings;
	/// <summary>
	/// Used only by SignXades, to timestamp the hash of the SignatureValue element.
	/// </summary>
	private readonly ITimeStampHelper _timeStampHelper;

	public XDocXmlSignHelper(
		IElraVo cryptoNativeApi,
		IVellaTecTokenLogon tokenLogon,
		ICryptoLoggerAdapter logger,
		ICrossCryptoSettings crossCryptoSettings,
		ITimeStampHelper timeStampHelper)
	{
		_cryptoNativeApi = cryptoNativeApi;
		_tokenLogon = tokenLogon;
		_logger = logger;
		_crossCryptoSettings = crossCryptoSettings;
		_timeStampHelper = timeStampHelper;
	}

	/// <summary>
	/// Signs an XML or SOAP document whose body digest the caller has already computed. The hash
	/// algorithm comes from the certificate info via CryptParamSelector, so every digest and the
	/// signature use the same algorithm. The order is fixed: the qualifying-properties digest must
	/// exist before SignedInfo is built because it becomes one of its references, and SignedInfo
	/// must be final before it is canonicalized and signed. The cancellation token is checked only
	/// between steps. The certificate handle must stay alive for the whole call, because its raw
	/// pointer is read.
	/// </summary>
	public XElement SignXml(
		byte[] bodyHash,
		XmlSigner certInfo,
		XmlDocType docType,
		bool bSilentFlag,
		XDocument xmlDocument,
		CancellationToken cancellationToken = default,
		SoapXmlSigner signer = default,
		bool skipReference = false)
	{
		var certContextPointer = certInfo.Certificate.InnerHandle.DangerousGetHandle();
		var cContext = CertHelper.CreateCertContextFromPtr(certContextPointer);
		var certContextInfo = CertHelper.CreateCertInfoFromPtr(cContext.pCertInfo);
		var paramSelector = new CryptParamSelector();
		paramSelector.InitializeCryptParams(certContextInfo);
		cancellationToken.Check(_logger);
		var certBody = new byte[cContext.cbCertEncoded];
		// Copies the encoded certificate bytes out of native memory so they can be hashed and
		// embedded as Base64.
		Marshal.Copy(cContext.pbCertEncoded, certBody, 0, cContext.cbCertEncoded);
		// Despite its name, signedPropertiesNode receives the QualifyingProperties wrapper, and
		// propsSignature receives the Reference to the signed properties. Both are null unless
		// docType is Xml and the signer has an AuthorityGuid.
		var (guidId, propsSignature, signedPropertiesNode) = CreateXmlQualifyingProperties(certInfo, certBody, docType, paramSelector.HashAlgorithm, xmlDocument, cancellationToken);
		// The properties Reference, when present, is appended to SignedInfo after the body
		// Reference. The optional signer, not certInfo, decides the body Reference's URI and Id.
		// With the default null signer, the URI is empty and no Id is set.
		var (signedInfoNode, referenceId) = GetSignedInfo(bodyHash, paramSelector.HashAlgorithm, docType, signer, skipReference,
			propsSignature is not null ? new[] { propsSignature } : null);

		cancellationToken.Check(_logger);
		var xmlDoc = GetCanonicalizeSignedInfo(signedInfoNode, docType);

		cancellationToken.Check(_logger);

		// The canonical SignedInfo bytes are signed, not the XElement, so what is signed is
		// exactly the canonical form produced above.
		var signature = CalculateSignature(xmlDoc, certContextPointer, paramSelector.HashAlgorithm, bSilentFlag);

		var resultSignatureElement = CreateSignatureElement(
			cContext,
			signedInfoNode,
			referenceId,
			signature,
			docType,
			certInfo,
			signedPropertiesNode,
			guidId);

		return resultSignatureElement;
	}

	/// <summary>
	/// Builds SignedInfo and returns it together with the Id given to the body Reference, so the
	/// caller can repeat that Id in the authorities block. The Id is "Reference_" plus the signer's
	/// AuthorityGuid: a guid abc gives Reference_abc. It is null when there is no signer, when
	/// skipReference is set or when the guid is empty. The Reference URI comes from the signer's Id
	/// only when the signer is a SoapXmlSigner.
	/// </summary>
	public (XElement, string?) GetSignedInfo(
		byte[] bodyHash,
		int hashAlgorithm,
		XmlDocType docType,
		XmlSigner? signer,
		bool skipReference = false,
		XElement[]? signatureRefElements = default)
	{
		var referenceId = signer is not null && !skipReference &&
		                  !string.IsNullOrEmpty(signer.AuthorityGuid)
			? "Reference_" + signer.AuthorityGuid
			: null;

		return new ValueTuple<XElement, string?>(
			CreateSignedInfoNode(
				bodyHash,
				(signer as SoapXmlSigner)?.Id,
				docType,
				hashAlgorithm,
				referenceId,
				signatureRefElements),
			referenceId);
	}

	/// <summary>
	/// Acquires the certificate's private key provider through the native API, then hashes and
	/// signs the given bytes with it. A failed acquisition is logged and thrown as
	/// PrivateKeyNotFoundException, carrying the native last error. The provider handle is disposed
	/// once signing finishes, whether signing returns or throws.
	/// </summary>
	private byte[] CalculateSignature(
		byte[] signedInfoBytes,
		nint certContext,
		int hashAlgorithm,
		bool bSilentFlag)
	{
		var provider = new SafeCryptProvHandle();
		var acquireRequired = true;
		uint keySpec = KeySpecExchange;
		var acquireFlags = AcquireCacheFlag | AcquireCompareKeyFlag;
		if (bSilentFlag)
		{
			acquireFlags |= AcquireSilentFlag;
		}

		if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
			    certContext,
			    acquireFlags,
			    IntPtr.Zero,
			    ref provider,
			    ref keySpec,
			    ref acquireRequired,
			    _tokenLogon))
		{
			throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
		}

		using (provider)
		{
			return CreateSignature(
				provider,
				hashAlgorithm,
				signedInfoBytes);
		}
	}

	/// <summary>
	/// Public entry for callers that hold only a native certificate context pointer. It reads the
	/// CERT_CONTEXT from that pointer and delegates to the private overload.
	/// </summary>
	public XElement CreateSignatureElement(
		nint certContext,
		XElement nodeSignInfo,
		string? referenceId,
		byte[] signature,
		XmlDocType docType,
		XmlSigner signer,
		XElement? qualifyingProperties = default,
		string? propGuid = default)
	{
		var cContext = CertHelper.CreateCertContextFromPtr(certContext);
		return CreateSignatureElement(cContext, nodeSignInfo, referenceId, signature, docType, signer,
			qualifyingProperties, propGuid);
	}

	/// <summary>
	/// Builds ds:Signature and, for Soap, wraps it in a Security header that carries the
	/// certificate as a BinarySecurityToken. For other types, the bare Signature is returned. For
	/// Soap the signer must be a SoapXmlSigner, or the cast throws InvalidCastException.
	/// </summary>
	private XElement CreateSignatureElement(
		CERT_CONTEXT cContext,
		XElement nodeSignInfo,
		string? referenceId,
		byte[] signature,
		XmlDocType docType,
		XmlSigner signer,
		XElement? qualifyingProperties = default,
		string? propGuid = default)
	{
		var certBody = new byte[cContext.cbCertEncoded];
		Marshal.Copy(cContext.pbCertEncoded, certBody, 0, cContext.cbCertEncoded);
		var xSignature = CreateSignatureNode(nodeSignInfo, signature, docType, certBody, signer, referenceId,
			qualifyingProperties, propGuid);

		var retSignatureElement = xSignature;
		if (docType == XmlDocType.Soap)
		{
			retSignatureElement = CreateSecurityBlock(xSignature, cContext, ((SoapXmlSigner)signer).Actor);
		}

		return retSignatureElement;
	}

	/// <summary>
	/// Produces XAdES signed properties for plain XML signatures whose signer has an AuthorityGuid.
	/// Any other docType, or an empty guid, yields three nulls. The tuple holds a fresh Id, a
	/// Reference whose digest covers the signed properties, and the QualifyingProperties element
	/// that embeds them. The Id is "Id-" plus a new Guid, and the Reference URI
	/// "#Id-...-SignedProperties" matches the Id suffix that CreateSignedProperties uses for
	/// non-Xades types.
	/// </summary>
	public (string?, XElement?, XElement?) CreateXmlQualifyingProperties(
		XmlSigner certInfo,
		byte[] certBody,
		XmlDocType docType,
		int hashAlgorithm,
		XDocument xmlDocument,
		CancellationToken cancellationToken = default)
	{
		if (docType != XmlDocType.Xml || string.IsNullOrEmpty(certInfo.AuthorityGuid))
		{
			return new ValueTuple<string?, XElement?, XElement?>(null!, null, null);
		}

		var guidId = "Id-" + Guid.NewGuid();
		var signedPropertiesNode = CreateSignedProperties(guidId, hashAlgorithm, certInfo.Certificate, certBody,
			docType);
		// The digest is taken over the copy returned for the document root's namespace context,
		// while the unfixed node is the one embedded in QualifyingProperties.
		var fixedNsNode = SignatureHelper.FixupNamespaceNodesXades(xmlDocument.Root, signedPropertiesNode);

		var propNodeHash = CalculateElementHash(fixedNsNode!, docType, hashAlgorithm, null, cancellationToken);
		XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";
		XNamespace xadesName = "http://uri.etsi.org/01903/v1.3.2#";
		var calcHashAlgorithmId = SignatureHelper.GetAlgoMethod(hashAlgorithm).Item2;

		var xQualifyingProperties = new XElement(dsName + "Reference",
			new XAttribute("Type", "http://uri.etsi.org/01903#SignedProperties"),
			new XAttribute("URI", "#" + guidId + "-SignedProperties"),
			new XElement(dsName + "Transforms",
				new XElement(dsName + "Transform",
					new XAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#"))),
			new XElement(dsName + "DigestMethod", new XAttribute("Algorithm", calcHashAlgorithmId)),
			new XElement(dsName + "DigestValue", Convert.ToBase64String(propNodeHash))
		);

		var propsElement = new XElement(
			xadesName + "QualifyingProperties",
			new XAttribute("Target", "#" + guidId),
			new XAttribute(XNamespace.Xmlns + "xades", xadesName),
			signedPropertiesNode
		);

		return new ValueTuple<string?, XElement?, XElement?>(guidId, xQualifyingProperties, propsElement);
	}

	/// <summary>
	/// Builds the WS-Security header for SOAP. The BinarySecurityToken's wsu:Id is the actor
	/// string, and CreateSignatureNode's SecurityTokenReference points at "#" plus the same actor,
	/// so both must get the same actor for the reference to resolve: actor abc gives Id abc and URI
	/// #abc. The signature node is appended after the token.
	/// </summary>
	internal XElement CreateSecurityBlock(
	XElement signatureNode,
	CERT_CONTEXT cContext,
	string actor)
	{
		XNamespace secName =
			"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		XNamespace soapName =
			"http://schemas.xmlsoap.org/soap/envelope/";

		var certBody = new byte[cContext.cbCertEncoded];
		Marshal.Copy(cContext.pbCertEncoded, certBody, 0, cContext.cbCertEncoded);
		XNamespace wsuNs =
			"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

		return new XElement(secName + "Security",
			new XAttribute(XNamespace.Xmlns + "S", soapName),
			new XAttribute(soapName + "actor", actor),
			new XAttribute("xmlns", secName),
			new XElement(secName + "BinarySecurityToken",
				new XAttribute(XNamespace.Xmlns + "wsu", wsuNs),
				new XText(Convert.ToBase64String(certBody)),
				new XAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"),
				new XAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3"),
				new XAttribute(wsuNs + "Id", actor)),
			signatureNode);
	}

	/// <summary>
	/// Assembles ds:Signature from SignedInfo, the Base64 signature value and a KeyInfo that
	/// depends on docType: a token reference for Soap, or the embedded certificate for Xml. Any
	/// other type, Xades included, throws ArgumentException. When the signer has an AuthorityGuid,
	/// a ds:Object holding an authorities block is appended; the block carries the reference Id if
	/// there is one, and the guid.
	/// </summary>
	internal XElement CreateSignatureNode(
		XElement signedInfoNode,
		byte[] signature,
		XmlDocType docType,
		byte[] certBody,
		XmlSigner signer,
		string? referenceId,
		XElement? qualifyingProperties = default,
		string? propGuid = default)
	{
		XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";
		XElement nodeTokenRef;
		if (docType == XmlDocType.Soap)
		{
			XNamespace wssecNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

			nodeTokenRef = new XElement(wssecNs + "SecurityTokenReference",
				new XElement(wssecNs + "Reference", new XAttribute("URI", "#" + ((SoapXmlSigner)signer).Actor),
					new XAttribute("ValueType",
						"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3")));
		}
		else
		{
			if (docType != XmlDocType.Xml)
			{
				throw new ArgumentException();
			}

			nodeTokenRef = new XElement(dsName + "X509Data",
				new XElement(dsName + "X509Certificate", Convert.ToBase64String(certBody)));
		}

		var xSignature = new XElement(dsName + "Signature");
		if (!string.IsNullOrEmpty(propGuid))
		{
			xSignature.Add(new XAttribute("Id", propGuid!));
		}

		xSignature.Add(new XAttribute("xmlns", dsName), signedInfoNode,
			new XElement(dsName + "SignatureValue", Convert.ToBase64String(signature)),
			new XElement(dsName + "KeyInfo", nodeTokenRef));
		if (!string.IsNullOrEmpty(signer.AuthorityGuid))
		{
			XNamespace authorityNamespace = "urn:ru:fss:integration:types:signature:v01";
			XNamespace mchdNamespace = "urn:ru:fss:integration:types:mchd:v01";

			// Only the namespace prefixes differ by type: Soap gets urn and urn1, Xml gets sign
			// and mchd. The namespace URIs are the same.
			var dsPrefixName = docType == XmlDocType.Soap ? "urn" : "sign";
			var greenmchdPrefixName = docType == XmlDocType.Soap ? "urn1" : "mchd";
			XElement nestedAuth = new XElement(authorityNamespace + "authority");
			if (referenceId is not null)
			{
				nestedAuth.Add(new XElement(authorityNamespace + "referenceId", referenceId));
			}

			nestedAuth.Add(new XElement(mchdNamespace + "powerOfAttorneyLink",
				new XElement(mchdNamespace + "uuid", signer.AuthorityGuid)));

			var authNode = new XElement(authorityNamespace + "authorities",
				new XAttribute(XNamespace.Xmlns + dsPrefixName, authorityNamespace),
				new XAttribute(XNamespace.Xmlns + greenmchdPrefixName, mchdNamespace),
				nestedAuth);

			var xObject = new XElement(dsName + "Object");

			// Qualifying properties are embedded only for Xml, and they go ahead of the
			// authorities block. This matches CreateXmlQualifyingProperties, which returns nulls
			// for other types.
			if (docType == XmlDocType.Xml)
			{
				xObject.Add(new XAttribute(XNamespace.Xmlns + "ds", dsName));
				if (qualifyingProperties is not null)
				{
					xObject.Add(qualifyingProperties);
				}
			}

			xObject.Add(authNode);

			xSignature.Add(xObject);
		}

		return xSignature;
	}

	/// <summary>
	/// Serializes SignedInfo into a memory stream with the prefixes that PrepareElementForTransform
	/// reports, then canonicalizes it without a temp file helper. The cast assumes the transform
	/// returns a MemoryStream in that case; any other stream type throws InvalidCastException.
	/// </summary>
	public byte[] GetCanonicalizeSignedInfo(XElement signedInfoNode, XmlDocType docType)
	{
		using var canocalizedStream = new MemoryStream();
		var prefixes = SignatureHelper.PrepareElementForTransform(signedInfoNode, docType, canocalizedStream);
		using var xDoc = SignatureHelper.MakeCanonicalTransform(canocalizedStream, prefixes, docType, null);

		return ((MemoryStream)xDoc).ToArray();
	}

	/// <summary>
	/// Derives the hash algorithm from the certificate context, the same way SignXml does, before
	/// delegating.
	/// </summary>
	public byte[] CalculateElementHash(Stream xmlDoc, string prefixes,
		XmlDocType docType, nint certContext, Stream? textNodesStream = null, CancellationToken cancellationToken = default)
	{
		var cContext = CertHelper.CreateCertContextFromPtr(certContext);
		var certContextInfo = CertHelper.CreateCertInfoFromPtr(cContext.pCertInfo);
		var paramSelector = new CryptParamSelector();
		paramSelector.InitializeCryptParams(certContextInfo);
		return CalculateElementHash(xmlDoc, prefixes, docType, paramSelector.HashAlgorithm, textNodesStream, cancellationToken);
	}

	/// <summary>
	/// Canonicalizes the stream and hashes the result. Without textNodesStream, the canonical
	/// output is hashed directly. With it, canonicalization goes through a TempFileHelper rooted at
	/// the configured temp path. HugeXmlHelper.RestoreHugeFile then combines the canonical output
	/// with the text-node stream into a temp stream, and that stream is hashed instead.
	/// </summary>
	public byte[] CalculateElementHash(Stream xmlDoc, string prefixes,
		XmlDocType docType, int hashAlgorithm, Stream? textNodesStream = null, CancellationToken cancellationToken = default)
	{
		// Declared before xDoc, so using-var disposal releases it after both the canonical stream
		// and the temp stream have been disposed.
		using var tempFileHelper = textNodesStream is not null
			? new TempFileHelper(_crossCryptoSettings.TempFilePath)
			: null;
		using var xDoc = SignatureHelper.MakeCanonicalTransform(xmlDoc, prefixes, docType, tempFileHelper);
		if (textNodesStream is null)
		{
			return xDoc.HashDataByAlg(
				HashHelper.GetAlgByGostId(hashAlgorithm),
				_tokenLogon,
				_logger,
				cancellationToken);
		}

		// tempFileHelper is non-null on this path because it was created exactly when
		// textNodesStream is non-null.
		var fakeXInputStream = tempFileHelper!.MakeTempStream();

		try
		{
			HugeXmlHelper.RestoreHugeFile(xDoc, textNodesStream, fakeXInputStream, _logger, false, cancellationToken, true);
			return fakeXInputStream.HashDataByAlg(HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon, _logger,
				cancellationToken);
		}
		finally
		{
			fakeXInputStream?.Dispose();
		}
	}

	/// <summary>
	/// Serializes the element into a memory stream while collecting namespace prefixes, then hashes
	/// through the stream overload. The memory stream stays open until that overload returns.
	/// </summary>
	public byte[] CalculateElementHash(XElement xmlDoc, XmlDocType docType,
		int hashAlgorithm, Stream? textNodesStream = null, CancellationToken cancellationToken = default)
	{
		using var canocalizedStream = new MemoryStream();
		var prefixes = SignatureHelper.PrepareElementForTransform(xmlDoc, docType, canocalizedStream);
		return CalculateElementHash(canocalizedStream, prefixes, docType, hashAlgorithm, textNodesStream, cancellationToken);
	}

	/// <summary>
	/// Builds SignedInfo with one body Reference, which always carries an enveloped-signature
	/// transform followed by a canonicalization transform. Xades uses inclusive c14n and every
	/// other type uses exclusive c14n; the same URI goes into CanonicalizationMethod. GetAlgoMethod
	/// maps the hash id to the signature and digest method URIs. Extra reference elements, when
	/// given, follow the body Reference in their array order.
	/// </summary>
	internal XElement CreateSignedInfoNode(
		byte[] hash,
		string? idRefContent,
		XmlDocType docType,
		int hashAlgorithm,
		string? referenceId = default,
		XElement[]? signatureRefElements = default)
	{
		var (signAlgorithmId, calcHashAlgorithmId) = SignatureHelper.GetAlgoMethod(hashAlgorithm);

		XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";
		var reference =
			new XElement(dsName + "Reference",
				new XAttribute("URI", !string.IsNullOrEmpty(idRefContent) ? "#" + idRefContent : ""));
		if (referenceId is not null)
		{
			reference.Add(new XAttribute("Id", referenceId));
		}

		var transformAlgorythm = docType != XmlDocType.Xades
			? "http://www.w3.org/2001/10/xml-exc-c14n#"
			: "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
		reference.Add(new XElement(dsName + "Transforms",
				new XElement(dsName + "Transform",
					new XAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature")),
				new XElement(dsName + "Transform", new XAttribute("Algorithm", transformAlgorythm))),
			new XElement(dsName + "DigestMethod", new XAttribute("Algorithm", calcHashAlgorithmId)),
			new XElement(dsName + "DigestValue", Convert.ToBase64String(hash)));

		var signedInfoNode = new XElement(dsName + "SignedInfo",
			new XElement(dsName + "CanonicalizationMethod", new XAttribute("Algorithm", transformAlgorythm)),
			new XElement(dsName + "SignatureMethod", new XAttribute("Algorithm", signAlgorithmId)),
			reference);
		if (signatureRefElements is not null)
		{
			signedInfoNode.Add(signatureRefElements);
		}

		return signedInfoNode;
	}

	/// <summary>
	/// Produces an enveloped XAdES signature with a signature timestamp. The private key is
	/// acquired first and held for the whole method. The order matters: signed properties and
	/// KeyInfo are hashed before SignedInfo because their digests are references in it; then
	/// SignedInfo is signed, and the SignatureValue element's hash is timestamped. All Ids derive
	/// from "xmldsig-" plus signGuid. A guid g gives Signature Id xmldsig-g, KeyInfoId-xmldsig-g,
	/// xmldsig-g-signedprops and body reference xmldsig-g-ref0.
	/// </summary>
	public XElement SignXades(
		byte[] bodyHash,
		X509Certificate2Tx cert,
		string signGuid,
		string rootId,
		bool bSilentFlag,
		XDocument xmlDocument,
		CancellationToken cancellationToken = default)
	{
		var provider = new SafeCryptProvHandle();
		var acquireRequired = true;
		uint keySpec = KeySpecExchange;
		var acquireFlags = AcquireCacheFlag | AcquireCompareKeyFlag;
		if (bSilentFlag)
		{
			acquireFlags |= AcquireSilentFlag;
		}

		var signaturePolicyName = "xmldsig-" + signGuid;

		cancellationToken.Check(_logger);
		var certContextPointer = cert.InnerHandle.DangerousGetHandle();

		if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
			    certContextPointer,
			    acquireFlags,
			    IntPtr.Zero,
			    ref provider,
			    ref keySpec,
			    ref acquireRequired,
			    _tokenLogon))
		{
			throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
		}

		using (provider)
		{
			var cContext = CertHelper.CreateCertContextFromPtr(certContextPointer);

			var certContextInfo = CertHelper.CreateCertInfoFromPtr(cContext.pCertInfo);
			var paramSelector = new CryptParamSelector();
			paramSelector.InitializeCryptParams(certContextInfo);

			cancellationToken.Check(_logger);

			var certBody = new byte[cContext.cbCertEncoded];
			Marshal.Copy(cContext.pbCertEncoded, certBody, 0, cContext.cbCertEncoded);
			XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";

			var signedPropertiesNode = CreateSignedProperties(
				signaturePolicyName,
				paramSelector.HashAlgorithm,
				cert,
				certBody,
				XmlDocType.Xades);

			// Each node is hashed in the form returned for the document root's namespace context,
			// while the original node is the one that ends up in the output.
			var fixedNsNode = SignatureHelper.FixupNamespaceNodesXades(xmlDocument.Root, signedPropertiesNode);
			var propNodeHash = CalculateElementHash(fixedNsNode!, XmlDocType.Xades, paramSelector.HashAlgorithm, null, cancellationToken);

			var keyInfoNode = new XElement(dsName + "KeyInfo",
				new XAttribute("Id", "KeyInfoId-" + signaturePolicyName),
				new XElement(dsName + "X509Data",
					new XElement(dsName + "X509Certificate", Convert.ToBase64String(certBody))));

			var fixedKeyInfoNsNode = SignatureHelper.FixupNamespaceNodesXades(xmlDocument.Root, keyInfoNode);

			var keyNodeHash = CalculateElementHash(
				fixedKeyInfoNsNode!,
				XmlDocType.Xades,
				paramSelector.HashAlgorithm,
				null,
				cancellationToken);


			var signedInfoNode = CreateSignedInfoXades(bodyHash, signaturePolicyName, rootId,
				paramSelector.HashAlgorithm, propNodeHash, keyNodeHash);

			var fixedNsSignedInfoNode = SignatureHelper.FixupNamespaceNodesXades(xmlDocument.Root, signedInfoNode);

			cancellationToken.Check(_logger);
			// Signing uses the fixed SignedInfo copy, while signedInfoNode itself is placed in the
			// result.
			var signBody = CreateSignature(
				provider,
				paramSelector.HashAlgorithm,
				fixedNsSignedInfoNode!,
				XmlDocType.Xades);

			var signatureValueNode = new XElement(dsName + "SignatureValue",
				new XAttribute("Id", signaturePolicyName + "-sigvalue"), Convert.ToBase64String(signBody));

			cancellationToken.Check(_logger);
			var fixedSignVal = SignatureHelper.FixupNamespaceNodesXades(xmlDocument.Root, signatureValueNode);

			// This hash of the SignatureValue element is what CreateQualifyingProperties passes to
			// RequestTimeStamp.
			var signedValueHash = CalculateElementHash(fixedSignVal!,
				XmlDocType.Xades,
				paramSelector.HashAlgorithm, null, cancellationToken);

			var qualifyingPropertiesNode =
				CreateQualifyingProperties(signaturePolicyName, signedPropertiesNode, signedValueHash,
					paramSelector.HashAlgorithm, cancellationToken);

			var resultSignatureElement = new XElement(dsName + "Signature",
				new XAttribute(XNamespace.Xmlns + "ds", dsName),
				new XAttribute("Id", signaturePolicyName),
				signedInfoNode,
				signatureValueNode,
				keyInfoNode,
				new XElement(dsName + "Object", qualifyingPropertiesNode));

			return resultSignatureElement;
		}
	}

	/// <summary>
	/// Builds xades:SignedProperties with the current local signing time, the certificate's digest
	/// under the chosen algorithm, and the certificate's issuer and serial. The Id suffix depends
	/// on type, -signedprops for Xades and -SignedProperties otherwise, matching the Reference URIs
	/// built elsewhere. Only Xades adds a DataObjectFormat that points at the body reference
	/// guidId-ref0.
	/// </summary>
	private XElement CreateSignedProperties(
		string guidId,
		int hashAlgorithm,
		X509Certificate2Tx cert,
		byte[] certBody,
		XmlDocType docType)
	{
		var calcAlgorithm = SignatureHelper.GetAlgoMethod(hashAlgorithm).Item2;

		using (var xInputStream = new MemoryStream(certBody))
		{
			var certHash = HashHelper.HashDataByAlg(xInputStream, HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon,
				_logger);

			XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";
			XNamespace xadesName = "http://uri.etsi.org/01903/v1.3.2#";

			var xCertDigestPostfix = docType == XmlDocType.Xades ? "-signedprops" : "-SignedProperties";

			// The signing time is taken at this moment, so two calls produce different property
			// digests even with the same certificate.
			var propNode = new XElement(xadesName + "SignedProperties",
				new XAttribute("Id", guidId + xCertDigestPostfix),
				new XElement(xadesName + "SignedSignatureProperties",
					new XElement(xadesName + "SigningTime",
						DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")),
					new XElement(xadesName + "SigningCertificate",
						new XElement(xadesName + "Cert",
							new XElement(xadesName + "CertDigest",
								new XElement(dsName + "DigestMethod",
									new XAttribute("Algorithm", calcAlgorithm)),
								new XElement(dsName + "DigestValue",
									Convert.ToBase64String(certHash))),
							new XElement(xadesName + "IssuerSerial",
								new XElement(dsName + "X509IssuerName", cert.IssuerName.Name),
								new XElement(dsName + "X509SerialNumber",
									BigInteger.Parse(cert.SerialNumber, System.Globalization.NumberStyles.HexNumber)
										.ToString()))))));

			if (docType == XmlDocType.Xades)
			{
				propNode.Add(new XElement(xadesName + "SignedDataObjectProperties",
					new XElement(xadesName + "DataObjectFormat",
						new XAttribute("ObjectReference", "#" + guidId + "-ref0"),
						new XElement(xadesName + "MimeType", "text/xml"), new XElement(xadesName + "Encoding", "UTF-8"))));
			}

			return propNode;
		}
	}

	/// <summary>
	/// Creates a native hash object on the acquired provider with the given algorithm and no key.
	/// It then passes the hash handle and bytes to SignatureHelper.CalculateSignature and returns
	/// that result. A failed creation is logged and thrown with
	/// ErrorCodes.HashObjectCannotBeRetrieved. The hash handle is disposed after signing.
	/// </summary>
	private byte[] CreateSignature(
		SafeCryptProvHandle provider,
		int hashAlgorithm,
		byte[] canocalizedSignedInfoBytes)
	{
		SafeHashHandle hash;

		if (!_cryptoNativeApi.CryptCreateHash(
			    provider,
			    hashAlgorithm,
			    SafeKeyHandle.InvalidHandle,
			    default(CryptCreateHashFlags),
			    out hash))
		{
			throw LoggerHelper.LogException(
				new IxdeTroException(ErrorCodes.HashObjectCannotBeRetrieved, "Не удалось получить объект-хэш", _cryptoNativeApi.GetLastError), _logger);
		}

		using (hash)
		{
			return SignatureHelper.CalculateSignature(_cryptoNativeApi, hash, canocalizedSignedInfoBytes, _logger);
		}
	}

	/// <summary>
	/// Canonicalizes the element for the given type first, so the signed bytes are its canonical
	/// form.
	/// </summary>
	private byte[] CreateSignature(
		SafeCryptProvHandle provider,
		int hashAlgorithm,
		XElement signedInfoElement,
		XmlDocType docType)
	{
		var signedInfoBytes = GetCanonicalizeSignedInfo(signedInfoElement, docType);
		return CreateSignature(provider, hashAlgorithm, signedInfoBytes);
	}

	/// <summary>
	/// Adds two extra references after the body Reference: one to KeyInfo, with Id
	/// ReferenceKeyInfo, and one typed as SignedProperties. Neither lists transforms. The body
	/// Reference gets Id guidId-ref0 and URI "#" plus rootId.
	/// </summary>
	private XElement CreateSignedInfoXades(
		byte[] bodyHash,
		string guidId,
		string rootId,
		int hashAlgorithm,
		byte[] signedPropsHash,
		byte[] keyInfoHash)
	{
		var calcAlgorithm = SignatureHelper.GetAlgoMethod(hashAlgorithm).Item2;

		XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";

		var xmlRefs = new XElement[]
		{
			new XElement(dsName + "Reference",
				new XAttribute("Id", "ReferenceKeyInfo"),
				new XAttribute("URI", "#KeyInfoId-" + guidId),
				new XElement(dsName + "DigestMethod", new XAttribute("Algorithm", calcAlgorithm)),
				new XElement(dsName + "DigestValue", Convert.ToBase64String(keyInfoHash))),
			new XElement(dsName + "Reference",
				new XAttribute("Type", "http://uri.etsi.org/01903#SignedProperties"),
				new XAttribute("URI", "#" + guidId + "-signedprops"),
				new XElement(dsName + "DigestMethod", new XAttribute("Algorithm", calcAlgorithm)),
				new XElement(dsName + "DigestValue", Convert.ToBase64String(signedPropsHash)))
		};

		return CreateSignedInfoNode(bodyHash, rootId, XmlDocType.Xades, hashAlgorithm, guidId + "-ref0", xmlRefs);
	}

	/// <summary>
	/// Requests a timestamp over the SignatureValue hash and wraps it, together with the signed
	/// properties, in QualifyingProperties that target the Signature Id. If RequestTimeStamp
	/// throws, SignXades returns no element.
	/// </summary>
	private XElement CreateQualifyingProperties(
		string guidId,
		XElement signedProps,
		byte[] signedValueHash,
		int hashAlgorithm,
		CancellationToken cancellationToken)
	{
		XNamespace dsName = "http://www.w3.org/2000/09/xmldsig#";
		XNamespace xadesName = "http://uri.etsi.org/01903/v1.3.2#";

		var signatureStamp = _timeStampHelper.RequestTimeStamp(signedValueHash, hashAlgorithm, cancellationToken);

		var unsignedPropsElement = new XElement(
			xadesName + "UnsignedProperties",
			new XElement(xadesName + "UnsignedSignatureProperties",
				new XElement(xadesName + "SignatureTimeStamp",
					new XElement(dsName + "CanonicalizationMethod",
						new XAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")),
					new XElement(xadesName + "EncapsulatedTimeStamp", Convert.ToBase64String(signatureStamp)))));

		var propsElement = new XElement(
			xadesName + "QualifyingProperties",
			new XAttribute(XNamespace.Xmlns + "xades", xadesName),
			new XAttribute("Target", "#" + guidId),
			signedProps,
			unsignedPropsElement);

		return propsElement;
	}

	/// <summary>
	/// Hashes a byte array by wrapping it in a memory stream, using the same GetAlgByGostId mapping
	/// as the element hashes.
	/// </summary>
	public byte[] HashData(byte[] data, int hashAlgorithm, CancellationToken cancellationToken)
	{
		return new MemoryStream(data).HashDataByAlg(HashHelper.GetAlgByGostId(hashAlgorithm), _tokenLogon, _logger, cancellationToken);
	}
}
