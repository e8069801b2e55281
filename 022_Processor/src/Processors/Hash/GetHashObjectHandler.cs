/*
 * Declares the GetHashObject method name but does no work: every call throws NotSupportedException
 * carrying that method name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Wrapper;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.GetHashObject;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.Hash {
    internal class GetHashObjectHandler : ProcessHandlerBase<InputDto, OutputDto>
    {

        public override string[] Methods { get; } = new[]
        {
            MethodNames.GetHashObject
        };

        public GetHashObjectHandler( )
        {
        }
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Single() returns the only entry of Methods. It would throw InvalidOperationException
            // if the array held zero names or several.
            throw new NotSupportedException(Methods.Single());
        }
    }
}
