/*
 * Linux variant of TryLaunchAsAdmin that adds no behaviour of its own. Requests get the
 * not-implemented failure reply of the base handler, which names the Linux platform.
 */
using Helpers.Business;
using Helpers.Interfaces.Business;
using Microsoft.Extensions.Logging;

namespace Processor.Processors.Support.TryLaunchAsAdmin
{
    internal class LinuxHandler : TryLaunchAsAdminHandler
    {
        public override SupportPlatform SupportPlatform => SupportPlatform.Linux;

        public LinuxHandler(ILogger<LinuxHandler> logger, IApplicationLocker onlyOneApplication) : base(logger, onlyOneApplication)
        {
        }
    }
}
