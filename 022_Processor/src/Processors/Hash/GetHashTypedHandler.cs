/*
 * Answers GetHashTyped by reading the digest of an existing hash object, identified by the request
 * key, and returning it Base64-encoded. The body is the same as in the GetHash handler.
 */
using System;
using System.Threading.Tasks;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Wrapper;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.GetHashTyped;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.Hash {
    internal class GetHashTypedHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } = new[]
        {
            MethodNames.GetHashTyped
        };

        public GetHashTypedHandler( IIxdeTro iIxdeTro)
        {
            this._iIxdeTro = iIxdeTro;
        }
        /// <summary>
        /// Cancellation is checked once up front. The hash call itself is synchronous, and its
        /// output is returned as a completed task.
        /// </summary>
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            return Task.FromResult(new OutputDto()
            {
                Hash = Convert.ToBase64String(this._iIxdeTro.Hash.GetHash(input.HashObjectKey))
            });
        }
    }
}
