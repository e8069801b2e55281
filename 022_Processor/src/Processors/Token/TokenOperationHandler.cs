using System;
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;

namespace Processor.Processors.Token
{
    /// <summary>
    /// Операции с токеном
    /// 
    /// Методы перенаправляют запрос в асинхронный обработчик,
    /// тот уже кидает в очередь события, которые обрабатываются в TokenBackground,
    /// где для них есть обработчики в Messaging
    /// </summary>
    internal class TokenOperationHandler : ProcessHandlerBase<MinimalInputUniversalObjectDto, object>
    {
        /// <summary>
        /// Every listed token method fails with NotSupportedException. The message names all four
        /// methods, not only the one that was called.
        /// </summary>
        public override Task<object> Handler(MinimalInputUniversalObjectDto input, AdditionalRequestParams additionalParams)
        {
            var msg = "Methods " + string.Join(", ", Methods) + " are not supported in this version of BelsaNia";
            throw new NotSupportedException(msg);
        }

        public override string[] Methods { get; } =
        {
            MethodNames.TokenSign,
            MethodNames.TokenSignAttach,
            MethodNames.TokenSignByHash,
            MethodNames.TokenDecrypt
        };
    }
}
