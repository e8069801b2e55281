/*
 * Verifies a detached PKCS#7 signature over Base64 content, with no certificate list passed to the
 * verifier. The outcome is mapped to the response together with the request's store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSign;
using System;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class MrCheckSignHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = [
            MethodNames.MrCheckSign
        ];

        public MrCheckSignHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            this._iIxdeTro = iIxdeTro;
            this._base64Converter = base64Converter;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Content must pass StreamHelper.IsBadInputStream. The signature only has to be
            // non-blank, so whitespace-only text is rejected here.
            if (StreamHelper.IsBadInputStream(input.Content)) {
                throw new ArgumentException("Передан пустой контент для проверки подписи!");
            }
            if (string.IsNullOrWhiteSpace(input.SignContent)) {
                throw new ArgumentException("Передан пустой контент подписи для проверки подписи!");
            }

            // Both payloads are decoded by the injected converter. The resulting streams are
            // disposed asynchronously when the method ends.
            await using var contentStream = await this._base64Converter.Decode(input.Content);
            await using var signStream = await this._base64Converter.Decode(input.SignContent);

            // Positions are reset to zero so the verifier reads each stream from its start.
            contentStream.Position = 0;
            signStream.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The certificate argument is left out, and only the token is passed by name.
            var verifyResult =
                this._iIxdeTro.VerifySign.Pkcs7.VerifyDetached(contentStream, signStream, cancellationToken: additionalParams.CancellationToken);

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }
    }
}
