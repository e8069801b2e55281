using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.CryptoProviders.SignOperations
{
    /// <summary>
    /// XML signatures: the document's signed-info hash is signed with the signer's key and the
    /// signature element appended (the GetHash, SetSignature, WriteEncode flow of the signers).
    /// </summary>
    internal class IxdeTroSignXml : IIxdeTroSignXml
    {
        private readonly IIxdeTroSignRaw _signRaw;
        private readonly IXDocXmlSignHelper _xDocSignHelper;
        private readonly ICrossCryptoSettings _settings;
        private readonly ICryptoLoggerAdapter _logger;

        public IxdeTroSignXml(IIxdeTroSignRaw signRaw, IXDocXmlSignHelper xDocSignHelper,
            ICrossCryptoSettings settings, ICryptoLoggerAdapter logger)
        {
            _signRaw = signRaw;
            _xDocSignHelper = xDocSignHelper;
            _settings = settings;
            _logger = logger;
        }

        public void Sign(Stream contentToSign, Stream signedData, XmlSigner signer, CancellationToken cancellationToken = default)
        {
            if (signer?.Certificate == null)
                throw new TxArgumentException(nameof(signer)).LogException(_logger);
            using var xmlSigner = new XDocXmlSigner(contentToSign, new[] { signer }, _settings, _logger, _xDocSignHelper);
            SignAll(xmlSigner, new[] { signer }, signedData, _signRaw, cancellationToken);
        }

        /// <summary>XAdES-BES enveloped signature over the document root, with the block id of the data.</summary>
        public void SignXades(Stream contentToSign, Stream signedData, XadesSignData xadesData, CancellationToken cancellationToken = default)
        {
            if (xadesData?.Certificate == null)
                throw new TxArgumentException(nameof(xadesData)).LogException(_logger);
            try
            {
                contentToSign.Position = 0;
                using var reader = XmlReader.Create(new StreamReader(contentToSign, System.Text.Encoding.UTF8, true, 1024, true));
                var document = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                var root = document.Root!;
                var selector = new CryptParamSelector();
                selector.InitializeCryptParams(xadesData.Certificate);
                var bodyHash = _xDocSignHelper.CalculateElementHash(root, XmlDocType.Xades, selector.HashAlgorithm,
                    cancellationToken: cancellationToken);
                var rootId = (string)root.Attribute("Id") ?? (string)root.Attribute("id");
                var signature = _xDocSignHelper.SignXades(bodyHash, xadesData.Certificate, xadesData.Guid, rootId, true,
                    document, cancellationToken);
                root.Add(signature);
                document.Save(signedData, SaveOptions.DisableFormatting);
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new IxdeTroException(ex, ErrorCodes.XmlSignError,
                    $"Ошибка при подписи XAdES [{ex.Message}]").LogException(_logger);
            }
        }

        /// <summary>Signs each signer's hash with its key, then writes the signed document.</summary>
        internal static void SignAll(IXmlSign xmlSign, XmlSigner[] signers, Stream signedData, IIxdeTroSignRaw signRaw,
            CancellationToken cancellationToken)
        {
            for (var i = 0; i < signers.Length; i++)
            {
                var hash = xmlSign.GetHash(i, cancellationToken);
                using var signature = new MemoryStream();
                signRaw.SignHash(new MemoryStream(hash), signature, signers[i].Certificate, cancellationToken);
                xmlSign.SetSignature(signature.ToArray(), i);
            }

            xmlSign.WriteEncode(signedData, cancellationToken);
        }
    }

    /// <summary>WS-Security signatures of a SOAP message, one per signer.</summary>
    internal class IxdeTroSignSoap : IIxdeTroSignSoap
    {
        private readonly IIxdeTroSignRaw _signRaw;
        private readonly IXDocXmlSignHelper _xDocSignHelper;
        private readonly ICrossCryptoSettings _settings;
        private readonly ICryptoLoggerAdapter _logger;

        public IxdeTroSignSoap(IIxdeTroSignRaw signRaw, IXDocXmlSignHelper xDocSignHelper,
            ICrossCryptoSettings settings, ICryptoLoggerAdapter logger)
        {
            _signRaw = signRaw;
            _xDocSignHelper = xDocSignHelper;
            _settings = settings;
            _logger = logger;
        }

        public void Sign(Stream contentToSign, Stream signedData, IEnumerable<SoapXmlSigner> signers, CancellationToken cancellationToken = default)
        {
            var list = signers?.ToArray();
            if (list == null || list.Length == 0)
                throw new TxArgumentException(nameof(signers)).LogException(_logger);
            using var soapSigner = new XDocSoapSigner(contentToSign, list, _settings, _logger, _xDocSignHelper);
            IxdeTroSignXml.SignAll(soapSigner, list, signedData, _signRaw, cancellationToken);
        }
    }
}
