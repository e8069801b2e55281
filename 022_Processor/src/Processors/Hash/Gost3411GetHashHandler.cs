/*
 * Hashes a Base64 payload in one step and returns the digest as Base64. The algorithm is always
 * GOST 2012 256-bit, whatever the request says.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Wrapper;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.Gost3411GetHash;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Hash {
    internal class Gost3411GetHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } = new[]
        {
            MethodNames.Gost3411GetHash
        };

        public Gost3411GetHashHandler( IIxdeTro iIxdeTro)
        {
            this._iIxdeTro = iIxdeTro;
        }
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Malformed Base64 makes FromBase64String throw FormatException before any hashing
            // starts. await using disposes the stream when the method ends, after the output has
            // been built.
            await using var msStream = new MemoryStream(Convert.FromBase64String(input.Data));
            
            // The check comes after decoding, so a request cancelled during decoding fails here
            // instead of being hashed.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            return new OutputDto()
            {
                Hash = Convert.ToBase64String(this._iIxdeTro.Hash.CalcHash( msStream, hashAlgorithm:IxdeTro.Interface.Enums.HashAlgorithm.Gost3411_2012_256))
            };

        }
    }
}
