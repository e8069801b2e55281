/*
 * Base for typed request handlers. Subclasses list their method names and implement Handler.
 * SupportPlatform declares every platform unless overridden, and ProcessorSupport uses it to
 * filter handlers.
 */
using Helpers.Business;
using Processor.Interfaces;
using System.Threading.Tasks;

namespace Processor.Processors;

internal abstract class ProcessHandlerBase<TInputDto, TOutputDto> : IProcessHandler<TInputDto, TOutputDto>, IProcessHandlerBase
    where TInputDto : class
    where TOutputDto : class
{
    public abstract string[] Methods { get; }
    
    public abstract Task<TOutputDto> Handler(TInputDto input, AdditionalRequestParams additionalParams);

    public virtual SupportPlatform SupportPlatform => SupportPlatform.All;
}
