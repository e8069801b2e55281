/*
 * Verifies a detached PKCS#7 signature with certificates the caller selects, given as Base64
 * public keys or as thumbprints. Search parameters are built from those two arrays, then the
 * content and signature are decoded into streams. The certificates are fetched, logged and handed
 * to the verifier, and they are disposed once verification ends. The result is mapped to the
 * response with the store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using TA.IxdeTro.Integration.Support;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSignWithCert;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.CheckSignDto;

namespace Processor.Processors.Sign.Check
{
    internal class MrCheckSignWithCertHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly ILogger<MrCheckSignWithCertHandler> _logger;

        public override string[] Methods { get; } = [
            MethodNames.MrCheckSignWithCert
        ];

        public MrCheckSignWithCertHandler(IIxdeTro iIxdeTro,
            IBase64Converter base64Converter,
            ILogger<MrCheckSignWithCertHandler> logger)
        {
            this._iIxdeTro = iIxdeTro;
            this._base64Converter = base64Converter;
            _logger = logger;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Content must pass IsBadInputStream and the signature must be non-empty before any
            // certificate lookup happens.
            if (StreamHelper.IsBadInputStream(input.Content)) {
                throw new ArgumentException("Не передан оригинальный контент для проверки подписи!");
            }
            if (string.IsNullOrEmpty(input.SignContent)) {
                throw new ArgumentException("Не передан контент подписи для проверки подписи!");
            }

            //подготовка параметров поиска сертификатов
            var certAdditionalCheck = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64,
                input.PublicKeysArrayThumb);

            // Content uses the injected converter. The signature is decoded directly and throws
            // FormatException if it is malformed.
            await using var contentStream = await this._base64Converter.Decode(input.Content);
            await using var signatureStream = new MemoryStream(Convert.FromBase64String(input.SignContent));

            contentStream.Position = 0;
            signatureStream.Position = 0;

            // The value returned by the logging call is what gets stored, and it is later passed
            // to the verifier and disposed.
            var _certificates = this._iIxdeTro
                .GetCertificates(certAdditionalCheck, input: input,
                    additionalParams.CancellationToken)
                .LogCertArray(_logger);

            // Declared outside the try so the result is still in scope after finally. If
            // verification throws, the exception propagates and this value is never read.
            IVerifyResult verifyResult = null;
            try
            {
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                verifyResult = this._iIxdeTro.VerifySign.Pkcs7.VerifyDetached(contentStream, signatureStream, _certificates,
                    additionalParams.CancellationToken);
            }
            finally
            {
                // Every fetched certificate is disposed, even when the cancellation check or
                // verification throws. The null-conditional skips disposal when no list came back.
                _certificates?.ForEach(cert => cert.Dispose());
            }

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }
    }
}
