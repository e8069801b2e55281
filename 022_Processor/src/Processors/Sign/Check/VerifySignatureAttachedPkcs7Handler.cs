/*
 * Verifies an attached PKCS#7 signature. The signed content and the signature payload are both
 * required. Each is decoded from Base64 into a stream and rewound, then passed to the library's
 * attached verification. The result is mapped to the response with the request's store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureAttachedPkcs7;
using System;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class VerifySignatureAttachedPkcs7Handler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = [
            MethodNames.VerifySignatureAttachedPkcs7
        ];

        public VerifySignatureAttachedPkcs7Handler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            this._iIxdeTro = iIxdeTro;
            this._base64Converter = base64Converter;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Both inputs use the same IsBadInputStream check. The detached handlers test their
            // signature only for emptiness.
            if (StreamHelper.IsBadInputStream(input.ContentB64))
            {
                throw new ArgumentException("Не передан подписанный контент PKCS7!");
            }
            if (StreamHelper.IsBadInputStream(input.SignContentB64))
            {
                throw new ArgumentException("Не передан контент подписи PKCS7!");
            }

            await using var sgnContentMem =  await this._base64Converter.Decode(input.ContentB64);
            await using var signContentMem = await this._base64Converter.Decode(input.SignContentB64);

            // Each decoded stream is reset to zero so verification reads it from the beginning.
            sgnContentMem.Position = 0;
            signContentMem.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // No certificates are supplied, and the token is passed on so verification can observe
            // cancellation.
            var verifyResult =
                this._iIxdeTro.VerifySign.Pkcs7.VerifyAttached(sgnContentMem, signContentMem, additionalParams.CancellationToken);

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }

    }
}
