/*
 * Verifies a detached PKCS#7 signature against a precomputed hash instead of the content itself.
 * The library result is turned into the response through ConvertCheckSignResult with the requested
 * store name.
 */
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSignByHash;
using System;
using System.IO;
using System.Threading.Tasks;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign.Check
{
    internal class MrCheckSignByHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } = [
            MethodNames.MrCheckSignByHash
        ];

        public MrCheckSignByHashHandler(IIxdeTro iIxdeTro)
            : base()
        {
            _iIxdeTro = iIxdeTro;
        }

        /// <inheritdoc/>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Both strings must be non-empty. They are decoded later with
            // Convert.FromBase64String, which throws FormatException on malformed text.
            if (string.IsNullOrEmpty(input.SignContent)) {
                throw new ArgumentException("Передан пустой контент подписи для проверки!");
            }
            if (string.IsNullOrEmpty(input.HashContent)) {
                throw new ArgumentException("Передан пустой контент хеша для проверки!");
            }

            await using var signData = new MemoryStream(Convert.FromBase64String(input.SignContent));

            signData.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The hash is decoded inline, so a bad hash string fails after the cancellation check,
            // while a bad signature string already failed before it.
            var verifyResult = this._iIxdeTro.VerifySign.Pkcs7.VerifyDetachedByHash(Convert.FromBase64String(input.HashContent),
                signData,
                additionalParams.CancellationToken);

            return OutputDto.Convert(this._iIxdeTro.ConvertCheckSignResult(verifyResult, input.StoreName));
        }
    }
}
