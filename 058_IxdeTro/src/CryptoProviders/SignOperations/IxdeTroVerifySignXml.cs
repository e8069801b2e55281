/*
 * Checks an XMLDSig signature embedded in an XML document and can write the document back out
 * without its Signature element. Verify picks a path by stream size: small documents are loaded
 * whole into an XmlDocument, while large ones are split into temporary streams and rebuilt in
 * parts. Both paths follow the same order: check that the stored DigestValue matches a fresh hash
 * of the data with Signature removed, hash the canonical SignedInfo, import the public key from
 * the embedded X509Certificate, and verify SignatureValue with the native API. A digest mismatch
 * throws, but a failed signature check returns a signer marked invalid.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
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
using Transform = System.Security.Cryptography.Xml.Transform;

namespace IxdeTro.CryptoProviders.SignOperations;

/// <summary>
/// Проверка подписи Xml
/// </summary>
internal class IxdeTroVerifySignXml : IIxdeTroVerifySignXml
{
    /// <summary>
    /// Программный интерфейс для осуществления криптографических операций в среде Windows
    /// </summary>
    private readonly IElraVo _cryptoNativeApi;
    /// <summary>
    /// Методы-помощники для работы с сертификатами.
    /// </summary>
    private readonly ICryptHelper _cryptHelper;
    /// <summary>
    /// Интерфейс для работы c crypto токеном
    /// </summary>
    private readonly IVellaTecTokenLogon _tokenLogon;
    /// <summary>
    /// Фабрика сертификатов
    /// </summary>
    private readonly IX509CertificateFactory _certFactory;
    /// <summary>
    /// Реализация ICryptoLoggerAdapter
    /// </summary>
    private readonly ICryptoLoggerAdapter? _logger;
    /// <summary>
    /// Реализация ICrossCryptoSettings
    /// </summary>
    private readonly ICrossCryptoSettings _crossCryptoSettings;
    /// <summary>
    /// Методы-помощники для обработки больших файлов
    /// </summary>
    private readonly IXDocXmlSignHelper _xDocXmlSignHelper;

    /// <summary>
    /// Инициализирует экземпляр <see cref="IxdeTroVerifySignXml"/>
    /// </summary>
    /// <param name="cryptoNativeApi">Программный интерфейс для осуществления криптографических операций в среде Windows</param>
    /// <param name="cryptHelper">Методы-помощники для работы с сертификатами.</param>
    /// <param name="tokenLogon">Интерфейс для работы c crypto токеном</param>
    /// <param name="certFactory">Фабрика сертификатов</param>
    /// <param name="logger">Интерфейс для ведения логирования основных уровней</param>
    /// <param name="crossCryptoSettings">Настройки CrossCrypto</param>
    /// <param name="xDocXmlSignHelper">Методы-помощники для обработки больших файлов</param>
    public IxdeTroVerifySignXml(IElraVo cryptoNativeApi,
        ICryptHelper cryptHelper,
        IVellaTecTokenLogon tokenLogon,
        IX509CertificateFactory certFactory,
        ICryptoLoggerAdapter? logger,
        ICrossCryptoSettings crossCryptoSettings,
        IXDocXmlSignHelper xDocXmlSignHelper)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _cryptHelper = cryptHelper;
        _tokenLogon = tokenLogon;
        _certFactory = certFactory;
        _logger = logger;
        _crossCryptoSettings = crossCryptoSettings;
        _xDocXmlSignHelper = xDocXmlSignHelper;
    }
    #region Verify
    /// <summary>
    /// Осуществляет проверку подлинности электронной цифровой подписи XML-документа.
    /// </summary>
    /// <param name="signedContent">Подписанный документ</param>
    /// <param name="unpackContent">Вместо этого просто бросаем исключение</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Результат <see cref="IVerifyResult"/></returns>
    /// <exception cref="IxdeTroException">Операция не поддерживается для XML</exception>
    public IVerifyResult Verify(Stream signedContent, Stream unpackContent, CancellationToken cancellationToken = default)
    {
        // This overload always throws, so callers cannot request unpacked content for XML. The
        // signature stays inside the document, and DetachSignXml writes the data without it.
        throw new IxdeTroException(ErrorCodes.Xml).LogException(_logger);
    }
    /// <summary>
    /// Осуществляет проверку подлинности электронной цифровой подписи XML-документа.
    /// </summary>
    /// <param name="signedContent">Подписанный документ</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Результат <see cref="IVerifyResult"/></returns>
    /// <exception cref="IxdeTroException">Пустой документ</exception>
    /// <exception cref="IxdeTroException">Зашифрованное сообщение</exception>
    /// <exception cref="IxdeTroException">Не удалось найти информацию о подписи</exception>
    /// <exception cref="IxdeTroException">Отклоненный</exception>
    public IVerifyResult Verify(Stream signedContent, CancellationToken cancellationToken = default)
    {
        // Streams that IsHugeFile reports as too large for the MaxFileSizeInMemory setting go to
        // the temp-file path. All others are parsed fully in memory. Both return the same kind of
        // result.
        if (Helper.StreamHelper.StreamChecker.IsHugeFile(signedContent, _crossCryptoSettings.MaxFileSizeInMemory))
        {
            return VerifyXDoc(signedContent, cancellationToken);
        }
        else
        {
            return VerifyXml(signedContent, cancellationToken);
        }
    }

    /// <summary>
    /// Осуществляет проверку подлинности электронной цифровой подписи XML-документа.
    /// </summary>
    /// <param name="signedContent">Подписанный документ</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Результат проверки</returns>
    private IVerifyResult VerifyXml(Stream signedContent, CancellationToken cancellationToken = default)
    {
        //загружаем
        var doc = new XmlDocument { PreserveWhitespace = true };
        // PreserveWhitespace on the document matters because the digest is computed over exact
        // text. Any SystemException from Load, such as malformed XML, is reported as XmlReadError
        // rather than as a verification error.
        try
        {
            doc.Load(signedContent);
        }
        catch (SystemException ex)
        {
            throw new IxdeTroException(ex, ErrorCodes.XmlReadError, $"Некорректный документ xml [{ex.Message}]").LogException(_logger);
        }

        // The catch blocks at the end rethrow CancellationException and IxdeTroException
        // unchanged. Any other exception is wrapped as XmlVerificationError with its message
        // attached, so callers see only those error kinds.
        try
        {
            var root = doc.DocumentElement;
            var manager = new XmlNamespaceManager(doc.NameTable);
            // The XPath queries below use the xmldsig prefix, which must be bound to the XMLDSig
            // namespace URI. A prefixed query cannot match anything without this binding.
            manager.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");

            // Only the first Signature in document order is used. The result therefore holds at
            // most one signer, even when the document carries several signatures.
            var signature = doc.SelectSingleNode("//xmldsig:Signature", manager);
            if (signature is null)
            {
                throw new TxArgumentException("Не удалось найти информацию о подписи.").LogException(_logger);
            }

            var signersList = new List<ISigner>();

            var signedInfo = signature.SelectSingleNode("xmldsig:SignedInfo", manager);

            if (signedInfo is null)
            {
                throw new TxArgumentException("Не удалось найти информацию о подписи.").LogException(_logger);
            }

            // The query starts with "//", so it searches the whole document rather than only
            // SignedInfo. It takes the first DigestValue in document order.
            var hashValue = signedInfo.SelectSingleNode("//xmldsig:DigestValue", manager);
            if (hashValue is null)
            {
                throw new TxArgumentException("Не удалось найти хэш данных в документе.").LogException(_logger);
            }

            //секция там, где находится собственно подпись
            if (root != null)
            {
                // This picks the first element in document order whose local name is not
                // Signature, which is normally the root itself. For example, in
                // <Doc><Body/><Signature/></Doc> it returns Doc.
                var dataNode = root.SelectSingleNode("//*[local-name() != 'Signature']", manager);
                var signatureValue = signature.SelectSingleNode("xmldsig:SignatureValue", manager);
                if (signatureValue is null)
                {
                    throw new TxArgumentException("Не удалось найти значение подписи в документе.").LogException(_logger);
                }

                var certificateMessage = root.SelectSingleNode("//xmldsig:X509Certificate", manager);
                if (certificateMessage is null)
                {
                    throw new TxArgumentException("Не удалось найти сертификат подписанта в документе.").LogException(_logger);
                }

                // SignatureValue is Base64 in big-endian order, but CryptoAPI's
                // CryptVerifySignature reads signature bytes little-endian. Reversing the array in
                // place converts between the two.
                var signatureTxt = Convert.FromBase64String(signatureValue.InnerText);
                Array.Reverse(signatureTxt);
                var certBytes = Convert.FromBase64String(certificateMessage.InnerText);
                // The certificate's native CERT_CONTEXT is read, and its pCertInfo pointer is
                // dereferenced into a managed CERT_INFO. That CERT_INFO supplies both the
                // algorithm choice and the public key below.
                var certCont = _cryptHelper.CreateCertFromByteArray(certBytes);
                var certInfo = (CERT_INFO)Marshal.PtrToStructure
                    (
                        ((CERT_CONTEXT)Marshal.PtrToStructure
                            (
                                certCont.DangerousGetHandle(),
                                typeof(CERT_CONTEXT)
                            )).pCertInfo, typeof(CERT_INFO)
                    );

                var cryptParamSelector = new CryptParamSelector();
                // The selector reads the certificate info and sets ProvType and HashAlgorithm.
                // These decide which provider is opened and which hash is used for both the digest
                // and the SignedInfo.
                cryptParamSelector.InitializeCryptParams(certInfo);

                // Cancellation is checked before any native handle is acquired, so a cancelled
                // call leaves nothing to release.
                cancellationToken.Check(_logger);

                var provContext = new SafeCryptProvHandle();

                // VERIFYCONTEXT with null container and provider names opens a provider context
                // without a private key container, which is all that verifying with a public key
                // needs.
                var acquireContextResult = _cryptoNativeApi.CryptAcquireContext(
                    ref provContext,
                    null!,
                    null!,
                    cryptParamSelector.ProvType,
                    CryptAcquireContextFlags.VERIFYCONTEXT,
                    _tokenLogon);
                if (!acquireContextResult)
                {
                    throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);
                }

                // The provider context is released when this block ends, after the hash and key
                // handles created from it have been disposed.
                using (provContext)
                {
                    // The data element is copied into a separate document and its Signature is
                    // removed, so the digest covers the content as it was before signing.
                    // RemoveChild needs Signature to be a direct child of the root; otherwise it
                    // throws, and the generic catch turns that into a verification error.
                    var unsignedDocument = new XmlDocument { PreserveWhitespace = true };
                    unsignedDocument.LoadXml(dataNode!.OuterXml);
                    unsignedDocument.DocumentElement?.RemoveChild(unsignedDocument.SelectSingleNode("//xmldsig:Signature", manager)
                        ?? throw new TxArgumentException("SelectSingleNode").LogException(_logger));

                    XmlSignHelper xmlSignHelper = new XmlSignHelper(_cryptoNativeApi, _tokenLogon, _logger);
                    // The body digest uses the same hash algorithm the certificate selected. That
                    // value is then compared with DigestValue.
                    var dataHash = xmlSignHelper.CalculateBodyHash(unsignedDocument, XmlDocType.Xml, cryptParamSelector.HashAlgorithm
                        , cancellationToken
                        );

                    // This compares Base64 strings exactly and is case-sensitive, so extra
                    // whitespace inside DigestValue counts as a mismatch. A mismatch throws
                    // instead of producing an invalid signer.
                    if (!Convert.ToBase64String(dataHash).Equals(hashValue.InnerText))
                    {
                        throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
                    }

                    // если контрольные суммы не расходятся,
                    // вычисляем хэш от подписанного блока
                    var signedInfoDoc = new XmlDocument { PreserveWhitespace = true };
                    // SignedInfo is imported into an empty document of its own so that
                    // canonicalization produces bytes for that element alone.
                    var clonedSignedInfo = signedInfoDoc.ImportNode(signedInfo, true);
                    signedInfoDoc.AppendChild(clonedSignedInfo);

                    // Необходимо выполнить каноникализацию (преобразование 
                    // в канонический вид http://www.w3.org/TR/2001/REC-xml-c14n-20010315#) 
                    // достигаем этого с помощью специального класса трансформации
                    var transform = new XmlDsigC14NTransform();
                    transform.LoadInput(signedInfoDoc);
                    // The output of the C14N transform is read as a MemoryStream, and its bytes
                    // are exactly what the signature was computed over.
                    using var signedInfoCanonicStream = (MemoryStream)transform.GetOutput();
                    var signedInfoCanonicBytes = signedInfoCanonicStream.ToArray();

                    cancellationToken.Check(_logger);

                    // A hash object is created from the provider context, with no key and flags 0.
                    // It must be created after the context and released before it.
                    var hashCreateResult = _cryptoNativeApi.CryptCreateHash(
                        provContext,
                        cryptParamSelector.HashAlgorithm,
                        SafeKeyHandle.InvalidHandle,
                        0,
                        out var hashHandler);

                    if (!hashCreateResult)
                    {
                        throw new IxdeTroException(ErrorCodes.CryptCreateHashError, $"Ошибка создания объекта-хэша.", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    bool signIsValid;
                    X509CertificateTx x509Cert;
                    using (hashHandler)
                    {
                        // Only the canonical SignedInfo bytes are hashed. The data itself is
                        // covered indirectly through the DigestValue already checked above.
                        if (!_cryptoNativeApi.CryptHashData(
                            hashHandler,
                            signedInfoCanonicBytes,
                            signedInfoCanonicBytes.Length,
                            0))
                        {
                            throw new IxdeTroException(ErrorCodes.CryptHashDataError, $"Ошибка хэширования данных", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        SafeKeyHandle publicKeyHandle = new SafeKeyHandle();
                        // CryptImportPublicKeyInfo takes a pointer, so the managed
                        // SubjectPublicKeyInfo is copied into unmanaged memory of its own
                        // marshaled size. The finally block frees that memory whether or not the
                        // import succeeds.
                        int size = Marshal.SizeOf(certInfo.SubjectPublicKeyInfo);
                        IntPtr ptr = Marshal.AllocHGlobal(size);
                        try
                        {
                            Marshal.StructureToPtr(certInfo.SubjectPublicKeyInfo, ptr, false);

                            var importPublicKeyInfoResult = _cryptoNativeApi.CryptImportPublicKeyInfo(
                                provContext,
                                MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING,
                                ptr,
                                ref publicKeyHandle);
                            if (!importPublicKeyInfoResult)
                            {
                                throw new IxdeTroException(ErrorCodes.CryptImportPublicKeyInfoError, $"Ошибка получения открытого ключа подписанта!", _cryptoNativeApi.GetLastError).LogException(_logger);
                            }

                            using (publicKeyHandle)
                            {
                                cancellationToken.Check(_logger);

                                // используем WinAPI функцию CryptVerifySignature для проверки подписи
                                // полученный хэш отправляем на верификацию
                                signIsValid = _cryptoNativeApi.CryptVerifySignature(
                                            hashHandler,
                                            signatureTxt,
                                            signatureTxt.Length,
                                            publicKeyHandle,
                                            null!,
                                            CryptSignAndVerifyHashFlags.None);
                            }
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(ptr);
                        }
                    }

                    // The certificate wrapper is built from the same context that supplied the
                    // public key. It is created only after the native hash and key handles are
                    // released.
                    x509Cert = _certFactory.Create(certCont);
                    signersList.Add(new Signer(x509Cert, signIsValid));
                }
            }
            // If the document has no root element, the list stays empty and a result with no
            // signers is returned.
            return new VerifyResult(signersList);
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
            throw new IxdeTroException(ex, ErrorCodes.XmlVerificationError, $"Ошибка при проверке подписи [{ex.Message}]").LogException(_logger);
        }
    }

    /// <summary>
    /// Carries the values that ExtractSignatureValues pulls from a large document to VerifyXDoc.
    /// Deconstruct lets the caller unpack them into separate variables. signatureBytes is already
    /// reversed for CryptoAPI, and hashValue is the Base64 digest text.
    /// </summary>
    private struct SignatureValues
    {
        public string hashValue;
        public byte[] certBytes;
        public byte[] signedInfoCanonicBytes;
        public byte[] signatureBytes;
        public string prefixesForTransform;

        public void Deconstruct(out string hashValue, out byte[] certBytes, out byte[] signedInfoCanonicBytes, out byte[] signatureBytes, out string prefixesForTransform)
        {
            hashValue = this.hashValue;
            certBytes = this.certBytes;
            signedInfoCanonicBytes = this.signedInfoCanonicBytes;
            signatureBytes = this.signatureBytes;
            prefixesForTransform = this.prefixesForTransform;
        }
    }

    /// <summary>
    /// Parses the truncated document and finds Signature, SignedInfo, DigestValue, SignatureValue
    /// and X509Certificate with the same queries as the in-memory path. Element values in the
    /// truncated document are passed, together with textNodesStream, to HugeXmlHelper to recover
    /// their real text. As a side effect, it writes the data element without Signature into
    /// preparedRootStream.
    /// </summary>
    private SignatureValues ExtractSignatureValues(Stream truncatedStream, Stream textNodesStream, Stream preparedRootStream, CancellationToken cancellationToken = default)
    {
        //обрезанный xml (без текстовых нод). Используется для создания объектов XDocument.
        using StreamReader reader = new StreamReader(truncatedStream);
        using XmlReader truncatedReader = XmlReader.Create(reader);
        // Whitespace is kept for the same reason as in the in-memory path: later hashing depends
        // on the exact text.
        var doc = XDocument.Load(truncatedReader, LoadOptions.PreserveWhitespace);
        var root = doc.Root;

        if (root == null)
        {
            throw new TxArgumentException("Пустой документ").LogException(_logger);
        }

        // The namespace manager shares the reader's name table, and the xmldsig prefix is bound
        // for the queries below.
        var manager = new XmlNamespaceManager(truncatedReader.NameTable);
        manager.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");

        var signature = doc.XPathSelectElement("//xmldsig:Signature", manager);
        if (signature is null)
        {
            throw new TxArgumentException("Не удалось найти информацию о подписи.").LogException(_logger);
        }

        var signedInfo = signature.XPathSelectElement("xmldsig:SignedInfo", manager);

        if (signedInfo is null)
        {
            throw new TxArgumentException("Не удалось найти информацию о подписи.").LogException(_logger);
        }

        var hashValue = signedInfo.XPathSelectElement("//xmldsig:DigestValue", manager);
        if (hashValue is null)
        {
            throw new TxArgumentException("Не удалось найти хэш данных в документе.").LogException(_logger);
        }

        // The DigestValue text held in the truncated document is resolved against textNodesStream
        // to give the real Base64 digest.
        var hashDocValue = HugeXmlHelper.ExtractNodeString(hashValue.Value, textNodesStream);

        using MemoryStream signedInfoCanonicMemoryStream = SignatureHelper
            .MakeCanonicalTransform(HugeXmlHelper.RestoreNode(signedInfo, textNodesStream, _logger, cancellationToken));

        // SignedInfo is first rebuilt with its real text by RestoreNode and then canonicalized by
        // MakeCanonicalTransform. The bytes are copied out before the stream is disposed at the
        // end of the method.
        var signedInfoCanonicBytes = signedInfoCanonicMemoryStream.ToArray();
        //секция там, где находится собственно подпись
        //секция с данными
        var dataNode = root.XPathSelectElement("//*[local-name() != 'Signature']", manager);

        //секция значения
        var signatureValue = signature.XPathSelectElement("xmldsig:SignatureValue", manager);
        if (signatureValue is null)
        {
            throw new TxArgumentException("Не удалось найти значение подписи в документе.").LogException(_logger);
        }

        var certificateMessage = root.XPathSelectElement("//xmldsig:X509Certificate", manager);
        if (certificateMessage is null)
        {
            throw new TxArgumentException("Не удалось найти сертификат подписанта в документе.").LogException(_logger);
        }

        // The signature text is restored, decoded and reversed in the same way as in VerifyXml, so
        // both paths hand the native API the same byte order.
        var signatureString = HugeXmlHelper.ExtractNodeString(signatureValue.Value, textNodesStream);
        var signatureTxt = Convert.FromBase64String(signatureString);
        Array.Reverse(signatureTxt);

        var certificateString = HugeXmlHelper.ExtractNodeString(certificateMessage.Value, textNodesStream);
        var certBytes = Convert.FromBase64String(certificateString);

        // The "//" query searches the whole document that contains dataNode. A null dataNode or a
        // missing Signature both throw.
        var signatureNode = dataNode?.XPathSelectElement("//xmldsig:Signature", manager);
        if (signatureNode is null)
        {
            throw new TxArgumentException("dataNode").LogException(_logger);
        }

        // XElement.Remove detaches Signature from its parent at any depth. It changes the loaded
        // document, so the data prepared next excludes the signature.
        signatureNode.Remove();

        // The data element without Signature is written to preparedRootStream. The returned
        // prefixes string must later be passed unchanged to CalculateElementHash together with
        // that stream.
        var prefixesForTransform = SignatureHelper.PrepareElementForTransform(dataNode!, XmlDocType.Xml, preparedRootStream);

        return new SignatureValues
        {
            hashValue = hashDocValue,
            certBytes = certBytes,
            signedInfoCanonicBytes = signedInfoCanonicBytes,
            signatureBytes = signatureTxt,
            prefixesForTransform = prefixesForTransform
        };
    }

    private IVerifyResult VerifyXDoc(Stream signedContent, CancellationToken cancellationToken = default)
    {
        try
        {
            // The temp helper creates the intermediate streams. Using declarations dispose them in
            // reverse order, so each stream is closed before the helper itself.
            using var tempHelper = new TempFileHelper(_crossCryptoSettings.TempFilePath);
            using Stream truncatedStream = tempHelper.MakeTempStream();
            using Stream textNodesStream = tempHelper.MakeTempStream();

            // The input is split into a truncated document and a separate store of text nodes.
            // ExtractSignatureValues and the digest check both need these two streams filled
            // first.
            HugeXmlHelper.PrepareHugeFile(signedContent, truncatedStream, textNodesStream, _logger, cancellationToken);

            using Stream preparedRootStream = tempHelper.MakeTempStream();
            var (hashValue, certBytes, signedInfoCanonicBytes, signatureTxt, prefixesForTransform) =
                ExtractSignatureValues(truncatedStream, textNodesStream, preparedRootStream, cancellationToken);

            // The certificate info and algorithm selection are derived as in VerifyXml, from the
            // certificate bytes taken out of the large document.
            var certCont = _cryptHelper.CreateCertFromByteArray(certBytes);
            var certInfo = (CERT_INFO)Marshal.PtrToStructure(
                            ((CERT_CONTEXT)Marshal.PtrToStructure(
                                certCont.DangerousGetHandle(),
                                typeof(CERT_CONTEXT))).pCertInfo,
                            typeof(CERT_INFO));

            var cryptParamSelector = new CryptParamSelector();
            cryptParamSelector.InitializeCryptParams(certInfo);

            // The digest is recomputed from the prepared data stream, the prefixes and the
            // text-node store, then compared as exact Base64 text. Unlike VerifyXml, this check
            // runs before any provider context is opened.
            if (!Convert.ToBase64String(_xDocXmlSignHelper
                .CalculateElementHash(preparedRootStream, prefixesForTransform, XmlDocType.Xml, cryptParamSelector.HashAlgorithm, textNodesStream, cancellationToken)
                ).Equals(hashValue))
            {
                throw new TxArgumentException("Хэши не совпадают").LogException(_logger);
            }

            cancellationToken.Check(_logger);

            var signersList = new List<ISigner>();

            var provContext = new SafeCryptProvHandle();

            // The provider is opened without a key container, as in the in-memory path, using the
            // provider type chosen from the certificate.
            var acquireContextResult = _cryptoNativeApi.CryptAcquireContext(
                ref provContext,
                null!,
                null!,
                cryptParamSelector.ProvType,
                CryptAcquireContextFlags.VERIFYCONTEXT,
                _tokenLogon);
            if (!acquireContextResult)
            {
                throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);
            }

            using (provContext)
            {
                cancellationToken.Check(_logger);

                // создаем хэш
                var hashCreateResult = _cryptoNativeApi.CryptCreateHash(
                    provContext,
                    cryptParamSelector.HashAlgorithm,
                    SafeKeyHandle.InvalidHandle,
                    0,
                    out var hashHandler);

                if (!hashCreateResult)
                {
                    throw new IxdeTroException(ErrorCodes.CryptCreateHashError, $"Ошибка создания объекта-хэша.", _cryptoNativeApi.GetLastError).LogException(_logger);
                }

                bool signIsValid;
                X509CertificateTx x509Cert;
                using (hashHandler)
                {
                    if (!_cryptoNativeApi.CryptHashData(
                        hashHandler,
                        signedInfoCanonicBytes,
                        signedInfoCanonicBytes.Length,
                        0))
                    {
                        throw new IxdeTroException(ErrorCodes.CryptHashDataError, $"Ошибка хэширования данных", _cryptoNativeApi.GetLastError).LogException(_logger);
                    }

                    SafeKeyHandle publicKeyHandle = new SafeKeyHandle();
                    int size = Marshal.SizeOf(certInfo.SubjectPublicKeyInfo);
                    IntPtr ptr = Marshal.AllocHGlobal(size);
                    try
                    {
                        Marshal.StructureToPtr(certInfo.SubjectPublicKeyInfo, ptr, false);

                        // Both ASN.1 encoding flags are passed, matching the in-memory path, so
                        // the certificate's key info decodes the same way.
                        var importPublicKeyInfoResult = _cryptoNativeApi.CryptImportPublicKeyInfo(
                            provContext,
                            MsgEncodingType.PKCS_7_ASN_ENCODING | MsgEncodingType.X509_ASN_ENCODING,
                            ptr,
                            ref publicKeyHandle);

                        if (!importPublicKeyInfoResult)
                        {
                            throw new IxdeTroException(ErrorCodes.CryptImportPublicKeyInfoError, $"Ошибка получения открытого ключа подписанта!", _cryptoNativeApi.GetLastError).LogException(_logger);
                        }

                        using (publicKeyHandle)
                        {
                            cancellationToken.Check(_logger);

                            // используем WinAPI функцию CryptVerifySignature для проверки подписи
                            // полученный хэш отправляем на верификацию
                            signIsValid = _cryptoNativeApi.CryptVerifySignature(
                                        hashHandler,
                                        signatureTxt,
                                        signatureTxt.Length,
                                        publicKeyHandle,
                                        null!,
                                        CryptSignAndVerifyHashFlags.None);
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                }

                x509Cert = _certFactory.Create(certCont);
                signersList.Add(new Signer(x509Cert, signIsValid));
                // The result always holds exactly one signer, because only the first Signature
                // found is checked.
                return new VerifyResult(signersList);
            }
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
            throw new IxdeTroException(ex, ErrorCodes.XmlVerificationError, $"Ошибка при проверке подписи [{ex.Message}]").LogException(_logger);
        }
    }
    #endregion Verify

    /// <summary>
    /// Отрезает Signature от документа.
    /// </summary>
    /// <param name="signStream">Подписанный документ</param>
    /// <param name="dataStream">Документ без подписи</param>
    /// <param name="cancellationToken">Токен отмены</param>
    public void DetachSignXml(Stream signStream, Stream dataStream, CancellationToken cancellationToken = default)
    {
        try
        {
            // The Signature element is removed while streaming from signStream to dataStream. No
            // signature check is done, so this works on unverified documents.
            SignatureHelper.RemoveXmlNode(signStream, dataStream, "Signature", _logger, cancellationToken);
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
            // Unexpected failures are reported as XmlReadError, not as verification errors,
            // because only the document's structure is handled here.
            throw new IxdeTroException(ex, ErrorCodes.XmlReadError, $"Некорректный документ xml [{ex.Message}]").LogException(_logger);
        }
    }
}
