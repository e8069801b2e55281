/*
 * Linux version of the TestMethod diagnostic. The browser and trusted-domain probes return fixed
 * texts. The CSP probe runs the csptest tool twice through TerminalAdapter, first enumerating key
 * containers and then the default providers. A non-zero exit code from either run is logged with
 * its output and reported as ServiceError, an exception becomes IntServiceCheckError, and two runs
 * that exit with 0 give Ok.
 */
using System;
using Helpers.Business;
using Helpers.UnixTerminal;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.Support;
using Processor.Processors.Support.TestMethod.Models;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Support.TestMethod
{
    internal class LinuxHandler : BaseHandler
    {
        private readonly ILogger<LinuxHandler> _logger;
        public LinuxHandler(
            ILoggerFactory loggerFactory,
            IIxdeTro ixdeTro,
            IDoclinerStatus dcExistStatus,
            ICryptoProInfoAdapter cryptoProInfoAdapter,
            IDataCollector dataCollector) : base(loggerFactory.CreateLogger<BaseHandler>(), ixdeTro, dcExistStatus, cryptoProInfoAdapter, dataCollector)
        {
            // The base class logs under the BaseHandler category, while the warnings and errors of
            // this class go under LinuxHandler.
            _logger = loggerFactory.CreateLogger<LinuxHandler>();
        }

        protected override string DetectIeVersion()
        {
            return "IE нет";
        }

        protected override string TrustJalmevoDomain()
        {
            return "Понятия доверенный домен нет";
        }

        /// <summary>
        /// A fixed absolute path to the amd64 build of csptest. If the tool is not at this
        /// location, the check does not report Ok.
        /// </summary>
        private const string CspTestPath = "/opt/cprocsp/bin/amd64/csptest";

        protected override CheckCpResult CheckCp()
        {
            try
            {
                // The first non-zero exit ends the check, so the provider enumeration runs only
                // when the container enumeration exits with 0.
                var terminalTestCryptoAccess = TerminalAdapter.GetCommandResultTrimmed(
                    $@"{CspTestPath} -keyset -enum_cont -fqcn -verifyc");
                if (terminalTestCryptoAccess.ExitCode != 0)
                {
                    _logger.LogWarning($"Ошибка при проверке стандартных провайдеров [{terminalTestCryptoAccess.ExitCode}]. " +
                                       $"Текст ошибки при этом [{terminalTestCryptoAccess.StdErr}] и стандартный вывод [{terminalTestCryptoAccess.StdOut}]");
                    return new CheckCpResult { CheckCpCode = CheckCpStatus.ServiceError };
                }

                var terminalTestStdProvider = TerminalAdapter.GetCommandResultTrimmed(
                    $@"{CspTestPath} -defprov -enum");
                if (terminalTestStdProvider.ExitCode != 0)
                {
                    _logger.LogWarning($"Ошибка при проверке стандартных провайдеров [{terminalTestStdProvider.ExitCode}]. " +
                                       $"Текст ошибки при этом [{terminalTestStdProvider.StdErr}] и стандартный вывод [{terminalTestStdProvider.StdOut}]");
                    return new CheckCpResult { CheckCpCode = CheckCpStatus.ServiceError };
                }

                return new CheckCpResult { CheckCpCode = CheckCpStatus.Ok };
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при проверке службы Крипто-Про!");
                return new CheckCpResult { CheckCpCode = CheckCpStatus.IntServiceCheckError };
            }
        }

        public override SupportPlatform SupportPlatform => SupportPlatform.Linux;
    }
}
