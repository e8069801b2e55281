/*
 * Answers the GetExtVersion method with the agent version string from
 * IAgentVersionInfo.CurrentVersion. The input DTO and the request parameters are not read.
 */
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Initialization.GetExtVersion;
using BelsaNia.Interfaces.SystemInfo;

namespace Processor.Processors.Support
{
    /// <summary>
    /// Получение версии агента
    /// </summary>
    internal class GetExtVersionHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly IAgentVersionInfo _agentVersionInfo;

        public GetExtVersionHandler(IAgentVersionInfo agentVersionInfo)
        {
            _agentVersionInfo = agentVersionInfo;
        }

        #endregion

        public override string[] Methods => new[] { MethodNames.GetExtVersion };
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // No cancellation check is made here. The version is read synchronously and returned
            // as an already completed task.
            return await Task.FromResult(new OutputDto
            {
                Result = _agentVersionInfo.CurrentVersion
            });
        }
    }
}
