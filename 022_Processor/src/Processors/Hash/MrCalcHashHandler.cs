/*
 * Handles MrCalcHash by decoding Base64 content into a stream, rewinding it, checking for
 * cancellation, and returning the CalcHash result as Base64. Unlike the certificate variant, it
 * passes no hash algorithm and does no content check before decoding.
 */
using System;
using Telbenix.Optimization.Base64Converter.Abstractions;
using Processor.Interfaces;
using IxdeTro.Interface.Base;
using System.Threading.Tasks;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.MrCalcHash;

namespace Processor.Processors.Hash
{
    class MrCalcHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = new[] { MethodNames.MrCalcHash };

        public MrCalcHashHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
        }

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            await using var contentStream = await _base64Converter.Decode(input.Content);
            contentStream.Position = 0;

            // The token is checked only here. CalcHash is not given the token, so this code does
            // not see a cancellation that arrives during hashing.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            return new OutputDto
            {
                HashContent = Convert.ToBase64String(_iIxdeTro.Hash.CalcHash(contentStream)),
            };
        }
    }
}
