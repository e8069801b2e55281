/*
 * Maps an algorithm name from the request to a library hash algorithm and opens a block-wise hash
 * object for it. It returns that object's key, which the other hash calls take as their
 * HashObjectKey.
 */
using System;
using System.Threading.Tasks;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Wrapper;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.GetHashObjectByHash;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.Hash {
    internal class GetHashObjectByHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } = new[]
        {
            MethodNames.GetHashObjectByHash
        };

        public GetHashObjectByHashHandler( IIxdeTro iIxdeTro)
        {
            this._iIxdeTro = iIxdeTro;
        }
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // No hashing happens here; only the object is created, and its key is what the caller
            // keeps.
            var hashHandle = this._iIxdeTro.Hash.InitHashByBlock(
                this.GetHashAlgFromInput(input));

            return Task.FromResult(new OutputDto()
            {
                HashObjectKey = hashHandle
            });
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, so "ProvGost2012256" selects the 2012
        /// 256-bit algorithm. Any other name, including an empty one, throws a plain Exception, and
        /// a null name throws NullReferenceException at ToLower.
        /// </summary>
        private HashAlgorithm GetHashAlgFromInput(InputDto input)
        {
            switch (input.HashAlgorithm.ToLower())
            {
                case "provgost2012256":
                    return HashAlgorithm.Gost3411_2012_256;
                case "provgost2012512":
                    return HashAlgorithm.Gost3411_2012_512;
                // The name "provgost2001dh" maps to the 1994 GOST hash.
                case "provgost2001dh":
                    return HashAlgorithm.Gost3411_1994;
            }

            throw new Exception("Unsupported hash algorithm");
        }
    }
}
