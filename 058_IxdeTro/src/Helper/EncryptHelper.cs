/*
 * Encrypts a stream for a recipient certificate with a GOST 28147 session key through
 * CryptoAPI-style native calls, and returns the result either as raw key material or as an XML
 * Encryption EncryptedData document. EncryptData takes the key agreement from the sender's own
 * exchange key and hands the wrapped session key and IV back to the caller. EncryptWithType first
 * adds the sender certificate to the SOAP header for Soap20 input, in memory or through a temp
 * stream depending on size. It then encrypts with an ephemeral key and builds the EncryptedData
 * model from the ciphertext and a BER key-transport structure. Last, it overwrites the destination
 * with the XML or SOAP serialization. The destination is therefore written twice: first IV plus
 * ciphertext, then the document that embeds them.
 */
using System;
using System.Formats.Asn1;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Extensions.DependencyInjection;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using Org.BouncyCastle.Asn1;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Model.Internal;
using static IxdeTro.Model.Internal.EncryptXmlElements;
using EncryptedData = IxdeTro.Model.Internal.EncryptXmlElements.EncryptedData;
using KeyInfo = IxdeTro.Model.Internal.EncryptXmlElements.KeyInfo;
using X509Data = IxdeTro.Model.Internal.EncryptXmlElements.X509Data;

namespace IxdeTro.Helper;

/// <summary>
/// Keeps no state besides its injected dependencies; each call creates its own providers and key
/// handles and disposes the ones its using statements cover before returning.
/// </summary>
internal class EncryptHelper : IEncryptHelper
{
    /// <summary>
    /// Native crypto layer used for every provider and key call here; its GetLastError value goes
    /// into each exception thrown after a failed call.
    /// </summary>
    private readonly IElraVo _cryptoNativeApi;
    /// <summary>
    /// Helper for key export, key-parameter get and set, and stream encryption; each call passes a
    /// Russian label naming the item being handled.
    /// </summary>
    private readonly ICryptHelper _cryptHelper;
    /// <summary>
    /// Passed into every provider acquisition call in this class.
    /// </summary>
    private readonly IVellaTecTokenLogon _tokenLogon;
    /// <summary>
    /// Receives every exception raised here through LoggerHelper.LogException and is handed to each
    /// cancellation check.
    /// </summary>
    private readonly ICryptoLoggerAdapter _logger;
    /// <summary>
    /// Supplies the temp-file folder and the MaxFileSizeInMemory limit above which a stream is
    /// handled as huge.
    /// </summary>
    private readonly ICrossCryptoSettings _crossCryptoSettings;

    /// <summary>
    /// Stores the dependencies without null checks, so a missing one fails only when it is first
    /// used.
    /// </summary>
    public EncryptHelper(IElraVo cryptoNativeApi,
        ICryptHelper                        cryptHelper,
        IVellaTecTokenLogon                 tokenLogon,
        ICryptoLoggerAdapter                logger,
        ICrossCryptoSettings                crossCryptoSettings)
    {
        _cryptoNativeApi     = cryptoNativeApi;
        _cryptHelper         = cryptHelper;
        _tokenLogon          = tokenLogon;
        _logger              = logger;
        _crossCryptoSettings = crossCryptoSettings;
    }

    //простое шифрование
    public RawEncryptorParams EncryptData(
        Stream               sourceOf,
        Stream               destination,
        X509Certificate2Tx   senderCertInfo,
        X509Certificate2Tx   recipientCertData,
        CancellationToken    cancellationToken = default)
    {
        // The token is checked before the private key is acquired and again before the session key
        // is generated; the stream encryption receives it as well.
        cancellationToken.Check(_logger);

        // Opens the provider that holds the sender certificate's private key; a false result and a
        // zero provider handle are both reported as a missing private key.
        if (!_cryptoNativeApi.CryptAcquireCertificatePrivateKey(
                senderCertInfo.InnerHandle as SafeCertContextHandle,
                0,
                IntPtr.Zero,
                out var privateKeyInfo,
                out _,
                out var callerFreeProv,
                _tokenLogon)
         || privateKeyInfo.IsZeroPtr())
        {
            throw LoggerHelper.LogException(new PrivateKeyNotFoundException(_cryptoNativeApi.GetLastError), _logger);
        }

        // The wrapper owns the provider only when the caller must free it, so disposing it here
        // releases the provider in that case.
        using var senderCryptoProvHandle = new SafeCryptProvHandle(privateKeyInfo, callerFreeProv);
        // The sender's AT_KEYEXCHANGE key serves as the private half of the key agreement further
        // down.
        if (!_cryptoNativeApi.CryptGetUserKey(senderCryptoProvHandle,
                CryptKeySpec.AT_KEYEXCHANGE,
                out var senderKeyHandle))
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SenderCertKeyExchangeError,
                "Не удалось получить ключ AT_KEYEXCHANGE отправителя",
                _cryptoNativeApi.GetLastError), _logger);
        }

        using (senderKeyHandle)
        {
            // Filled through ref by CryptImportPublicKeyInfo, and disposed only once that import
            // has succeeded.
            var recipientCertKeyHandle = new SafeKeyHandle();

            // Reads CERT_INFO from the recipient certificate context and turns its
            // SubjectPublicKeyInfo into a disposable pointer holder for the import call.
            using var pubKeyInfo =
                MarshalHelper.GetIntPtr(((CERT_INFO) Marshal.PtrToStructure(
                    recipientCertData.GetCertContext().pCertInfo,
                    typeof(CERT_INFO)))!.SubjectPublicKeyInfo);

            // The recipient key is imported into the sender's provider only so it can be exported
            // as a PUBLICKEYBLOB, the form the agreement import below accepts.
            if (!_cryptoNativeApi.CryptImportPublicKeyInfo(senderCryptoProvHandle,
                    MsgEncodingType.PKCS_7_OR_X509_ASN_ENCODING,
                    pubKeyInfo.DangerousGetHandle(),
                    ref recipientCertKeyHandle))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.RecipientCertKeyPublicError,
                    "Не удалось импортировать открытый ключ получателя",
                    _cryptoNativeApi.GetLastError), _logger);
            }

            using (recipientCertKeyHandle)
            {
                // With InvalidHandle as the wrapping key, the exported public blob is not
                // encrypted.
                var recipientCertKeyExchangePublicKeyBlobInfo = _cryptHelper.CryptExportKeySupport(
                    recipientCertKeyHandle,
                    SafeKeyHandle.InvalidHandle,
                    CryptExportKeyBlobType.PUBLICKEYBLOB,
                    CryptExportKeyTypes.None,
                    "открытый ключ получателя");

                // Importing the recipient's public blob with the sender's private exchange key as
                // hPubKey produces the agreement key shared with the recipient; this key wraps the
                // session key.
                if (!_cryptoNativeApi.CryptImportKey(
                        senderCryptoProvHandle,
                        recipientCertKeyExchangePublicKeyBlobInfo,
                        recipientCertKeyExchangePublicKeyBlobInfo.Length,
                        senderKeyHandle,
                        0,
                        out var recipientCertKeyExchangeKeyHandle))
                {
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SenderCertKeyExchangeError,
                        "Не удалось получить ключ обмена (ключ согласования)",
                        _cryptoNativeApi.GetLastError), _logger);
                }

                using (recipientCertKeyExchangeKeyHandle)
                {
                    cancellationToken.Check(_logger);
                    // A new session key is made for every call; it must be exportable, or the
                    // SIMPLEBLOB export below would fail.
                    if (!_cryptoNativeApi.CryptGenKey(
                            senderCryptoProvHandle,
                            (int) Enums.CalgGostAlgorithms.CALG_G28147,
                            CryptGenKeyTypes.Exportable,
                            out var sessionKeyHandle))
                    {
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SenderSessionKeyError,
                            "Не удалось сгенерировать сессионный ключ",
                            _cryptoNativeApi.GetLastError), _logger);
                    }

                    using (sessionKeyHandle)
                    {
                        // The session key leaves the provider only in wrapped form, so the
                        // recipient must redo the agreement with its private key to unwrap it.
                        var sessionKeyForExchange = _cryptHelper.CryptExportKeySupport(
                            sessionKeyHandle,
                            recipientCertKeyExchangeKeyHandle,
                            CryptExportKeyBlobType.SIMPLEBLOB,
                            CryptExportKeyTypes.None,
                            "сессионный ключ");

                        // The mode is set before the IV is read and before encryption, so the
                        // whole stream is encrypted in CFB mode with padding.
                        _cryptHelper.CryptSetKeyParamSupport(
                            sessionKeyHandle,
                            CryptGetKeyParamFlags.KP_MODE,
                            BitConverter.GetBytes((int) EncryptionMode.CFBPadding),
                            0,
                            "режим блочного шифрования");

                        // The IV generated with the key is read back and returned to the caller;
                        // unlike the typed path, it is not written into the destination.
                        var initializeVector = _cryptHelper.CryptGetKeyParamSupport(
                            sessionKeyHandle,
                            CryptGetKeyParamFlags.KP_IV,
                            0,
                            "вектор инициалищации");

                        // The ciphertext is written from the start of the destination.
                        destination.Position = 0;
                        _cryptHelper.CryptEncryptProcessForStream(sessionKeyHandle, sourceOf, destination, cancellationToken);

                        // Only key material is returned; the ciphertext is already in destination.
                        return new RawEncryptorParams {InitializeVector = initializeVector, SessionKey = sessionKeyForExchange};
                    }
                }
            }
        }
    }

    //С учетом типа документа
    public void EncryptWithType(
        Stream             sourceOf,
        Stream             destination,
        X509Certificate2Tx recipientCertData,
        X509Certificate2Tx senderCertInfo,
        XmlDocType         xmlDocType,
        CancellationToken  cancellationToken = default)
    {
        // Stays alive for the whole call, since both the streamed Soap20 rewrite and a huge
        // CipherValue may use temp streams it creates.
        using var tempFilesHelper = new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath);

        // Soap20 input has the sender certificate added to its SOAP header before encryption, and
        // from then on is handled exactly like Soap.
        if (xmlDocType == XmlDocType.Soap20)
        {
            // Above MaxFileSizeInMemory the document is rewritten node by node into a temp stream;
            // below it, the whole document is loaded into a DOM.
            if (StreamChecker.IsHugeFile(sourceOf, _crossCryptoSettings.MaxFileSizeInMemory)) //если файл большой - используем темп файл
                sourceOf = TransformForSoap20Huge(sourceOf, senderCertInfo, tempFilesHelper, cancellationToken);
            else
                sourceOf = TransformForSoap20(sourceOf, senderCertInfo, cancellationToken);

            xmlDocType = XmlDocType.Soap;
        }

        // Writes IV followed by ciphertext into destination and returns the wrapped session key
        // and the ephemeral public key blob.
        var encryptParam = EncrypStreamtDataWithEncrParams(sourceOf, destination, recipientCertData, cancellationToken);
        // recipientCertData is passed here, so the certificate placed in the EncryptedKey's
        // X509Data is the recipient's.
        var dataToSerialize = GetDataToSerialize(destination, recipientCertData, encryptParam, tempFilesHelper, cancellationToken);

        cancellationToken.Check(_logger);

        // Only Soap and Xml replace the destination with serialized XML; any other type leaves it
        // holding the raw IV and ciphertext.
        switch (xmlDocType)
        {
            case XmlDocType.Soap:
                WriteEncryptResultLikeSoap(destination, dataToSerialize);
                break;
            case XmlDocType.Xml:
                WriteEncryptResultLikeXml(destination, dataToSerialize);
                break;
        }
    }

    /// <summary>
    /// Loads the whole document, makes sure an S:Header exists, appends the base64 sender
    /// certificate to it in the xmldsig namespace, and returns the result as a new in-memory
    /// stream.
    /// </summary>
    private Stream TransformForSoap20(Stream source, X509Certificate2Tx senderCertInfo, CancellationToken cancellationToken = default)
    {
        // Reads from the stream's current position to its end; the reader is not disposed here.
        var soapString = new StreamReader(source).ReadToEnd();
        var doc        = new XmlDocument();
        // With a null resolver, no external DTDs or entities are fetched while the document loads.
        doc.XmlResolver        = null;
        // Whitespace is kept so the output matches the input apart from the added nodes.
        doc.PreserveWhitespace = true;
        doc.LoadXml(soapString);

        var root = doc.DocumentElement;
        if (root == null) throw LoggerHelper.LogException(new TxArgumentException("Ошибка при шифровании документа: получена пустая главная нода документа"), _logger);

        // The prefix S exists only for these XPath queries; it matches the SOAP envelope namespace
        // whatever prefix the document itself uses.
        var nsmgr = new XmlNamespaceManager(doc.NameTable);
        nsmgr.AddNamespace("S",
            "http://schemas.xmlsoap.org/soap/envelope/");
        //процесс получения узлов
        var headerNode = root.SelectSingleNode("/S:Envelope/S:Header", nsmgr);
        // Either lookup returns null when the root is not a SOAP Envelope or the child is missing.
        var bodyNode   = root.SelectSingleNode("/S:Envelope/S:Body",   nsmgr);
        //если нет узла хедер - создадим его
        if (headerNode == null)
        {
            var envelopeNode = root.SelectSingleNode("/S:Envelope",
                nsmgr);
            // The new header uses the S prefix and goes before Body; if Body is null, InsertBefore
            // appends it as the last child of Envelope.
            headerNode = doc.CreateElement("S", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            //если конечно узел не пустой
            envelopeNode?.InsertBefore(headerNode, bodyNode);
        }

        //узел отвечающий за сертификат (весь же документ напоминаю зашифровать)
        var stringCert    = Convert.ToBase64String(senderCertInfo.RawData);
        // The element gets no prefix, so when serialized it carries its own default xmlns
        // declaration for xmldsig.
        var securityToken = doc.CreateElement("X509Certificate", "http://www.w3.org/2000/09/xmldsig#");
        securityToken.InnerText = stringCert;

        //добавляем этот тег к заголовку (узлу) хедер
        headerNode.AppendChild(securityToken);
        
        cancellationToken.Check(_logger);
        // The text is encoded with Encoding.Default; a new MemoryStream starts at position 0, so
        // the encryptor reads it from the beginning.
        return new MemoryStream(System.Text.Encoding.Default.GetBytes(doc.OuterXml));
    }

    /// <summary>
    /// A streaming form of the same rewrite: it copies the document into a temp stream node by node
    /// and adds the certificate either to the existing Header or to a new Header placed before
    /// Body. Apart from a Header subtree, it never holds more than the current node in memory.
    /// </summary>
    private Stream TransformForSoap20Huge(
        Stream             source,
        X509Certificate2Tx senderCertInfo,
        TempFileOwnerHelper   tempFilesHelper,
        CancellationToken  cancellationToken = default)
    {
        var outputStream = tempFilesHelper.MakeTempStream();
        XNamespace xmlns     = "http://schemas.xmlsoap.org/soap/envelope/";
        XNamespace xmlns2009 = "http://www.w3.org/2000/09/xmldsig#";
        // StreamReader detects the encoding from a byte order mark; disposing the XmlReader does
        // not close the StreamReader, because CloseInput defaults to false.
        using var soapStringReader = XmlReader.Create(new StreamReader(source, true));
        // An input with no nodes is rejected before anything is written.
        if (!soapStringReader.Read())
            throw new ArgumentException("Пустой документ хml", nameof(source));
        // Output is UTF-8 without a BOM, and it carries an XML declaration only when the source
        // started with one; the writer produces that declaration itself.
        var writerSettings = new XmlWriterSettings
                             {
                                 Encoding           = new System.Text.UTF8Encoding(false),
                                 NewLineHandling    = NewLineHandling.None,
                                 OmitXmlDeclaration = soapStringReader.NodeType != XmlNodeType.XmlDeclaration
                             };
        // The source declaration is skipped because the writer emits its own according to the
        // settings above.
        if (soapStringReader.NodeType == XmlNodeType.XmlDeclaration) //else нет декларации - не читаем
            soapStringReader.Read(); //move не declaration
        using (var soapWriter = XmlWriter.Create(outputStream, writerSettings))
        {
            // isSoapEnvelopeFlg means the reader is inside a SOAP Envelope root; isHeaderExists
            // prevents a second Header from being made when Body is reached.
            bool isSoapEnvelopeFlg = false, isHeaderExists = false;
            while (!soapStringReader.EOF)
            {
                cancellationToken.Check(_logger);
                switch (soapStringReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Only the root and its children are copied tag by tag; WriteNode would
                        // copy their entire subtree and leave no point at which to insert the
                        // header.
                        if (soapStringReader.Depth < 2)
                        {
                            // Envelope counts only as the root element in the SOAP namespace; with
                            // any other root no header is touched and the document is copied
                            // unchanged.
                            if (soapStringReader.Depth == 0 && soapStringReader.LocalName == "Envelope" && soapStringReader.NamespaceURI == xmlns)
                                isSoapEnvelopeFlg = true;
                            else if (isSoapEnvelopeFlg && soapStringReader.Depth == 1 && soapStringReader.LocalName == "Header" && soapStringReader.NamespaceURI == xmlns)
                            {
                                // XNode.ReadFrom consumes the whole Header subtree and leaves the
                                // reader on the next node, which is why the loop continues without
                                // calling Read.
                                if ((XNode.ReadFrom(soapStringReader) as XElement) is { } oldHeaderEl)
                                {
                                    var stringCert = Convert.ToBase64String(senderCertInfo.RawData);
                                    oldHeaderEl.Add(new XElement(xmlns2009 + "X509Certificate", stringCert));
                                    oldHeaderEl.WriteTo(soapWriter);
                                }

                                isHeaderExists = true;
                                continue; //default read not needed - we have already read
                            }
                            else if (isSoapEnvelopeFlg && !isHeaderExists && soapStringReader.Depth == 1 && soapStringReader.LocalName == "Body" && soapStringReader.NamespaceURI == xmlns)
                            {
                                // Runs only when Body comes before any Header: a new Header
                                // holding just the certificate is written ahead of Body's start
                                // tag.
                                var newHeaderEl = new XElement(xmlns + "Header"); //create and write header
                                var stringCert  = Convert.ToBase64String(senderCertInfo.RawData);
                                newHeaderEl.Add(new XElement(xmlns2009 + "X509Certificate", stringCert));
                                newHeaderEl.WriteTo(soapWriter);
                            }

                            // The start tag and its attributes are copied by hand and the element
                            // stays open, so its children land inside it; its end tag comes later
                            // through WriteNode on the EndElement node.
                            soapWriter.WriteStartElement(soapStringReader.Prefix, soapStringReader.LocalName, soapStringReader.NamespaceURI);
                            // Captured before the attribute loop, because once the reader sits on
                            // an attribute IsEmptyElement no longer describes the element.
                            var isEmptyFlg = soapStringReader.IsEmptyElement;
                            while (soapStringReader.MoveToNextAttribute())
                                soapWriter.WriteAttributeString(soapStringReader.Prefix, soapStringReader.LocalName, soapStringReader.NamespaceURI,
                                    soapStringReader.Value);
                            // A self-closing element has no EndElement node, so it has to be
                            // closed here.
                            if (isEmptyFlg)
                                soapWriter.WriteEndElement();
                            // Read moves from the last attribute to the first node after the start
                            // tag.
                            soapStringReader.Read();
                            continue;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        // The root's end tag clears the envelope flag; like every end tag, it is
                        // copied by WriteNode, which also advances the reader.
                        if (soapStringReader.Depth == 0)
                        {
                            if (soapStringReader.LocalName == "Envelope" && soapStringReader.NamespaceURI == xmlns)
                                isSoapEnvelopeFlg = false;
                            soapWriter.WriteNode(soapStringReader, false);
                            continue;
                        }

                        break;
                }

                // Default path for deeper elements and every other node kind: WriteNode copies the
                // node, with its subtree for elements, and advances the reader.
                soapWriter.WriteNode(soapStringReader, false);
            }
        }

        // Disposing the writer above flushed it, and the stream stays open because CloseOutput
        // defaults to false; the stream is rewound for the encryptor.
        outputStream.Position = 0;
        return outputStream;
    }

    /// <summary>
    /// Replaces the destination content with the EncryptedData model serialized as a standalone XML
    /// document.
    /// </summary>
    private void WriteEncryptResultLikeXml(Stream destenyStream, EncryptedData dataToSerialize)
    {
        // The ciphertext in the stream is already held by the CipherValue, so the serialized result
        // replaces it; written after it, the output would not be an XML document.
        destenyStream.SetLength(0);

        // An empty prefix makes xmlenc the default namespace, so the serialized elements carry no
        // prefix.
        var xmlnsAtt = new XmlSerializerNamespaces();
        xmlnsAtt.Add("", "http://www.w3.org/2001/04/xmlenc#");
        var serializer = new XmlSerializer(typeof(EncryptedData));
        serializer.Serialize(destenyStream,
            dataToSerialize,
            xmlnsAtt);
    }

    /// <summary>
    /// Replaces the destination content with a soapenv Envelope that holds an empty Header and has
    /// the EncryptedData model serialized inside Body.
    /// </summary>
    private void WriteEncryptResultLikeSoap(Stream destinationStream, EncryptedData dataToSerialize)
    {
        // As for XML: the envelope replaces the ciphertext the CipherValue already holds.
        destinationStream.SetLength(0);

        var serializer = new XmlSerializer(typeof(EncryptedData));
        var xmlnsAtt   = new XmlSerializerNamespaces();
        xmlnsAtt.Add("", "http://www.w3.org/2001/04/xmlenc#");
        xmlnsAtt.Add("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
        var writerSettings = new XmlWriterSettings
                             {
                                 Encoding           = new System.Text.UTF8Encoding(false),
                                 Indent             = true,
                                 OmitXmlDeclaration = false
                             };

        using var streamWriter = XmlWriter.Create(destinationStream, writerSettings);
        const string msgsoap = "http://schemas.xmlsoap.org/soap/envelope/";
        streamWriter.WriteStartElement("soapenv", "Envelope", msgsoap);
        // No prefix is given, so the writer reuses soapenv, which is already bound to this
        // namespace on Envelope.
        streamWriter.WriteStartElement("Header", msgsoap);
        streamWriter.WriteEndElement();
        streamWriter.WriteStartElement("Body", msgsoap);
        // Body and Envelope are not ended explicitly; the XmlWriter closes open elements when it
        // is disposed at method exit.
        serializer.Serialize(streamWriter, dataToSerialize, xmlnsAtt);
    }

    /// <summary>
    /// The EncryptedKey holds the base64 key-transport structure and the certificate passed in,
    /// while CipherData wraps the destination; it gets the temp-file helper only when the
    /// destination exceeds MaxFileSizeInMemory, and null otherwise.
    /// </summary>
    private EncryptedData GetDataToSerialize(
        Stream               destinationStream,
        X509Certificate2Tx   senderCertificate,
        EncryptParametrs     encryptParameters,
        TempFileHelper          tempFileHelper,
        CancellationToken    cancellationToken = default)
    {
        // Rewound before the stream reaches CipherValue, so the data is seen from its first byte,
        // the IV.
        destinationStream.Position = 0;
        //создает объект для дальнейшей сериализации в xml
        var dataToSerialize =
            new EncryptedData
            {
                KeyInfo = new KeyInfo
                          {
                              EncryptedKey = new EncryptedKey
                                             {
                                                 CipherData =
                                                     new KeyCipherData
                                                     {
                                                         CipherValue = GetDerKeyAboutEncryptParametrs(encryptParameters)
                                                     },
                                                 KeyInfo = new KeyInfo
                                                           {
                                                               X509Data = new X509Data
                                                                          {
                                                                              X509Certificate = Convert.ToBase64String(senderCertificate.RawData)
                                                                          }
                                                           }
                                             }
                          },
                CipherData = new DataCipherData
                             {
                                 CipherValue = new CipherValue(destinationStream, StreamChecker.IsHugeFile(destinationStream, _crossCryptoSettings.MaxFileSizeInMemory) ? tempFileHelper : null, _logger, cancellationToken)
                             }
            };

        return dataToSerialize;
    }

    /// <summary>
    /// Returns the total size of a DER element (tag, length bytes and content) at the pointer.
    /// Short form example: bytes 30 30 give 2 + 0x30 = 50. Long form example: bytes 30 82 01 00
    /// give numBytes 2, header 4, content length 0x0100 = 256, total 260.
    /// </summary>
    private int GetEncodedBlockSize(IntPtr pDataPtr)
    {
        // Covers the tag byte and the first length byte.
        var dtnumBytes = 2;
        var byteBlob   = pDataPtr.GetByteFromPtr(dtnumBytes);
        var numBytes   = byteBlob[1];
        // With the high bit set, the length is in long form: the low seven bits give the number of
        // length bytes that follow.
        if ((numBytes & 0x80) != 0)
        {
            numBytes &= 0x7F;
            dtnumBytes += numBytes;
            // Re-reads enough bytes to include the length bytes, whose big-endian value the loop
            // builds up.
            byteBlob  =  pDataPtr.GetByteFromPtr(dtnumBytes);
            var contentLength = 0;
            for (var i = 0; i < numBytes; i++)
            {
                contentLength <<= 8;
                contentLength |= byteBlob[i + 2];
            }

            dtnumBytes += contentLength;
        }
        else
            dtnumBytes += byteBlob[1];

        return dtnumBytes;
    }

    /// <summary>
    /// Builds the BER key-transport value, base64 encoded. It is a SEQUENCE made of { SEQUENCE {
    /// wrapped key, MAC }, [0] { parameter-set OID, [0] { ephemeral key algorithm, ephemeral public
    /// key }, IV } }.
    /// </summary>
    private unsafe String GetDerKeyAboutEncryptParametrs(EncryptParametrs encryptParametrs)
    {
        // AsnWriter sorts SET OF contents only under DER and CER, so with BER both [0] sets keep
        // the order in which they are written.
        var resultAsnContainer = new AsnWriter(AsnEncodingRules.BER);
        
        // The SIMPLEBLOB bytes are viewed as CRYPT_SIMPLEBLOB so its fixed-size fields can be
        // reached through pointers.
        encryptParametrs.SessionKey.ByteArrayToStructureExecAction<CRYPT_SIMPLEBLOB>(SessionKeySimpleBlob =>
                                                                          {
                                                                              #region  1 chain

                                                                              var pEncryptedKeyBlob  = (IntPtr) SessionKeySimpleBlob.bEncryptedKey;
                                                                              var pMAC               = (IntPtr) SessionKeySimpleBlob.bMacKey;
                                                                              var pEncryptParamsBlob = (IntPtr) SessionKeySimpleBlob.bEncryptionParamSet;
                                                                              var pInitializeVector  = (IntPtr) SessionKeySimpleBlob.bSV;

                                                                              // Fixed sizes are read: 32 bytes of wrapped key, 4
                                                                              // bytes of MAC and 8 bytes of IV; only the parameter
                                                                              // block is sized from its own DER header.
                                                                              var encryptKeyInByte   = pEncryptedKeyBlob.GetByteFromPtr(32);
                                                                              var macInByte          = pMAC.GetByteFromPtr(4);
                                                                              var encodedBlockSize   = GetEncodedBlockSize(pEncryptParamsBlob);
                                                                              var encryptParamsBlob  = pEncryptParamsBlob.GetByteFromPtr(encodedBlockSize);
                                                                              var initializeVector   = pInitializeVector.GetByteFromPtr(8);

                                                                              // Opens the outer sequence, which is closed after
                                                                              // the callback, and then the inner sequence for the
                                                                              // wrapped key and MAC.
                                                                              resultAsnContainer.PushSequence();
                                                                              resultAsnContainer.PushSequence();

                                                                              resultAsnContainer.WriteOctetString(encryptKeyInByte);
                                                                              resultAsnContainer.WriteOctetString(macInByte);

                                                                              resultAsnContainer.PopSequence();
                                                                              // The [0] set holds the parameter OID, the ephemeral
                                                                              // key data and the IV.
                                                                              resultAsnContainer.PushSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));
                                                                              // Only the first element of a DER sequence is
                                                                              // written, as a dotted OID string; any other shape
                                                                              // writes no OID.
                                                                              if (Asn1Object.FromByteArray(encryptParamsBlob) is DerSequence blSequence)
                                                                                  resultAsnContainer.WriteObjectIdentifier((((Asn1Sequence) blSequence)[0]).ToString()); //KEA or GostR

                                                                              #endregion

                                                                              #region 2 chain

                                                                              // The nested [0] gives the recipient the ephemeral
                                                                              // key's algorithm and public key, from which it can
                                                                              // derive the same agreement key.
                                                                              resultAsnContainer.PushSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));
                                                                              resultAsnContainer.WriteEncodedValue(GetEfemerKeyAlgoritm(encryptParametrs.EfemerKey));
                                                                              resultAsnContainer.WriteEncodedValue(GetEfemerPublicKey(encryptParametrs.EfemerKey));
                                                                              resultAsnContainer.PopSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));

                                                                              #endregion

                                                                              // This IV comes from the SIMPLEBLOB's own field, not
                                                                              // from the KP_IV value written ahead of the
                                                                              // ciphertext.
                                                                              resultAsnContainer.WriteOctetString(initializeVector);

                                                                              resultAsnContainer.PopSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));
                                                                          });

        // Closes the outermost sequence that was opened inside the callback; Encode throws if any
        // scope is still open.
        resultAsnContainer.PopSequence();

        return Convert.ToBase64String(resultAsnContainer.Encode());
    }

    /// <summary>
    /// Builds a DER SEQUENCE made of the OID for the blob's aiKeyAlg and the DER parameter block at
    /// the start of bParamsAndKey, shaped like an AlgorithmIdentifier.
    /// </summary>
    private unsafe Byte[] GetEfemerKeyAlgoritm(Byte[] publickKeyBlobInfo)
    {
        var resultAsnContainer = new AsnWriter(AsnEncodingRules.DER);
        resultAsnContainer.PushSequence();

        var csOid = string.Empty;
        publickKeyBlobInfo.ByteArrayToStructureExecAction<CRYPT_PUBLICKEYBLOB>(publickKeyBlobInfoEfemerKey =>
                                                                               {
                                                                                   csOid = _cryptoNativeApi.CertAlgIdToOID(publickKeyBlobInfoEfemerKey.aiKeyAlg);
                                                                                   var pEncryptParamsBlob = (IntPtr) publickKeyBlobInfoEfemerKey.bParamsAndKey;

                                                                                   resultAsnContainer.WriteObjectIdentifier(csOid);
                                                                                   // The parameter block is a self-delimiting DER
                                                                                   // value, so its length comes from its own header.
                                                                                   var encodedBlockSize = GetEncodedBlockSize(pEncryptParamsBlob);
                                                                                   var encryptParamsBlob = pEncryptParamsBlob.GetByteFromPtr(encodedBlockSize);

                                                                                   // WriteEncodedValue inserts the bytes as one
                                                                                   // complete encoded element and throws if they are
                                                                                   // not a single valid value.
                                                                                   resultAsnContainer.WriteEncodedValue(encryptParamsBlob);

                                                                                   resultAsnContainer.PopSequence();
                                                                               });
        return resultAsnContainer.Encode();
    }

    /// <summary>
    /// Takes the raw public key as the last BitLen/8 bytes of the PUBLICKEYBLOB, wraps it in an
    /// OCTET STRING and wraps that encoding in a BIT STRING; for example, BitLen 512 takes the
    /// final 64 bytes.
    /// </summary>
    private Byte[] GetEfemerPublicKey(Byte[] publickKeyBlobInfo)
    {
        var nKeySize = 0;
        publickKeyBlobInfo.ByteArrayToStructureExecAction<CRYPT_PUBLICKEYBLOB>(publickKeyBlobInfoEfemerKey => { nKeySize = (Int32) (publickKeyBlobInfoEfemerKey.BitLen / 8); });

        // Depends on the key being the tail of the blob; a BitLen larger than the blob makes
        // AsSpan throw.
        var publicKey = publickKeyBlobInfo.AsSpan(publickKeyBlobInfo.Length - nKeySize, nKeySize);

        var resultAsnContainer = new AsnWriter(AsnEncodingRules.DER);
        var osWriter           = new AsnWriter(AsnEncodingRules.DER);

        osWriter.WriteOctetString(publicKey);

        // WriteBitString is called without an unused-bits count, so every bit of the octet string
        // encoding is counted as used.
        resultAsnContainer.WriteBitString(osWriter.Encode());

        return resultAsnContainer.Encode();
    }

    /// <summary>
    /// Encrypts with a key agreement between a fresh ephemeral key and the recipient's public key.
    /// It returns the session key wrapped under that agreement and the ephemeral public key, and it
    /// writes IV plus ciphertext into destination.
    /// </summary>
    private EncryptParametrs EncrypStreamtDataWithEncrParams(Stream sourceOf,
        Stream                                                      destination,
        X509Certificate2Tx                                          recipientCertData,
        CancellationToken                                           cancellationToken = default)
    {
        var result = new EncryptParametrs();
        
        // Chooses the provider type and the ephemeral key algorithm from the recipient
        // certificate's info.
        var algorithmSelector = new CryptParamSelector();
        algorithmSelector.InitializeCryptParams(recipientCertData.GetCertInfo());

        cancellationToken.Check(_logger);
        
        //Получения необходимого контейнера (не обязательно создавать)
        var ciferKeyHandle = new SafeCryptProvHandle();
        // CRYPT_VERIFYCONTEXT opens a provider with no key container, so the ephemeral keys exist
        // only for this call; an invalid handle is treated the same as a failed call.
        if (!_cryptoNativeApi.CryptAcquireContext(
                ref ciferKeyHandle,
                null,
                null,
                algorithmSelector.ProvType,
                CryptAcquireContextFlags.CRYPT_VERIFYCONTEXT,
                _tokenLogon)
         || ciferKeyHandle.IsInvalid)
            throw LoggerHelper.LogException(new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError), _logger);

        using (ciferKeyHandle)
        {
            var recipientCertKeyHandle = new SafeKeyHandle(); //открытый ключ из сертификата

            using var pubKeyInfo =
                   MarshalHelper.GetIntPtr(((CERT_INFO) Marshal.PtrToStructure(recipientCertData.GetCertContext().pCertInfo,
                       typeof(CERT_INFO)))!.SubjectPublicKeyInfo);

            if (!_cryptoNativeApi.CryptImportPublicKeyInfo(ciferKeyHandle,
                    MsgEncodingType.PKCS_7_OR_X509_ASN_ENCODING,
                    pubKeyInfo.DangerousGetHandle(),
                    ref recipientCertKeyHandle))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.RecipientCertKeyPublicError,
                    "Не удалось импортировать открытый ключ из сертификата",
                    _cryptoNativeApi.GetLastError), _logger);

            using (recipientCertKeyHandle)
            {
                // Reads the parameter OID of the recipient key, which the ephemeral key must
                // share.
                var paramsKeyBlob = _cryptHelper.CryptGetKeyParamSupport(
                    recipientCertKeyHandle,
                    CryptGetKeyParamFlags.KP_DHOID,
                    0,
                    "получения параметров алгоритма ключа сертификата");

                // Setting the OID on the provider makes the ephemeral key below use the
                // recipient's parameters; agreement needs both keys on the same parameter set, so
                // this has to come before the key is generated.
                if (!_cryptoNativeApi.CryptSetProvParam(
                        ciferKeyHandle,
                        CryptProvParam.PP_DHOID,
                        paramsKeyBlob,
                        0))
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SetCryptParamError,
                        "Не удалось установить параметры алгоритма ключа",
                        _cryptoNativeApi.GetLastError), _logger);

                cancellationToken.Check(_logger);

                //генерируем открытый эфемерный ключ
                if (!_cryptoNativeApi.CryptGenKey(
                        ciferKeyHandle,
                        algorithmSelector.KeyAlgorithm,
                        CryptGenKeyTypes.Exportable,
                        out var efemerKeyHandle))
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.RecipientCertKeyPublicError,
                        "Не удалось сгенерировать эфемерный ключ",
                        _cryptoNativeApi.GetLastError), _logger);

                using (efemerKeyHandle)
                {
                    //генерируем ключ сессии
                    if (!_cryptoNativeApi.CryptGenKey(
                            ciferKeyHandle,
                            (Int32) Enums.CalgGostAlgorithms.CALG_G28147,
                            CryptGenKeyTypes.Exportable,
                            out var sessionKeyHandle))
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SenderSessionKeyError,
                            "Не удалось сгенерировать сессионный ключ",
                            _cryptoNativeApi.GetLastError), _logger);

                    using (sessionKeyHandle)
                    {
                        cancellationToken.Check(_logger);
                        // The recipient key is exported as a PUBLICKEYBLOB only to feed the
                        // agreement import below.
                        var sessionKeyForExchangeOpenKey = _cryptHelper.CryptExportKeySupport(
                            recipientCertKeyHandle,
                            SafeKeyHandle.InvalidHandle,
                            CryptExportKeyBlobType.PUBLICKEYBLOB,
                            CryptExportKeyTypes.None,
                            "открытого ключа получателя");

                        // Importing it with the ephemeral private key as hPubKey produces the
                        // agreement key; the recipient derives the same key from its private key
                        // and the ephemeral public key exported below.
                        if (!_cryptoNativeApi.CryptImportKey(
                                ciferKeyHandle,
                                sessionKeyForExchangeOpenKey,
                                sessionKeyForExchangeOpenKey.Length,
                                efemerKeyHandle,
                                0,
                                out var sessionKeyForExchHandelFromRecipientPublickKey))
                            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SenderCertKeyExchangeError,
                                "Не удалось получить ключ обмена (ключ согласования)",
                                _cryptoNativeApi.GetLastError), _logger);

                        using (sessionKeyForExchHandelFromRecipientPublickKey)
                        {
                            // CALG_PRO_EXPORT must be set on the agreement key before the
                            // SIMPLEBLOB export, because it selects how the session key is
                            // wrapped.
                            _cryptHelper.CryptSetKeyParamSupport(sessionKeyForExchHandelFromRecipientPublickKey,
                                CryptGetKeyParamFlags.KP_ALGID,
                                BitConverter.GetBytes((Int32) Enums.CalgGostAlgorithms.CALG_PRO_EXPORT),
                                0,
                                "алгоритма передачи ключей");

                            // The wrapped session key and the ephemeral public blob are the two
                            // inputs to GetDerKeyAboutEncryptParametrs.
                            result.SessionKey = _cryptHelper.CryptExportKeySupport(
                                sessionKeyHandle,
                                sessionKeyForExchHandelFromRecipientPublickKey,
                                CryptExportKeyBlobType.SIMPLEBLOB,
                                CryptExportKeyTypes.None,
                                "сессионный ключ");
                            result.EfemerKey = _cryptHelper.CryptExportKeySupport(
                                efemerKeyHandle,
                                SafeKeyHandle.InvalidHandle,
                                CryptExportKeyBlobType.PUBLICKEYBLOB,
                                CryptExportKeyTypes.None,
                                "эфемерного ключа");

                            // Padding and CBC mode are set after the export and before the IV is
                            // read and the data is encrypted, so they govern the data encryption.
                            _cryptHelper.CryptSetKeyParamSupport(sessionKeyHandle,
                                CryptGetKeyParamFlags.KP_PADDING,
                                BitConverter.GetBytes(4),
                                0,
                                "установки паддинга шифрования");
                            _cryptHelper.CryptSetKeyParamSupport(sessionKeyHandle,
                                CryptGetKeyParamFlags.KP_MODE,
                                BitConverter.GetBytes((Int32) EncryptionMode.CBCMode),
                                0,
                                "режима шифрования");

                            cancellationToken.Check(_logger);

                            result.IntiVector = _cryptHelper.CryptGetKeyParamSupport(sessionKeyHandle,
                                CryptGetKeyParamFlags.KP_IV,
                                0,
                                "вектор инициалищации");

                            // The IV goes first, so destination holds IV followed by ciphertext
                            // and the later CipherValue carries both.
                            destination.Position = 0;
                            destination.Write(result.IntiVector, 0, result.IntiVector.Length);
                            _cryptHelper.CryptEncryptProcessForStream(sessionKeyHandle, sourceOf, destination, cancellationToken);

                            return result;
                        }
                    }
                }
            }
        }
    }
}
