/*
 * Answers TokenInitialize with a fixed reply whose Number is 1. It does not examine the input, the
 * request parameters or cancellation, and it uses no dependencies.
 */
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Token.TokenInitialize;

namespace Processor.Processors.Token
{
    /// <summary>
    /// Инициализация
    /// </summary>
    internal class TokenInitializeHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams) =>
            Task.FromResult(new OutputDto
            {
                Number = 1
            });

        public override string[] Methods { get; } = { Interfaces.DTO.Const.MethodNames.TokenInitialize };
    }
}
