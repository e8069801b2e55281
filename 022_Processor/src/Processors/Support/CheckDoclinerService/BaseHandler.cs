/*
 * Abstract base for the platform-specific CheckDoclinerService handlers; it fixes the served
 * method name and leaves Handler to each platform subclass.
 */
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.CheckDoclinerService;

namespace Processor.Processors.Support.CheckDoclinerService;

internal abstract class BaseHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    public override string[] Methods => new[] { MethodNames.CheckDoclinerService };

    public abstract override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams);
}
