/*
 * Checks a signature embedded in an XML document. The Base64 document is decoded into one stream
 * and rewound, then passed to the library's XML verifier. The result is mapped to the response
 * with the store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureXml;
using System;
using System.Threading.Tasks;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class VerifySignatureXmlHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = [
            MethodNames.VerifySignatureXml
        ];

        public VerifySignatureXmlHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            this._iIxdeTro = iIxdeTro;
            this._base64Converter = base64Converter;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // A single content field is validated, because there is no separate signature input.
            if (StreamHelper.IsBadInputStream(input.ContentB64)) {
                throw new ArgumentException("Не передан контент для проверки валидности подписи XML!");
            }

            await using var xmlData = await this._base64Converter.Decode(input.ContentB64);

            // Rewinding keeps the verifier from starting at whatever position the converter left
            // the stream in.
            xmlData.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // Follows the same steps as the SOAP handler, using the Xml verifier instead of the
            // Soap one.
            var verifyResult = this._iIxdeTro.VerifySign.Xml.Verify(xmlData, additionalParams.CancellationToken);

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }
    }
}
