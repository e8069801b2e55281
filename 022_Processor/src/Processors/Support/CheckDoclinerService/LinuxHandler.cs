/*
 * Answers the service check on Linux with a fixed result and no system inspection: the service is
 * reported as not installed and not run by anyone, and the process as not elevated.
 */
using System.Threading.Tasks;
using Helpers.Business;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Support.CheckDoclinerService;

namespace Processor.Processors.Support.CheckDoclinerService;

internal class LinuxHandler : BaseHandler
{
    public override SupportPlatform SupportPlatform => SupportPlatform.Linux;

    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        // no dc linux
        var result = new OutputDto
        {
            ServiceInstalled = false,
            WorkedBy = null,
            IsElevated = false
        };
        return Task.FromResult(result);
    }
}
