/*
 * Base class for the TryLaunchAsAdmin method on each platform. It holds a logger and the
 * single-instance lock for subclasses. The default Handler answers with a failure that names the
 * current SupportPlatform. The two FastResult overloads log a message and wrap it in a completed
 * OutputDto, one with an exception and one without.
 */
using System;
using System.Threading.Tasks;
using Helpers.Interfaces.Business;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.TryLaunchAsAdmin;

namespace Processor.Processors.Support.TryLaunchAsAdmin
{
    internal abstract class TryLaunchAsAdminHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        protected readonly ILogger _logger;
        protected readonly IApplicationLocker _onlyOneApplication;

        protected TryLaunchAsAdminHandler(ILogger<TryLaunchAsAdminHandler> logger, IApplicationLocker onlyOneApplication)
        {
            _logger = logger;
            _onlyOneApplication = onlyOneApplication;
        }

        public override string[] Methods => new[] { MethodNames.TryLaunchAsAdmin };

        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            var msg = $"Handler not implemented for the following platform(s): {this.SupportPlatform}";
            _logger.LogError(msg);
            // FastResult logs the message again, at Information level, and returns Success false,
            // its default.
            return this.FastResult(msg, logLevel: LogLevel.Information);
        }

        protected Task<OutputDto> FastResult(string msg, bool success = false, LogLevel logLevel = LogLevel.Information)
        {
            _logger.Log(logLevel, msg);
            return Task.FromResult(new OutputDto { Success = success, Reason = msg });
        }

        protected Task<OutputDto> FastResult(Exception ex, string msg, LogLevel logLevel = LogLevel.Error)
        {
            _logger.Log(logLevel, ex, msg);
            // Success is always false in this overload. Only the message reaches the Reason field,
            // not the exception.
            return Task.FromResult(new OutputDto { Success = false, Reason = msg });
        }
    }
}
