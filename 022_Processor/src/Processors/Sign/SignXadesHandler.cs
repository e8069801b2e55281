/*
 * Creates a XAdES signature for the SignXades method. Handler requires a thumbprint and content,
 * decodes the content through IBase64Converter and allocates an output stream sized from the
 * encoded input. It loads the certificate from the current user's store under a validator and
 * records the shared license flags. The certificate and the request's BlockId go into
 * XadesSignData for the XML signer, and the signed XML comes back base64-encoded. Unlike the SOAP
 * and XML handlers, this one always decodes the content, whatever OperateLikeBase64 says.
 */
using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.SignXades;
using Processor.Interfaces.Support;
using System;
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using Telbenix.Optimization.Base64Converter.Abstractions;
using Telbenix.Optimization.Abstractions;

namespace Processor.Processors.Sign
{
    internal class SignXadesHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<SignXadesHandler> _logger;
        private readonly IIxdeTro _iIxdeTro;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;
        public override string[] Methods { get; } = { MethodNames.SignXades };

        public SignXadesHandler(ILogger<SignXadesHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            IStreamHandler streamHandler,
            IBase64Converter base64Converter,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _logger = logger;
            _iIxdeTro = iIxdeTro;
            _crossCryptoSettings = crossCryptoSettings;
            _streamHandler = streamHandler;
            _base64Converter = base64Converter;
            _certificateLicenseInfo = certificateLicenseInfo;
        }

        public override async System.Threading.Tasks.Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // The thumbprint is checked before the content, so a request missing both reports the
            // thumbprint.
            if (string.IsNullOrEmpty(input.CertThumb))
            {
                throw new Exception("На подпись не был передан отпечаток сертификата на котором планируется подпись!");
            }

            if (input.ContentToSign.IsBadInputStream())
            {
                throw new Exception("На подпись не был передан контент, который планируется подписывать!");
            }

            // Both streams are owned by this method and disposed at its end through await using,
            // after Encode has finished.
            await using var inputContent = await _base64Converter.Decode(input.ContentToSign);
            await using var signedContent = _streamHandler.CreateStream(input.ContentToSign.Length);
            // Rewound right after decoding and before the certificate lookup, so that signing
            // reads from the first byte.
            inputContent.Position = 0;
            using var cert = _iIxdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName, additionalParams.CancellationToken,
                _iIxdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), _crossCryptoSettings), System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            cert.LogCert(_logger);
            _certificateLicenseInfo.PrivateKeyUsed = true;
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;
            // This is the last explicit cancellation check; SignXades also receives the token.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // BlockId is passed through as the Guid of the signature data without any check here.
            var xadesData = new XadesSignData
            {
                Certificate = cert,
                Guid = input.BlockId
            };

            _iIxdeTro.Sign.Xml.SignXades(inputContent, signedContent, xadesData, additionalParams.CancellationToken);
            // Rewinds the output so Encode is handed the signed XML from its start.
            signedContent.Position = 0;
            return new OutputDto
            {
                SignContent = await _base64Converter.Encode(signedContent)
            };
        }
    }
}
