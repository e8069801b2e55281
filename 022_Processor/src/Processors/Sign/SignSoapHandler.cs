/*
 * Signs SOAP content with one or more signers for the SignSoap method. XmlSigners is deserialized
 * into signer info and converted, with certificate validation, into SoapXmlSigner objects that
 * carry certificates; these are logged, drive the license flags and go to the SOAP signer.
 * OperateLikeBase64 sets the stream mode. When it is true, the content is decoded first, the
 * result is encoded, and both working streams are disposed here. When it is false, the caller's
 * stream is signed directly and the signed stream itself is returned without being disposed.
 * Signer certificates are disposed in finally however the call ends.
 */
using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.SignSoap;
using Processor.Interfaces.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.Optimization.Abstractions;
using Transport.Interfaces.Details;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using Telbenix.Optimization.Base64Converter.Abstractions;

namespace Processor.Processors.Sign
{
    internal class SignSoapHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<SignSoapHandler> _logger;
        private readonly IIxdeTro _iIxdeTro;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly IBelsaNiaSerializer _serializer;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;

        public override string[] Methods { get; } = { MethodNames.SignSoap };

        public SignSoapHandler(ILogger<SignSoapHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            IBelsaNiaSerializer serializer,
            IBase64Converter base64Converter,
            IStreamHandler streamHandler,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _logger = logger;
            _iIxdeTro = iIxdeTro;
            _crossCryptoSettings = crossCryptoSettings;
            _serializer = serializer;
            _base64Converter = base64Converter;
            _streamHandler = streamHandler;
            _certificateLicenseInfo = certificateLicenseInfo;
        }

        public override async System.Threading.Tasks.Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (input.ContentB64.IsBadInputStream())
            {
                throw new ArgumentException("Передано пустой описание контента для подписи!");
            }

            if (string.IsNullOrEmpty(input.XmlSigners))
            {
                throw new ArgumentException("Передано пустое описание информации об xml подписантах!");
            }

            // inputContent is either a freshly decoded stream or the caller's own ContentB64,
            // which is why its disposal in finally depends on the same flag.
            var inputContent = additionalParams.OperateLikeBase64 ? await _base64Converter.Decode(input.ContentB64) : input.ContentB64;
            var signedContent = _streamHandler.CreateStream(input.ContentB64.Length);

            // Declared outside try so that finally can dispose the certificates. It stays null if
            // anything fails before conversion, and the null-conditional call handles that.
            List<SoapXmlSigner> soapXmlSigners = null;
            try
            {
                inputContent.Position = 0;
                var xmlSignerInfo = _serializer.Deserialize<XmlSignerInfo>(input.XmlSigners);
                // LogCertArray returns the list it logs, so conversion and logging form one
                // expression.
                soapXmlSigners = _iIxdeTro.ConvertSoapXmlSigners(xmlSignerInfo, AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), _crossCryptoSettings, additionalParams.CancellationToken)
                    .LogCertArray(_logger);
                _certificateLicenseInfo.PrivateKeyUsed = true;
                // All returns true for an empty signer list, so a list with no signers still
                // reports every certificate as licensed.
                _certificateLicenseInfo.AreAllCertsWithCpLicense = soapXmlSigners.All(signer => signer.Certificate.HasCryptoProLicence);
                additionalParams.CancellationToken.ThrowIfCancellationRequested();

                _iIxdeTro.Sign.Soap.Sign(inputContent, signedContent, soapXmlSigners, additionalParams.CancellationToken);
                signedContent.Position = 0;

                // In raw mode the returned stream is signedContent itself, so finally must not
                // dispose it. In base64 mode Encode is awaited here before finally disposes the
                // stream.
                return new OutputDto
                {
                    SignContent = additionalParams.OperateLikeBase64 ? await _base64Converter.Encode(signedContent) : signedContent
                };
            }
            finally
            {
                soapXmlSigners?.ForEach(xsg => xsg.Certificate.Dispose());
                if (additionalParams.OperateLikeBase64)
                {
                    await inputContent.DisposeAsync(); 
                    await signedContent.DisposeAsync(); 
                }
            }
        }
    }
}
