/*
 * Signs a whole XML document with one or more signers and adds each Signature element under the
 * root. On the first GetHash call, CheckInitDocument may move large content into temporary
 * truncated and text-node streams. It then prepares the root element for transform in its own
 * stream and loads the document with whitespace kept and existing signatures removed. Each GetHash
 * builds qualifying properties from the signer's certificate and a SignedInfo over the root hash
 * and those properties, then returns the hash of the canonicalized SignedInfo. SetSignature for
 * the same index then appends the Signature, and WriteEncode saves the result, restoring the text
 * nodes for large input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Extensions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using Path = System.IO.Path;
using KeyInfo = System.Security.Cryptography.Xml.KeyInfo;

namespace IxdeTro.CryptoProviders.SignOperations;
internal class XDocXmlSigner : IXmlSign
{
    /// <summary>
    /// The source is read from the start by the root preparation, and its Position is reset to 0
    /// afterwards, which needs a seekable stream when it is not replaced by the truncated copy.
    /// </summary>
    private readonly Stream _contentToSign;
    private readonly List<XmlSigner> _signers;
    
    private readonly ICrossCryptoSettings _crossCryptoSettings;
    private readonly ICryptoLoggerAdapter _logger;
    
    private readonly IXDocXmlSignHelper _xDocSignHelper;
    private TempFileHelper _tempFilesHelper;

    public XDocXmlSigner(Stream contentToSign, IEnumerable<XmlSigner> signers,
        ICrossCryptoSettings crossCryptoSettings, ICryptoLoggerAdapter logger,
        IXDocXmlSignHelper xDocSignHelper)
    {
        _contentToSign = contentToSign;
        _signers = signers.ToList();
        _crossCryptoSettings = crossCryptoSettings;
        _logger = logger;
        _xDocSignHelper = xDocSignHelper;
        // The three per-signer arrays are sized from the signer list and indexed by signerIndex;
        // GetHash fills an index and SetSignature reads it.
        _signInfoNodes = new XElement[_signers.Count];
        _propsGuids = new string[_signers.Count];
        _qualPropsElements = new XElement[_signers.Count];
    }

    public void Dispose()
    {
        _tempFilesHelper?.Dispose();
    }

    private void CheckInitDocument(CancellationToken cancellationToken = default)
    {
        // A loaded document marks initialization as done, so the root stream is prepared only on
        // the first GetHash call.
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

            // After this, the root is prepared and the document is loaded from the truncated
            // stream instead of the source.
            HugeXmlHelper.PrepareHugeFile(_contentToSign, _truncatedStream, _textNodesStream, _logger, cancellationToken);
            xmlContent = _truncatedStream;
        }

        // The root is prepared for transform into its own stream once, and that stream is hashed
        // again whenever a signer's hash algorithm differs from the previous one.
        _rootStream = _tempFilesHelper?.MakeTempStream() ?? new MemoryStream();
        // The returned prefix string is passed together with _rootStream to each later
        // CalculateElementHash call.
        _prefixesForTransform = SignatureHelper.PrepareElementForTransform(xmlContent,
            XmlDocType.Xml, _rootStream);

        // Rewinds the content that the preparation read, so that the document load starts from the
        // beginning.
        xmlContent.Position = 0;

        using var memStream = new StreamReader(xmlContent, true);
        using var rdr = XmlReader.Create(memStream);

        // Whitespace text is kept, so the saved document keeps the input's layout.
        _xmlDocument = XDocument.Load(rdr, LoadOptions.PreserveWhitespace);
            
        // The root stream was written before this step, so removing signatures here acts only on
        // the loaded document that receives new Signature elements and that WriteEncode saves.
        SignatureHelper.RemoveSignature(_xmlDocument);
    }

    private Stream _truncatedStream;

    private Stream _textNodesStream;
    private XDocument _xmlDocument;
    private Stream _rootStream;
    private string _prefixesForTransform;
    /// <summary>
    /// One cache slot, holding the latest root hash and the algorithm behind it: signers with
    /// algorithms A, B, A hash the root three times, while A, A, B hash it twice.
    /// </summary>
    private byte[] _rootHash;
    private int _rootHashAlgorithm;
    private XElement[] _signInfoNodes;
    private string[] _propsGuids;
    private XElement[] _qualPropsElements;

    public byte[] GetHash(int signerIndex = 0, CancellationToken cancellationToken = default)
    {
        try
        {
            CheckInitDocument(cancellationToken);
                
            XmlSigner signer = _signers[signerIndex];

            signer.Certificate.CheckCertificate("сертификат в списке _signers", _logger);
            cancellationToken.Check(_logger);

            // The hash algorithm is picked from the certificate info in the native context behind
            // the signer's handle.
            CERT_CONTEXT cert = CertHelper
                .CreateCertContextFromPtr(signer.Certificate.InnerHandle.DangerousGetHandle());
            CERT_INFO certInfo = CertHelper.CreateCertInfoFromPtr(cert.pCertInfo);

            var initializer = new CryptParamSelector();
            initializer.InitializeCryptParams(certInfo);
            int hashAlgorithm = initializer.HashAlgorithm;

                    
            // The root hash is reused for following signers while their hash algorithm stays
            // the same.
            if (_rootHash == null || _rootHashAlgorithm != hashAlgorithm)
            {
                _rootHashAlgorithm = hashAlgorithm;
                _rootHash = _xDocSignHelper.CalculateElementHash(
                    _rootStream,
                    _prefixesForTransform,
                    XmlDocType.Xml,
                    hashAlgorithm,
                    textNodesStream: _textNodesStream, 
                    cancellationToken: cancellationToken);
            }
            cancellationToken.Check(_logger);
            // Copies the encoded certificate, cbCertEncoded bytes long, out of native memory for
            // building the qualifying properties.
            byte[] certBytes = new byte[cert.cbCertEncoded];
            Marshal.Copy(cert.pbCertEncoded, certBytes, 0, cert.cbCertEncoded);
            (var propsGuid, XElement xQualProps, XElement qualPropsElement) = _xDocSignHelper.CreateXmlQualifyingProperties(signer, certBytes,
                XmlDocType.Xml, initializer.HashAlgorithm, _xmlDocument, cancellationToken);
                
            // The values are kept per signer index so that each SetSignature call uses its own.
            _propsGuids[signerIndex] = propsGuid;
            // Qualifying properties are rebuilt on each GetHash call, so calling it twice for one
            // index replaces what SetSignature will use.
            _qualPropsElements[signerIndex] = qualPropsElement;

            // When the helper returns qualifying properties, they go into the SignedInfo as an
            // extra node to transform; otherwise only the root hash does, and the second tuple
            // item is not used.
            XElement signedInfoElem =
                _xDocSignHelper.GetSignedInfo(_rootHash, hashAlgorithm, XmlDocType.Xml,
                    nodesToTransform: xQualProps != null ? new[] { xQualProps } : null).Item1;
            
            _signInfoNodes[signerIndex] = signedInfoElem;
            
            cancellationToken.Check(_logger);

            //// Нормализуем ЭП
            var bytesToSign = _xDocSignHelper.GetCanonicalizeSignedInfo(signedInfoElem, XmlDocType.Xml);

            // рассчитываем и получаем хэш с результатами расчетов
            return _xDocSignHelper.HashData(bytesToSign, hashAlgorithm, cancellationToken);
        }
        catch (CancellationException)
        {
            throw;
        }
        catch(IxdeTroException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Any other exception becomes an IxdeTroException with XmlSignError, carrying the
            // original as inner exception and its message in the text, and is logged before being
            // thrown.
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка вычисления хэша при подписи XML [{ex.Message}]").LogException(_logger);
        }
    }

    public void SetSignature(byte[] signature, int signerIndex = 0)
    {
        try
        {
            // Сигнатуру нужно реверснуть для корректных действий с железом
            Array.Reverse(signature);
            
            // Uses the SignedInfo, props GUID and qualifying properties element that GetHash
            // stored for this index, with no reference Id; the in-place reverse above also changes
            // the caller's buffer.
            XElement signatureElement = _xDocSignHelper.CreateSignatureElement(
                _signers[signerIndex].Certificate.InnerHandle.DangerousGetHandle(),
                _signInfoNodes[signerIndex], null, signature,
                XmlDocType.Xml,
                _signers[signerIndex], _qualPropsElements[signerIndex], _propsGuids[signerIndex]);

            // Each Signature is appended as the root's last child, in the order SetSignature is
            // called.
            _xmlDocument!.Root!.Add(signatureElement);
        }
        catch (CancellationException)
        {
            throw;
        }
        catch(IxdeTroException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка при подписи XML [{ex.Message}]").LogException(_logger);
        }
    }

    public void WriteEncode(Stream output, CancellationToken cancellationToken = default)
    {
        try
        {
            // Only huge input has temporary files; its signed truncated document is saved to a new
            // temp stream and merged with the saved text nodes into output.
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
        catch(IxdeTroException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                $"Ошибка при сохранении подписи XML [{ex.Message}]").LogException(_logger);
        }
    }
}
