/*
 * Returns the digest of a hash object that already exists, Base64-encoded. The object is found by
 * the key in the request, so that key must come from an earlier call that created the object.
 */
using System;
using System.Threading.Tasks;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Wrapper;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.GetHash;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.Hash {
    internal class GetHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } = new[]
        {
            MethodNames.GetHash
        };

        public GetHashHandler( IIxdeTro iIxdeTro)
        {
            this._iIxdeTro = iIxdeTro;
        }
        /// <summary>
        /// Cancellation is checked only before the library call, and the token is not passed on.
        /// The hash runs synchronously and the result is wrapped in an already completed task.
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
