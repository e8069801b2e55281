/*
 * Verifies XML-DSig signatures carried in WS-Security SOAP messages and returns one signer entry,
 * with its certificate and a validity flag, for each Signature element that is processed. Verify
 * sends the stream either to an in-memory XmlDocument path or, when the size check reports it as
 * huge, to a temp-file-backed XDocument path. Both paths resolve each Reference by id attribute,
 * recompute its digest with the hash algorithm selected from the signer's certificate, and throw
 * on any mismatch. They then canonicalize SignedInfo, hash it through the native provider, import
 * the certificate's public key and check the byte-reversed SignatureValue. The huge path first
 * splits the input into two temp streams and collects every signature into SignatureValues records
 * before any native call runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Extensions.DependencyInjection;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Model;
using ErrorCodes = IxdeTro.Interface.Exceptions.ErrorCodes;

namespace IxdeTro.CryptoProviders.SignOperations;

internal class IxdeTroVerifySignSoap : IIxdeTroVerifySignSoap
{
    /// <summary>
    /// Native crypto entry points, resolved under the CrossCrypto key. Every provider, hash,
    /// key-import and verify call in both paths goes through this field, as do the GetLastError
    /// codes placed in thrown exceptions.
    /// </summary>
    private readonly IElraVo _cryptoNativeApi;
    private readonly ICryptHelper _cryptHelper;
    /// <summary>
    /// Token logon passed to CryptAcquireContext and to each XmlSignHelper built in VerifyXml, so
    /// the provider and the body hashing run under the same logon.
    /// </summary>
    private readonly IVellaTecTokenLogon _tokenLogon;
    private readonly IX509CertificateFactory _certFactory;
    private readonly ICryptoLoggerAdapter _logger;
    /// <summary>
    /// Settings that supply MaxFileSizeInMemory, which chooses the verification path, and
    /// TempFilePath, where the huge path writes its temp streams.
    /// </summary>
    private readonly ICrossCryptoSettings _crossCryptoSettings;
    /// <summary>
    /// Hashing helper used only by the huge path; it hashes elements that were already written to
    /// temp streams, not live DOM nodes.
    /// </summary>
    private readonly IXDocXmlSignHelper _xDocXmlSignHelper;

    /// <summary>
    /// The native API and the token logon are resolved as keyed CrossCrypto services, so they come
    /// from the same registration. The other dependencies are resolved by type alone.
    /// </summary>
    public IxdeTroVerifySignSoap([FromKeyedServices(KeyService.CrossCrypto)] IElraVo cryptoNativeApi,
        ICryptHelper cryptHelper,
        [FromKeyedServices(KeyService.CrossCrypto)] IVellaTecTokenLogon tokenLogon, IX509CertificateFactory certFactory,
        ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings, IXDocXmlSignHelper xDocXmlSignHelper)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _cryptHelper = cryptHelper;
        _tokenLogon = tokenLogon;
        _certFactory = certFactory;
        _logger = logger;
        _crossCryptoSettings = crossCryptoSettings;
        _xDocXmlSignHelper = xDocXmlSignHelper;
    }

    /// <summary>
    /// The overload that takes separate signed and unpacked streams is rejected outright with
    /// InvalidArgument. Only the single-stream overload below performs verification.
    /// </summary>
    public IVerifyResult Verify(Stream signedContent, Stream unpackContent,
        CancellationToken cancellationToken = new CancellationToken())
    {
        throw new IxdeTroException(ErrorCodes.InvalidArgument).LogException(_logger);
    }

    /// <summary>
    /// Both branches return the same result shape, and the chosen branch changes only memory use.
    /// The signed stream is handed on without being reset, so it must be positioned where the XML
    /// begins.
    /// </summary>
    public IVerifyResult Verify(Stream signedContent, CancellationToken cancellationToken = new CancellationToken())
    {
        if (Helper.StreamHelper.StreamChecker.IsHugeFile(signedContent,
                _crossCryptoSettings.MaxFileSizeInMemory))
        {
            return VerifyXDoc(signedContent, cancellationToken);
        }
        return VerifyXml(signedContent, cancellationToken);
    }

    /// <summary>
    /// Builds an XPath string literal from an arbitrary id so the id can be embedded in a query.
    /// XPath 1.0 has no escape character, so the quote style is picked by content. Null becomes ''
    /// before any check. For example, abc gives 'abc', it's gives "it's", and a'b"c gives
    /// concat('a',"'",'b"c').
    /// </summary>
    private static string ToXPathLiteral(string value)
    {
        value ??= string.Empty;
        if (!value.Contains("'"))
        {
            return "'" + value + "'";
        }
        if (!value.Contains("\""))
        {
            return "\"" + value + "\"";
        }
        // The value contains both quote kinds here. Each apostrophe closes the current
        // single-quoted piece, inserts "'" as a separate argument and reopens a new piece. concat
        // then joins the pieces back into the original text.
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    #region XmlDocumentOperations

    /// <summary>
    /// In-memory path. Each Signature found anywhere in the document is checked in turn, and the
    /// first failing structural lookup or digest comparison aborts the whole call. A SignatureValue
    /// that simply does not verify is recorded as an invalid signer instead of throwing.
    /// </summary>
    private IVerifyResult VerifyXml(Stream signedContent,
        CancellationToken cancellationToken = new CancellationToken())
    {
        // PreserveWhitespace keeps whitespace text nodes, so the bytes that are hashed match the
        // signed text. A null XmlResolver stops external DTDs and entities from being fetched
        // while loading.
        XmlDocument signedXmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
        try
        {
            //загружаем xml в объект документа
            signedXmlDoc.Load(signedContent);
        }
        catch (SystemException e)
        {
            // XmlException and stream IO errors both derive from SystemException, so any load
            // failure is reported as InvalidXmlDocument with the parser's message attached.
            throw new IxdeTroException(e, ErrorCodes.InvalidXmlDocument, $"Некорректный документ xml [{e.Message}]")
                .LogException(_logger);
        }

        try
        {
            var elRoot = signedXmlDoc.DocumentElement;

            var nsMgr = new XmlNamespaceManager(signedXmlDoc.NameTable);
            // Prefixes used by the queries below: S for the SOAP 1.1 envelope, wsu and wsse for
            // WS-Security utility and extension, and xmldsig for the XML Signature namespace.
            nsMgr.AddNamespace("S", "http://schemas.xmlsoap.org/soap/envelope/");
            nsMgr.AddNamespace("wsu",
                "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
            nsMgr.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("wsse",
                "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

            var nodes = signedXmlDoc.SelectNodes("//xmldsig:Signature", nsMgr);

            // A document with no Signature element is an argument error, not an empty result. An
            // empty signer list is therefore never returned for input that parses.
            if (nodes is { Count: 0 })
            {
                throw new TxArgumentException("Не удалось найти информацию о подписи").LogException(_logger);
            }

            var signers = new List<ISigner>();

            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    var signedInfoNode = node.SelectSingleNode("xmldsig:SignedInfo", nsMgr);
                    if (signedInfoNode == null)
                    {
                        throw new TxArgumentException("Не удалось найти информацию о подписи").LogException(_logger);
                    }

                    var refNode = signedInfoNode.SelectSingleNode("xmldsig:Reference", nsMgr);
                    if (refNode == null)
                    {
                        throw new TxArgumentException("Не удалось найти ссылку на подписанные данные")
                            .LogException(_logger);
                    }

                    // A Reference element with no attribute collection skips this signature, so it
                    // adds no entry to the signers list.
                    if (refNode.Attributes == null)
                    {
                        continue;
                    }

                    // The URI is treated as a same-document fragment and its first character is
                    // dropped, so #body-1 becomes body-1.
                    string blockId = refNode.Attributes["URI"].InnerText.Substring(1, (refNode.Attributes["URI"].InnerText.Length) - 1);

                    var hashNode = refNode.SelectSingleNode("xmldsig:DigestValue", nsMgr);
                    if (hashNode == null)
                    {
                        throw new TxArgumentException("Не удалось найти хэш данных в документе")
                            .LogException(_logger);
                    }

                    if (elRoot == null)
                    {
                        continue;
                    }

                    var contextPath = $"//*[@*[translate(local-name(), 'ID', 'id') = 'id'] = {ToXPathLiteral(blockId)}]";
                    var contextNodes = elRoot.SelectNodes(contextPath, nsMgr);
                    // More than one element carrying the id is rejected, so the digest check and
                    // the signed content refer to exactly one element.
                    if (contextNodes is { Count: > 1 })
                    {
                        throw new TxArgumentException("Найдено несколько элементов с одинаковым идентификатором")
                            .LogException(_logger);
                    }

                    // The same query runs again to take its first, and now only, match.
                    var context = elRoot.SelectSingleNode(contextPath, nsMgr);

                    if (context == null)
                    {
                        throw new TxArgumentException("Не удалось найти содержимое в документе")
                            .LogException(_logger);
                    }

                    var sValueNode = node.SelectSingleNode("xmldsig:SignatureValue", nsMgr);

                    if (sValueNode == null)
                    {
                        throw new TxArgumentException("Не удалось найти значение подписи в документе")
                            .LogException(_logger);
                    }

                    // The signer's token is found through
                    // KeyInfo/SecurityTokenReference/Reference/@URI. Its leading character is
                    // dropped in the same way as the body reference, so #cert-1 becomes cert-1.
                    var tokenNode = node.SelectSingleNode("xmldsig:KeyInfo/wsse:SecurityTokenReference/wsse:Reference/@URI", nsMgr);

                    var tokenId = tokenNode.InnerText.Substring(1,
                        (tokenNode.InnerText.Length) - 1);

                    //определяем узел со значением сертификата подписи. если не существует, то ищем в соседних узлах
                    var tokenLiteral = ToXPathLiteral(tokenId);
                    // The first lookup wants a header Security element whose S:actor equals the
                    // token id and that holds a BinarySecurityToken with that wsu:Id. If none
                    // exists, the second lookup searches the Signature's parent, normally the
                    // enclosing Security element, for a token with that id.
                    var certStrNode = elRoot.SelectSingleNode(
                        $"/S:Envelope/S:Header/wsse:Security[@S:actor={tokenLiteral}]/wsse:BinarySecurityToken[@wsu:Id={tokenLiteral}]",
                        nsMgr);
                    if (certStrNode == null)
                    {
                        certStrNode = node.ParentNode?.SelectSingleNode(
                            $"wsse:BinarySecurityToken[@wsu:Id={tokenLiteral}]", nsMgr);
                    }

                    if (certStrNode == null)
                    {
                        throw new TxArgumentException("Не удалось найти сертификат подписанта в документе")
                            .LogException(_logger);
                    }

                    byte[] signedData = Convert.FromBase64String(sValueNode.InnerText);
                    // The decoded signature bytes are reversed in place before they reach
                    // CryptVerifySignature. This must happen exactly once per signature.
                    Array.Reverse(signedData);
                    byte[] certBytes = Convert.FromBase64String(certStrNode.InnerText);
                    SafeCertContextHandle certHandle = _cryptHelper.CreateCertFromByteArray(certBytes);

                    // Reads the native CERT_CONTEXT behind the handle, then follows its pCertInfo
                    // pointer to CERT_INFO. CERT_INFO feeds parameter selection and supplies the
                    // public key used further down.
                    CommonStructure.CERT_CONTEXT certBody = (CommonStructure.CERT_CONTEXT)Marshal.PtrToStructure(certHandle.DangerousGetHandle(),
                        typeof(CommonStructure.CERT_CONTEXT));

                    CommonStructure.CERT_INFO pCertInfo =
                        (CommonStructure.CERT_INFO)Marshal.PtrToStructure(certBody.pCertInfo,
                            typeof(CommonStructure.CERT_INFO));

                    CryptParamSelector objCrypPar = new CryptParamSelector();

                    // The provider type and the hash algorithm are derived from the certificate.
                    // That hash algorithm is used for every digest and for the SignedInfo hash of
                    // this signature.
                    objCrypPar.InitializeCryptParams(pCertInfo);
                    cancellationToken.Check(_logger);

                    SafeCryptProvHandle hProv = new SafeCryptProvHandle();
                    // A verify-only context with no container name. No private key is needed to
                    // check a signature. If no provider of the selected type can be opened,
                    // CryptoProviderNotFoundException is thrown with the native error code.
                    if (
                        !_cryptoNativeApi.CryptAcquireContext(ref hProv, null, null,
                            objCrypPar.ProvType, CryptAcquireContextFlags.Verifycontext, _tokenLogon))
                    {
                        throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError)
                            .LogException(_logger);
                    }

                    using (hProv)
                    {
                        //считаем хэш секции подписываемых данных
                        var contextDoc = new XmlDocument { PreserveWhitespace = true };
                        // The referenced element is re-parsed into its own document with
                        // whitespace preserved, so CalculateBodyHash gets a standalone copy of
                        // exactly that element.
                        contextDoc.LoadXml(context.OuterXml);
                        var cryptHelper = new XmlSignHelper(_cryptoNativeApi, _tokenLogon, _logger);
                        byte[] localHash =
                            cryptHelper.CalculateBodyHash(contextDoc, XmlDocType.Soap, objCrypPar.HashAlgorithm, cancellationToken);
                        // The comparison is an ordinal string comparison of Base64 text. Any
                        // difference in the DigestValue text, including surrounding whitespace,
                        // counts as a mismatch and aborts verification.
                        if (!Convert.ToBase64String(localHash).Equals(hashNode.InnerText))
                        {
                            throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
                        }

                        // The first Reference was already checked above. Each further Reference
                        // needs a URI and a DigestValue and goes through the same id lookup,
                        // uniqueness rule and digest comparison.
                        foreach (XmlNode otherRef in signedInfoNode.SelectNodes("xmldsig:Reference", nsMgr).Cast<XmlNode>().Skip(1))
                        {
                            var otherUri = otherRef.Attributes?["URI"]?.InnerText;
                            var otherHashNode = otherRef.SelectSingleNode("xmldsig:DigestValue", nsMgr);
                            if (string.IsNullOrEmpty(otherUri) || otherHashNode == null)
                            {
                                throw new TxArgumentException("Не удалось найти хэш данных в документе")
                                    .LogException(_logger);
                            }

                            var otherNodes = elRoot.SelectNodes(
                                $"//*[@*[translate(local-name(), 'ID', 'id') = 'id'] = {ToXPathLiteral(otherUri.Substring(1))}]", nsMgr);
                            if (otherNodes is { Count: > 1 })
                            {
                                throw new TxArgumentException("Найдено несколько элементов с одинаковым идентификатором")
                                    .LogException(_logger);
                            }

                            if (otherNodes == null || otherNodes.Count == 0)
                            {
                                throw new TxArgumentException("Не удалось найти содержимое в документе")
                                    .LogException(_logger);
                            }

                            var otherDoc = new XmlDocument { PreserveWhitespace = true };
                            otherDoc.LoadXml(otherNodes[0].OuterXml);
                            byte[] otherHash =
                                cryptHelper.CalculateBodyHash(otherDoc, XmlDocType.Soap, objCrypPar.HashAlgorithm, cancellationToken);
                            if (!Convert.ToBase64String(otherHash).Equals(otherHashNode.InnerText))
                            {
                                throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
                            }
                        }

                        //рассчитываем хэш для полученной SignedInfo секции
                        var signedInfoDoc = new XmlDocument { PreserveWhitespace = true };
                        // SignedInfo is deep-copied into an empty document so that the canonical
                        // transform receives only that subtree.
                        var importNode = signedInfoDoc.ImportNode(signedInfoNode, true);
                        signedInfoDoc.AppendChild(importNode);

                        //преобразовываем текущую секцию
                        var transform = new XmlDsigC14NTransform();
                        transform.LoadInput(signedInfoDoc);
                        using (MemoryStream outputStream = (MemoryStream)transform.GetOutput())
                        {
                            byte[] bytes = outputStream.ToArray();

                            cancellationToken.Check(_logger);
                            // Passing InvalidHandle as the key creates a plain, unkeyed hash of
                            // the chosen algorithm. The hash is then filled with the canonical
                            // SignedInfo bytes.
                            if (!_cryptoNativeApi.CryptCreateHash(hProv, objCrypPar.HashAlgorithm, SafeKeyHandle.InvalidHandle,
                                    CryptCreateHashFlags.Zero, out var hashHandle))
                            {
                                throw new IxdeTroException(ErrorCodes.HashObjectCreationError,
                                    "Ошибка создания объекта-хэша.", _cryptoNativeApi.GetLastError).LogException(_logger);
                            }

                            bool isValid;
                            using (hashHandle)
                            {

                                if (!_cryptoNativeApi.CryptHashData(hashHandle, bytes, bytes.Length, 0))
                                {
                                    throw new IxdeTroException(ErrorCodes.HashCalculatingError, "Ошибка хэширования данных",
                                        _cryptoNativeApi.GetLastError).LogException(_logger);
                                }

                                SafeKeyHandle hPubKey = new SafeKeyHandle();

                                //Выделяем память под ключ
                                var unmanagedPubKey =
                                    Marshal.AllocHGlobal(
                                        Marshal.SizeOf(pCertInfo.SubjectPublicKeyInfo));
                                try
                                {
                                    //Записываем в неуправляемый участок памяти ключ
                                    Marshal.StructureToPtr(
                                        pCertInfo.SubjectPublicKeyInfo,
                                        unmanagedPubKey,
                                        false);
                                    if (!_cryptoNativeApi.CryptImportPublicKeyInfo(hProv, MsgEncodingType.CAdESEncoding,
                                            unmanagedPubKey, ref hPubKey))
                                    {
                                        throw new IxdeTroException(ErrorCodes.ConvertPublicKeyError,
                                            "Ошибка получения открытого ключа подписанта", _cryptoNativeApi.GetLastError).LogException(_logger);
                                    }

                                    using (hPubKey)
                                    {
                                        cancellationToken.Check(_logger);
                                        // The verify result is stored as a flag instead of being
                                        // thrown. A bad signature value gives a signer with
                                        // isValid false, while a digest mismatch earlier aborts
                                        // the whole call.
                                        isValid = _cryptoNativeApi.CryptVerifySignature(hashHandle, signedData,
                                            signedData.Length, hPubKey, null, CryptSignAndVerifyHashFlags.Zero);
                                    }
                                }
                                finally
                                {
                                    Marshal.FreeHGlobal(
                                        unmanagedPubKey);
                                }
                            }

                            // The certificate wrapper is built from the same handle that supplied
                            // the public key, so the returned signer matches the key that was
                            // checked.
                            var certificate = _certFactory.Create(certHandle);
                            signers.Add(new Signer(certificate, isValid));
                        }
                    }
                }
            }

            return new VerifyResult(signers);
        }
        catch (CancellationException)
        {
            throw;
        }
        catch (IxdeTroException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new IxdeTroException(e, ErrorCodes.SignVerificationError, $"Ошибка при проверке подписи [{e.Message}]").LogException(_logger);
        }
    }

    #endregion

    #region BigXmlDocumentOperations

    /// <summary>
    /// Everything one signature needs for the native checks, gathered while the truncated document
    /// is loaded. The native checks then run after that pass without reopening the document. The
    /// Stream fields are temp streams that hold prepared elements waiting to be hashed.
    /// </summary>
    private struct SignatureValues
    {
        public string hashValue;
        public byte[] certBytes;
        public byte[] signedInfoCanonicBytes;
        public byte[] signatureBytes;
        public Stream preparedNode;
        public string prefixesForTransform;
        /// <summary>
        /// One entry for each Reference after the first, holding its expected digest, its prepared
        /// element stream and its prefix string, in document order.
        /// </summary>
        public List<(string hashValue, Stream preparedNode, string prefixesForTransform)> otherReferences;

        /// <summary>
        /// Enables the positional deconstruction used in VerifyXDoc's foreach. The order of the out
        /// parameters fixes the order of the names in that loop, so the two must change together.
        /// </summary>
        public void Deconstruct(out string hashValue, out byte[] certBytes, out byte[] signedInfoCanonicBytes,
            out byte[] signatureBytes, out Stream preparedNode, out string prefixesForTransform,
            out List<(string hashValue, Stream preparedNode, string prefixesForTransform)> otherReferences)
        {
            hashValue = this.hashValue;
            certBytes = this.certBytes;
            signedInfoCanonicBytes = this.signedInfoCanonicBytes;
            signatureBytes = this.signatureBytes;
            preparedNode = this.preparedNode;
            prefixesForTransform = this.prefixesForTransform;
            otherReferences = this.otherReferences;
        }
    }

    /// <summary>
    /// Loads the truncated document, walks its Signature elements with the same lookup rules as
    /// VerifyXml, and resolves text through textNodesStream. The result is a fully built List, so
    /// every extraction error surfaces at the call site before any signature is verified.
    /// </summary>
    private IEnumerable<SignatureValues> ExtractSignatureValues(Stream truncatedStream, Stream textNodesStream,
        TempFileHelper tempFileHelper, CancellationToken cancellationToken = new CancellationToken())
    {
        // Passing true lets the reader detect the encoding from a byte order mark at the start of
        // the truncated stream.
        using var sr = new StreamReader(truncatedStream, true);
        using var xmlReader = XmlReader.Create(sr);     
        var xmlDoc = XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);
        var elRoot = xmlDoc.Root;

        var nsMgr = new XmlNamespaceManager(xmlReader.NameTable);
        nsMgr.AddNamespace("S", "http://schemas.xmlsoap.org/soap/envelope/");
        nsMgr.AddNamespace("wsu",
            "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
        nsMgr.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");
        nsMgr.AddNamespace("wsse",
            "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

        var nodes = xmlDoc.XPathSelectElements("//xmldsig:Signature", nsMgr);

        // XPathSelectElements is lazy. Any only tests for a first match, and the foreach below
        // runs the query again.
        if (!nodes.Any())
        {
            throw new TxArgumentException("Не удалось найти информацию о подписи").LogException(_logger);
        }

        List<SignatureValues> result = new List<SignatureValues>();
        foreach (var node in nodes)
        {
            var signedInfoNode = node.XPathSelectElement("xmldsig:SignedInfo", nsMgr);
            if (signedInfoNode == null)
            {
                throw new TxArgumentException("Не удалось найти информацию о подписи").LogException(_logger);
            }

            var refNode = signedInfoNode.XPathSelectElement("xmldsig:Reference", nsMgr);
            if (refNode == null)
            {
                throw new TxArgumentException("Не удалось найти ссылку на подписанные данные")
                    .LogException(_logger);
            }

            if (!refNode.Attributes().Any())
            {
                continue;
            }

            // Drops the leading fragment character, as in VerifyXml. A Reference without a URI
            // attribute produces a null id, which ToXPathLiteral turns into ''.
            string blockId = refNode.Attribute("URI")?.Value.Substring(1);

            var hashNode = refNode.XPathSelectElement("xmldsig:DigestValue", nsMgr);
            if (hashNode == null)
            {
                throw new TxArgumentException("Не удалось найти хэш данных в документе")
                    .LogException(_logger);
            }

            if (elRoot == null)
            {
                continue;
            }

            // Take(2) stops the search at the second match, which is enough to detect a duplicate
            // id without scanning the whole document.
            var contextElements = elRoot
                .XPathSelectElements($"//*[@*[translate(local-name(), 'ID', 'id') = 'id'] = {ToXPathLiteral(blockId)}]", nsMgr)
                .Take(2)
                .ToList();
            if (contextElements.Count > 1)
            {
                throw new TxArgumentException("Найдено несколько элементов с одинаковым идентификатором")
                    .LogException(_logger);
            }

            var context = contextElements.FirstOrDefault();

            if (context == null)
            {
                throw new TxArgumentException("Не удалось найти данные по ссылке из подписи в документе")
                    .LogException(_logger);
            }

            var sValueNode = node.XPathSelectElement("xmldsig:SignatureValue", nsMgr);

            if (sValueNode == null)
            {
                throw new TxArgumentException("Не удалось найти значение подписи в документе")
                    .LogException(_logger);
            }

            // An attribute selection from XPathEvaluate comes back as an enumerable of objects,
            // and First takes the first attribute. With no match, First throws, and VerifyXDoc
            // reports that as SignVerificationError.
            string tokenId = (node.XPathEvaluate("xmldsig:KeyInfo/wsse:SecurityTokenReference/wsse:Reference/@URI", nsMgr) as IEnumerable<object>)?.Cast<XAttribute>().First().Value.Substring(1);

            //определяем узел со значением сертификата подписи. если не существует, то ищем в соседних узлах
            var tokenLiteral = ToXPathLiteral(tokenId);
            var certStrNode = elRoot.XPathSelectElement(
                $"/S:Envelope/S:Header/wsse:Security[@S:actor={tokenLiteral}]/wsse:BinarySecurityToken[@wsu:Id={tokenLiteral}]",
                nsMgr);
            if (certStrNode == null)
            {
                certStrNode = node.Parent?.XPathSelectElement(
                    $"wsse:BinarySecurityToken[@wsu:Id={tokenLiteral}]", nsMgr);
            }

            if (certStrNode == null)
            {
                throw new TxArgumentException("Не удалось найти сертификат подписанта в документе")
                    .LogException(_logger);
            }

            // Element values in the truncated document are resolved through ExtractNodeString with
            // the text-node stream before they are Base64-decoded. The signature value, the
            // certificate and each digest are all read this way.
            byte[] signedData =
                Convert.FromBase64String(
                    HugeXmlHelper.ExtractNodeString(sValueNode.Value, textNodesStream));

            // Reversed in place for the same native verify call as in VerifyXml.
            Array.Reverse(signedData);

            // SignedInfo is rebuilt with its real text before canonicalization. The transformed
            // stream is disposed at the end of this iteration, and the bytes are copied out first
            // by ToArray.
            var signedInfoWithoutTransform =
                HugeXmlHelper.RestoreNode(signedInfoNode, textNodesStream, _logger, cancellationToken);

            using var transformed = SignatureHelper.MakeCanonicalTransform(signedInfoWithoutTransform);

            byte[] bytes = transformed.ToArray();

            byte[] certBytes = Convert.FromBase64String(HugeXmlHelper.ExtractNodeString(certStrNode.Value, textNodesStream));
            var hashValue = HugeXmlHelper.ExtractNodeString(hashNode.Value, textNodesStream);
            // Each signature gets its own temp stream from the owner helper passed in. The stream
            // stays open in the record until VerifyXDoc hashes it.
            var fileForSaveHash = tempFileHelper.MakeTempStream();
            // Writes the referenced element into the temp stream. The returned prefix string must
            // travel with that stream to CalculateElementHash.
            var prefixesForTransform =
                SignatureHelper.PrepareElementForTransform(context, XmlDocType.Soap, fileForSaveHash);
            var otherReferences = new List<(string hashValue, Stream preparedNode, string prefixesForTransform)>();
            // The extra references follow the same rules as in VerifyXml: a required URI and
            // DigestValue, exactly one element with the id, and a separate temp stream for each.
            foreach (var otherRef in signedInfoNode.XPathSelectElements("xmldsig:Reference", nsMgr).Skip(1))
            {
                var otherHashNode = otherRef.XPathSelectElement("xmldsig:DigestValue", nsMgr);
                var otherUri = otherRef.Attribute("URI")?.Value;
                if (otherHashNode == null || string.IsNullOrEmpty(otherUri))
                {
                    throw new TxArgumentException("Не удалось найти хэш данных в документе")
                        .LogException(_logger);
                }

                var otherContexts = elRoot
                    .XPathSelectElements($"//*[@*[translate(local-name(), 'ID', 'id') = 'id'] = {ToXPathLiteral(otherUri.Substring(1))}]", nsMgr)
                    .Take(2)
                    .ToList();
                if (otherContexts.Count > 1)
                {
                    throw new TxArgumentException("Найдено несколько элементов с одинаковым идентификатором")
                        .LogException(_logger);
                }

                if (otherContexts.Count == 0)
                {
                    throw new TxArgumentException("Не удалось найти данные по ссылке из подписи в документе")
                        .LogException(_logger);
                }

                var otherStream = tempFileHelper.MakeTempStream();
                var otherPrefixes =
                    SignatureHelper.PrepareElementForTransform(otherContexts[0], XmlDocType.Soap, otherStream);
                otherReferences.Add((HugeXmlHelper.ExtractNodeString(otherHashNode.Value, textNodesStream),
                    otherStream, otherPrefixes));
            }

            result.Add(new SignatureValues
            {
                hashValue = hashValue,
                certBytes = certBytes,
                signedInfoCanonicBytes = bytes,
                signatureBytes = signedData,
                prefixesForTransform = prefixesForTransform,
                preparedNode = fileForSaveHash,
                otherReferences = otherReferences
            });
        }

        return result;
    }

    /// <summary>
    /// Huge-file path. It prepares temp streams, extracts every signature, then runs the same
    /// native checks as VerifyXml on the saved bytes and streams. Its exception mapping matches
    /// VerifyXml.
    /// </summary>
    private IVerifyResult VerifyXDoc(Stream signedContent,
        CancellationToken cancellationToken = new CancellationToken())
    {
        try
        {
            using var tempFileHelper = new TempFileHelper(_crossCryptoSettings.TempFilePath);
            using var tempStreamOuter = tempFileHelper.MakeTempStream();
            using var tempStreamInner = tempFileHelper.MakeTempStream();
            // Fills two temp streams from the input. ExtractSignatureValues reads the outer one as
            // the truncated document, and the inner one as the text store that is also used when
            // hashing.
            HugeXmlHelper.PrepareHugeFile(signedContent, tempStreamOuter, tempStreamInner, _logger,
                cancellationToken);

            var signers = new List<ISigner>();

            // A second temp helper owns the prepared-element streams created during extraction,
            // kept apart from the two streams above.
            using var tempFileOwnerHelper = new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath);

            var parsedSignatures = ExtractSignatureValues(tempStreamOuter, tempStreamInner, tempFileOwnerHelper, cancellationToken);
            // The records are deconstructed positionally, so the names here rely on the parameter
            // order of SignatureValues.Deconstruct.
            foreach (var (hashValue, certBytes, signedInfoCanonicBytes, signedData, preparedNode, prefixesForTransform, otherReferences) in
                     parsedSignatures)
            {
                SafeCertContextHandle certHandle = _cryptHelper.CreateCertFromByteArray(certBytes);

                CommonStructure.CERT_CONTEXT certBody = (CommonStructure.CERT_CONTEXT)Marshal.PtrToStructure(
                    certHandle.DangerousGetHandle(),
                    typeof(CommonStructure.CERT_CONTEXT));

                CommonStructure.CERT_INFO pCertInfo =
                    (CommonStructure.CERT_INFO)Marshal.PtrToStructure(certBody.pCertInfo,
                        typeof(CommonStructure.CERT_INFO));

                CryptParamSelector objCrypPar = new CryptParamSelector();

                // As in VerifyXml, the provider type and hash algorithm come from the certificate
                // and apply to every digest of this signature.
                objCrypPar.InitializeCryptParams(pCertInfo);

                cancellationToken.Check(_logger);

                SafeCryptProvHandle hProv = new SafeCryptProvHandle();
                if (!_cryptoNativeApi.CryptAcquireContext(ref hProv, null, null,
                        objCrypPar.ProvType, CryptAcquireContextFlags.Verifycontext, _tokenLogon))
                {
                    throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);
                }

                using (hProv)
                {
                    //считаем хэш секции подписываемых данных
                    var localHash = _xDocXmlSignHelper.CalculateElementHash(
                        prepared: preparedNode,
                        prefixesForTransform: prefixesForTransform,
                        type: XmlDocType.Soap,
                        hashAlgorithm: objCrypPar.HashAlgorithm,
                        tempStreamInner, cancellationToken: cancellationToken);
                    if (!Convert.ToBase64String(localHash).Equals(hashValue))
                    {
                        throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
                    }

                    foreach (var (otherHashValue, otherNode, otherPrefixes) in otherReferences)
                    {
                        var otherHash = _xDocXmlSignHelper.CalculateElementHash(
                            prepared: otherNode,
                            prefixesForTransform: otherPrefixes,
                            type: XmlDocType.Soap,
                            hashAlgorithm: objCrypPar.HashAlgorithm,
                            tempStreamInner, cancellationToken: cancellationToken);
                        if (!Convert.ToBase64String(otherHash).Equals(otherHashValue))
                        {
                            throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
                        }
                    }

                    cancellationToken.Check(_logger);
                    if (!_cryptoNativeApi.CryptCreateHash(hProv, objCrypPar.HashAlgorithm,
                            SafeKeyHandle.InvalidHandle,
                            CryptCreateHashFlags.Zero, out var hashHandle))
                    {
                        throw new IxdeTroException(ErrorCodes.HashObjectCreationError,
                            "Ошибка создания объекта-хэша.", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    bool isValid;
                    using (hashHandle)
                    {

                        // The SignedInfo bytes were already canonicalized during extraction, so
                        // they go straight into the native hash.
                        if (!_cryptoNativeApi.CryptHashData(hashHandle, signedInfoCanonicBytes, signedInfoCanonicBytes.Length, 0))
                        {
                            throw new IxdeTroException(ErrorCodes.HashCalculatingError,
                                "Ошибка хэширования данных",
                                _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        SafeKeyHandle hPubKey = new SafeKeyHandle();

                        //Выделяем память под ключ
                        var unmanagedPubKey =
                            Marshal.AllocHGlobal(
                                Marshal.SizeOf(pCertInfo.SubjectPublicKeyInfo));
                        try
                        {
                            //Записываем в неуправляемый участок памяти ключ
                            Marshal.StructureToPtr(
                                pCertInfo.SubjectPublicKeyInfo,
                                unmanagedPubKey,
                                false);
                            if (!_cryptoNativeApi.CryptImportPublicKeyInfo(hProv, MsgEncodingType.CAdESEncoding,
                                    unmanagedPubKey, ref hPubKey))
                            {
                                throw new IxdeTroException(ErrorCodes.ConvertPublicKeyError,
                                    "Ошибка получения открытого ключа подписанта",
                                    _cryptoNativeApi.GetLastError).LogException(_logger);
                            }

                            using (hPubKey)
                            {
                                cancellationToken.Check(_logger);
                                // As in VerifyXml, a bad signature value is stored as isValid
                                // false rather than thrown.
                                isValid = _cryptoNativeApi.CryptVerifySignature(hashHandle, signedData,
                                    signedData.Length, hPubKey, null, CryptSignAndVerifyHashFlags.Zero);
                            }
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(
                                unmanagedPubKey);
                        }
                    }

                    var certificate = _certFactory.Create(certHandle);
                    signers.Add(new Signer(certificate, isValid));
                }
            }

            return new VerifyResult(signers);
        }
        catch (CancellationException)
        {
            throw;
        }
        catch (IxdeTroException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new IxdeTroException(e, ErrorCodes.SignVerificationError,
                $"Ошибка при проверке подписи [{e.Message}]").LogException(_logger);
        }
    }

    #endregion

    /// <summary>
    /// Calls RemoveXmlNode with the element name Header and the two streams. Failures other than
    /// cancellation and IxdeTroException are reported as InvalidXmlDocument, not as
    /// SignVerificationError.
    /// </summary>
    public void DetachSignSoap(Stream signStream, Stream dataStream,
        CancellationToken cancellationToken = new CancellationToken())
    {
        try
        {
            SignatureHelper.RemoveXmlNode(signStream, dataStream, "Header", _logger, cancellationToken);
        }
        catch (CancellationException)
        {
            throw;
        }
        catch (IxdeTroException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new IxdeTroException(ex, ErrorCodes.InvalidXmlDocument, $"Некорректный документ xml [{ex.Message}]")
                .LogException(_logger);
        }
    }
}
