/*
 * Signs a SOAP message with one or more signers; each signs the element with its own Id and places
 * a Signature element in the SOAP Header. The first GetHash call runs CheckInitDocument. For
 * content above the in-memory size limit, it splits the content into a truncated stream and a
 * text-nodes stream held in temporary files. It then hashes each signer's target element once per
 * Id and hash algorithm, and loads the document to find or create the Header. Callers then call
 * GetHash for a signer index, sign that hash outside this class, pass the result to SetSignature
 * for the same index, and finally call WriteEncode, which restores the text nodes for large input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.CryptoProviders.SignOperations;

internal class XDocSoapSigner : IXmlSign
{
    /// <summary>
    /// Each element preparation reads this from the start, and its Position is reset to 0
    /// afterwards, which needs a seekable stream when it is not replaced by the truncated copy.
    /// </summary>
    private readonly Stream _contentToSign;
    private readonly List<SoapXmlSigner> _signersList;

    private readonly ICrossCryptoSettings _crossCryptoSettings;
    private readonly ICryptoLoggerAdapter _logger;

    private readonly IXDocXmlSignHelper _xDocSignHelper;
    /// <summary>
    /// Created only for huge content; its presence later makes WriteEncode restore the text nodes,
    /// and Dispose releases it.
    /// </summary>
    private TempFileHelper _tempFilesHelper;
    /// <summary>
    /// One entry per signer index, filled by GetHash and read by SetSignature, so SetSignature for
    /// an index depends on GetHash having run for that index.
    /// </summary>
    private readonly SignInfo[] _signInfoNodes;

    public XDocSoapSigner(Stream contentToSign, IEnumerable<SoapXmlSigner> signersList, ICrossCryptoSettings crossCryptoSettings,
        ICryptoLoggerAdapter logger, IXDocXmlSignHelper xDocSignHelper)
    {
        _contentToSign = contentToSign;
        _signersList = signersList.ToList();
        _crossCryptoSettings = crossCryptoSettings;
        _logger = logger;
        _xDocSignHelper = xDocSignHelper;
        _signInfoNodes = new SignInfo[_signersList.Count];
    }

    public void Dispose()
    {
        _tempFilesHelper?.Dispose();
    }

    private void CheckInitDocument(CancellationToken cancellationToken = default)
    {
        // A loaded document marks initialization as done, so element hashes and the Header are
        // built once, on the first GetHash call and with that call's cancellation token.
        if (_xmlDocument != null)
        {
            return;
        }

        Stream xmlContent = _contentToSign;

        if (_contentToSign.IsHugeFile(_crossCryptoSettings.MaxFileSizeInMemory))
        {
            //Если наш XML файл с подписью большой - при подсчете необходимо использовать временный файл, чтобы избежать OutOfMemory
            _tempFilesHelper = new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath);

            _truncatedStream = _tempFilesHelper.MakeTempStream();
            _textNodesStream = _tempFilesHelper.MakeTempStream();

            // After this, all element preparation and the document load read the truncated stream,
            // while the text nodes stay in _textNodesStream until WriteEncode.
            HugeXmlHelper.PrepareHugeFile(_contentToSign, _truncatedStream, _textNodesStream, _logger, cancellationToken);
            xmlContent = _truncatedStream;
        }

        foreach (SoapXmlSigner signer in _signersList)
        {
            // Signers sharing an Id and a hash algorithm share one element hash, so each distinct
            // element is canonicalized and hashed only once per algorithm.
            signer.Certificate.CheckCertificate("сертификат в элементе " + signer.Id + " списка", _logger);
            // Example: two signers with Id "body" and the same algorithm both build the key
            // "body|<algorithm>" but hash once; a third signer on "body" with another algorithm
            // gets its own entry.
            string hashKey = signer.Id + "|" + GetHashAlgorithm(signer);
            if (_hashForId.ContainsKey(hashKey) == false)
            {
                cancellationToken.Check(_logger);

                // ВНИМАНИЕ. здесь обрабатываем не сам документ, а его копию! см. ниже ↓↓↓
                using Stream signingStream = _tempFilesHelper?.MakeTempStream() ?? new MemoryStream();
                // работаем с временным stream или если его нет с MemoryStream-ом
                string prefix = SignatureHelper.PrepareSoapElementForTransform(xmlContent, signer.Id, signingStream);
                // Rewinds the source so that the next signer's preparation and the document load
                // below read it from the start.
                xmlContent.Position = 0;

                byte[] hashForId = _xDocSignHelper.CalculateElementHash(
                    signingStream,
                    prefix,
                    XmlDocType.Soap,
                    signer.Certificate.InnerHandle.DangerousGetHandle(),
                    textNodesStream: _textNodesStream,
                    cancellationToken: cancellationToken);
                // These hashes come from prepared copies of the content, taken before the document
                // below is loaded or any Signature is added, so later Header changes do not enter
                // them.
                _hashForId[hashKey] = hashForId;
            }
        }

        using var memStream = new StreamReader(xmlContent, true);
        // Whitespace-only text is dropped from the loaded document that is later saved; the
        // element hashes above were taken from the streams, not from this document.
        var settings = new XmlReaderSettings { IgnoreWhitespace = true };
        // ВНИМАНИЕ !
        // на живом проекте была проблема с разбором soap. Связано с тем, что в soap передавался байт-массив в кодировке utf-16BE,
        // а в заголовке XML было указано <?xml version="1.0" encoding="utf-8"?>
        // в результате после XmlReader-а XDocument не правильно Load-ил и все поля и значения были посимвольно переставлены местами
        // поэтому кодировку определяем по самому потоку через StreamReader
        using XmlReader rdr = XmlReader.Create(memStream, settings);
        _xmlDocument = XDocument.Load(rdr, LoadOptions.None);
        _namespaceManager = new XmlNamespaceManager(rdr.NameTable);

        // Header and Body are looked up only under this SOAP 1.1 envelope namespace, bound to the
        // prefix S; a message with another envelope namespace matches neither.
        XNamespace soapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        _namespaceManager.AddNamespace("S", soapNs.ToString());

        _xmlHeaderNode = _xmlDocument.XPathSelectElement("/S:Envelope/S:Header", _namespaceManager);
        XElement bodyElement = _xmlDocument.XPathSelectElement("/S:Envelope/S:Body", _namespaceManager);

        // если заголовка нет - создаем его перед Body
        if (_xmlHeaderNode == null)
        {
            // The new Header uses the same envelope namespace and becomes the element that
            // SetSignature appends Signature elements to.
            _xmlHeaderNode = new XElement(soapNs + "Header");
            bodyElement.AddBeforeSelf(_xmlHeaderNode);
        }
    }


    private Stream _truncatedStream;
    private Stream _textNodesStream;
    private XDocument _xmlDocument;
    private XmlNamespaceManager _namespaceManager;
    private XElement _xmlHeaderNode;

    /// <summary>
    /// Element hash per "Id|hash algorithm" key, filled in CheckInitDocument and read by GetHash.
    /// </summary>
    private Dictionary<string, byte[]> _hashForId = new Dictionary<string, byte[]>();

    /// <summary>
    /// Reads the native certificate context behind the signer's handle and lets CryptParamSelector
    /// pick the hash algorithm from its certificate info; CheckInitDocument and GetHash both call
    /// this, so they build the same keys.
    /// </summary>
    private static int GetHashAlgorithm(SoapXmlSigner signer)
    {
        CERT_CONTEXT cert = CertHelper
            .CreateCertContextFromPtr(signer.Certificate.InnerHandle.DangerousGetHandle());
        CERT_INFO certInfo = CertHelper.CreateCertInfoFromPtr(cert.pCertInfo);
        var initializer = new CryptParamSelector();
        initializer.InitializeCryptParams(certInfo);
        return initializer.HashAlgorithm;
    }


    public byte[] GetHash(int signerIndex = 0, CancellationToken cancellationToken = default)
    {
        try
        {
            CheckInitDocument(cancellationToken);

            // Whether the message has exactly one signer is passed on to GetSignedInfo together
            // with the stored element hash.
            bool isSingle = _signersList.Count() == 1;

            SoapXmlSigner signer = _signersList[signerIndex];
            signer.Certificate.CheckCertificate("сертификат в элементе " + signer.Id + " списка", _logger);

            int hashAlgorithm = GetHashAlgorithm(signer);

            cancellationToken.Check(_logger);

            (XElement signedInfoElem, string referenceId) = _xDocSignHelper.GetSignedInfo(_hashForId[signer.Id + "|" + hashAlgorithm],
                hashAlgorithm,
                XmlDocType.Soap, signer,
                isSingle);

            // Kept for SetSignature, which must use the same SignedInfo element and reference Id
            // that are hashed here.
            _signInfoNodes[signerIndex] = new SignInfo() { SignInfoElement = signedInfoElem, ReferenceId = referenceId };

            cancellationToken.Check(_logger);

            //// Нормализуем ЭП
            var bytesToSign =
                _xDocSignHelper.GetCanonicalizeSignedInfo(signedInfoElem, XmlDocType
                        .Soap);

            // рассчитываем и получаем хэш с результатами расчетов
            return _xDocSignHelper.HashData(bytesToSign, hashAlgorithm, cancellationToken);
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
            // Any other exception becomes an IxdeTroException with XmlSignError, carrying the
            // original as inner exception and its message in the text, and is logged before being
            // thrown; cancellation and IxdeTroException pass through unchanged.
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка вычисления хэша при подписи soap [{ex.Message}]").LogException(_logger);
        }
    }

    public void SetSignature(byte[] signature, int signerIndex = 0)
    {
        try
        {
            // Сигнатуру нужно реверснуть для корректных действий с железом
            Array.Reverse(signature);
            // Array.Reverse above works in place, so the caller's signature buffer is reversed
            // too; the element is built from the SignedInfo and reference Id that GetHash stored
            // for this index.
            XElement signatureElement = _xDocSignHelper.CreateSignatureElement(
                _signersList[signerIndex].Certificate.InnerHandle.DangerousGetHandle(),
                _signInfoNodes[signerIndex].SignInfoElement, _signInfoNodes[signerIndex].ReferenceId, signature,
                XmlDocType.Soap, _signersList[signerIndex]);

            // Each Signature becomes the last child of Header, so signatures appear in the order
            // SetSignature is called.
            _xmlHeaderNode.Add(signatureElement);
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
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка при подписи soap [{ex.Message}]").LogException(_logger);
        }
    }


    public void WriteEncode(Stream output, CancellationToken cancellationToken = default)
    {
        try
        {
            // Only huge input has temporary files; in that case the signed truncated document is
            // saved to a new temp stream, and RestoreHugeFile merges the saved text nodes back in
            // while writing to output.
            if (_tempFilesHelper != null)
            {
                Stream truncatedStreamSigned = _tempFilesHelper.MakeTempStream();
                _xmlDocument.Save(truncatedStreamSigned, SaveOptions.DisableFormatting);

                HugeXmlHelper.RestoreHugeFile(truncatedStreamSigned, _textNodesStream, output, _logger,
                    true, cancellationToken, false);
            }
            else
            {
                // Small input is saved straight to output with no formatting whitespace added.
                _xmlDocument.Save(output, SaveOptions.DisableFormatting);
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
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка при сохранении подписи soap [{ex.Message}]").LogException(_logger);
        }
    }

    /// <summary>
    /// Pairs the SignedInfo element with the reference Id that GetSignedInfo returned for one
    /// signer.
    /// </summary>
    private struct SignInfo
    {
        public XElement SignInfoElement;
        public string ReferenceId;
    }
}
