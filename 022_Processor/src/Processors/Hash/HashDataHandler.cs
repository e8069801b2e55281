/*
 * Handles the HashData method. It decodes the Base64 input data into a stream and rewinds it,
 * checks for cancellation, and then hashes the stream under the key given by HashObjectKey. The
 * value from HashBlockData is returned as Result without further conversion.
 */
using System;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Hash.HashData;
using Processor.Interfaces.DTO.Const;

namespace Processor.Processors.Hash
{
    /// <summary>
    /// Обработчик для метода HashData
    /// </summary>
    class HashDataHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        public override string[] Methods { get; } = new[] { MethodNames.HashData };

        public HashDataHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
        }

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            await using var contentStream = await _base64Converter.Decode(input.Data);
            // Rewinding makes hashing read from the first byte; if the decoder leaves the position
            // at the end, the hash would cover none of the content.
            contentStream.Position = 0;

            // Cancellation is checked once, between decoding and hashing, and the same token is
            // then passed on to HashBlockData.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            OutputDto output = new()
            {
                Result = _iIxdeTro.Hash.HashBlockData(input.HashObjectKey, contentStream, additionalParams.CancellationToken),
            };
            return output;
        }


    }
}
