/*
 * Checks a detached PKCS#7 signature against the content it signs, using one signer certificate
 * found by thumbprint. The request is validated first, and both Base64 payloads are decoded into
 * streams. The certificate is then looked up in the named store through a validator built from the
 * request. Detached verification runs with that certificate, and the reply is one flag that is
 * true when every signer is valid.
 */
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.CheckSignature;
using TA.IxdeTro.Integration.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class CheckSignatureHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly ILogger<CheckSignatureHandler> _logger;

        public override string[] Methods { get; } = [
            MethodNames.CheckSignature
        ];

        public CheckSignatureHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter, ILogger<CheckSignatureHandler> logger)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
            _logger = logger;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Validation order decides which message a caller sees when several fields are
            // missing: thumbprint first, then content, then signature.
            if (string.IsNullOrEmpty(input.SignerCertificateThumbprint)) 
            {
                throw new ArgumentException("Передан пустой отпечаток сертификата для проверки подписи!");
            }
            if (StreamHelper.IsBadInputStream(input.Base64Content)) {
                throw new ArgumentException("Передан пустой контент для проверки подписи!");
            }
            if (string.IsNullOrEmpty(input.Base64Signature)) {
                throw new ArgumentException("Передан пустой контент подписи для проверки подписи!");
            }

            // Content goes through the injected converter, while the signature is decoded
            // directly, so a malformed signature string throws FormatException.
            await using var contentStream = await this._base64Converter.Decode(input.Base64Content);
            await using var signatureStream = new MemoryStream(Convert.FromBase64String(input!.Base64Signature));

            // Both streams are rewound so verification reads from the start, whatever position
            // decoding left them at.
            contentStream.Position = 0;
            signatureStream.Position = 0;

            //ищем по отпечатку 
            using var certificate = this._iIxdeTro.GetCertificateByThumbprint(
                input!.SignerCertificateThumbprint,
                input.StoreName,
                certValidator: this._iIxdeTro
                    .CreateValidator(AdditionalCertParams
                        .CreateDefaultInfoFromInputDto(input!,
                            false),
                        true),
                cancellationToken: additionalParams.CancellationToken);
            // The certificate is logged before the cancellation check. It is disposed when the
            // method ends because of using var.
            certificate.LogCert(_logger);
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // Only the certificate found by thumbprint is handed to the verifier, wrapped in a
            // one-element list.
            var verifyResult = this._iIxdeTro.VerifySign.Pkcs7.VerifyDetached(contentStream, signatureStream, new List<IxdeTro.Interface.Data.InternalAbstract.X509Certificate2Tx>() { certificate },
                additionalParams.CancellationToken);

            // All returns true for an empty signer list, so a result with no signers reports
            // Correct as true.
            return new OutputDto
            {
                Correct = verifyResult.Signers.All(signer => signer.IsValidSign)
            };
        }
    }
}
