/*
 * Produces a raw signature, not a PKCS#7 container, over decoded content for the SignData method,
 * and returns it together with the signer's certificate bytes. Handler checks the content and
 * thumbprint and decodes the base64 content. It allocates an output stream through IStreamHandler,
 * fetches and validates the certificate from the current user's store, sets the shared license
 * flags and signs. Both returned values are base64: the certificate through Convert and the
 * signature through IBase64Converter.
 */
using System;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.SignData;
using Processor.Interfaces.Support;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using Telbenix.Optimization.Base64Converter.Abstractions;
using Telbenix.Optimization.Abstractions;

namespace Processor.Processors.Sign
{
    internal class SignDataHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<SignDataHandler> _logger;
        private readonly IIxdeTro _iIxdeTro;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;

        public override string[] Methods { get; } = { MethodNames.SignData };

        public SignDataHandler(ILogger<SignDataHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            IBase64Converter base64Converter,
            IStreamHandler streamHandler,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _logger = logger;
            _iIxdeTro = iIxdeTro;
            _crossCryptoSettings = crossCryptoSettings;
            _base64Converter = base64Converter;
            _streamHandler = streamHandler;
            _certificateLicenseInfo = certificateLicenseInfo;
        }

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Content is checked before the thumbprint, so a request missing both reports the
            // content.
            if (input.Base64Content.IsBadInputStream())
            {
                throw new Exception("Передано пустое описание контента для подписи!");
            }

            if (string.IsNullOrEmpty(input.SignerCertificateThumbprint))
            {
                throw new Exception("Передано пустое описание сертификата для подписи!");
            }

            await using var inputDataInStream = await _base64Converter.Decode(input.Base64Content);
            // The decoded stream is rewound only when it supports seeking; a non-seekable stream
            // is read from wherever Decode left it.
            if (inputDataInStream.CanSeek)
            {
                inputDataInStream.Position = 0;
            }

            // The encoded input's length is the size hint for the signature stream. outMem is
            // disposed when the method ends, after Encode has read it.
            await using var outMem = _streamHandler.CreateStream(input.Base64Content.Length);
            using var cert = _iIxdeTro.GetCertificateByThumbprint(input.SignerCertificateThumbprint, input.StoreName,
                additionalParams.CancellationToken,
                _iIxdeTro.CreateValidator(
                    AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false),
                    _crossCryptoSettings), System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            cert.LogCert(_logger);
            _certificateLicenseInfo.PrivateKeyUsed = true;
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // Unlike the MrSign path, the cancellation token is passed into the signing call
            // itself as well.
            _iIxdeTro.Sign.Raw.SignData(inputDataInStream, outMem, cert, additionalParams.CancellationToken);
            outMem.Position = 0;

            // Base64SenderPublicKey carries cert.RawData encoded with Convert, while the signature
            // goes through the converter's awaited Encode.
            return new OutputDto
            {
                Base64SenderPublicKey = Convert.ToBase64String(cert.RawData),
                Base64Signature = await _base64Converter.Encode(outMem)
            };
        }
    }
}
