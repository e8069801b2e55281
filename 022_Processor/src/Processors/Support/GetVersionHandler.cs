/*
 * Answers the GetVersion method with IAgentVersionInfo.CurrentVersion wrapped in a completed task.
 * It ignores its input and makes no cancellation check.
 */
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Initialization.GetVersion;
using BelsaNia.Interfaces.SystemInfo;

namespace Processor.Processors.Support
{
    /// <summary>
    /// Получение версии интеграционной компоненты агента
    /// </summary>
    internal class GetVersionHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly global::BelsaNia.Interfaces.SystemInfo.IAgentVersionInfo _versionInfo;

        public override string[] Methods { get; } = { MethodNames.GetVersion };

        public GetVersionHandler(IAgentVersionInfo versionInfo)
        {
            _versionInfo = versionInfo;
        }

        #endregion
        /// <summary>
        /// The result is built synchronously, and unlike the CSP and recipient handlers there is no
        /// cancellation check before reading the version.
        /// </summary>
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams) =>
            Task.FromResult(new OutputDto { Version = _versionInfo.CurrentVersion });
    }
}
