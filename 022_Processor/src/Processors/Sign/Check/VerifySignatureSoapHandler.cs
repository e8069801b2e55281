/*
 * Checks the signature carried inside a SOAP message. The Base64 message is decoded into one
 * stream and rewound. The library's SOAP verifier then checks it, and the result is mapped to the
 * response together with the store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureSoap;
using System;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class VerifySignatureSoapHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = [
            MethodNames.VerifySignatureSoap
        ];

        public VerifySignatureSoapHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            this._iIxdeTro = iIxdeTro;
            this._base64Converter = base64Converter;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Only the message is required, since there is no separate signature field to
            // validate.
            if (StreamHelper.IsBadInputStream(input.ContentB64)) {
                throw new ArgumentException("Не передан контент для проверки валидности подписи SOAP!");
            }

            await using var soapData = await this._base64Converter.Decode(input.ContentB64);

            soapData.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The token is checked just before this call and is also handed to the verifier.
            var verifyResult = this._iIxdeTro.VerifySign.Soap.Verify(soapData, additionalParams.CancellationToken);

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }
    }
}
