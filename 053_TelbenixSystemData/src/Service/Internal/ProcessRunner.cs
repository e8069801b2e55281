using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.InternalAbstractions.Models;

namespace Telbenix.SystemData.Service.Internal
{
    /// <summary>
    /// Запускает процесс, читает его вывод; без WaitUntilEndNoTime ждёт не дольше MaxWaitTime
    /// </summary>
    public class ProcessRunner : IProcessRunner
    {
        private static readonly TimeSpan MaxWaitTime = TimeSpan.FromSeconds(30);

        private readonly ILogger<ProcessRunner> _logger;

        public ProcessRunner(ILogger<ProcessRunner> logger)
        {
            _logger = logger;
        }

        public ProcessResultInfo RunProcess(ProcessRunArgs processRunArgs)
        {
            var redirect = !processRunArgs.RunAsAdmin;
            var startInfo = new ProcessStartInfo(processRunArgs.Name, processRunArgs.Arguments ?? string.Empty)
            {
                UseShellExecute = !redirect,
                Verb = redirect ? string.Empty : "runas",
                CreateNoWindow = true,
                RedirectStandardOutput = redirect,
                RedirectStandardError = redirect,
                StandardOutputEncoding = redirect ? processRunArgs.StandardOutputEncoding : null
            };

            _logger.LogTrace($"Запуск процесса [{processRunArgs.Name} {processRunArgs.Arguments}]");
            using var process = Process.Start(startInfo)!;
            var outputTask = redirect ? process.StandardOutput.ReadToEndAsync() : Task.FromResult(string.Empty);
            var errorTask = redirect ? process.StandardError.ReadToEndAsync() : Task.FromResult(string.Empty);

            var ended = processRunArgs.WaitUntilEndNoTime
                ? WaitForEnd(process)
                : process.WaitForExit(MaxWaitTime);
            if (!ended)
            {
                _logger.LogWarning($"Процесс [{processRunArgs.Name}] не завершился за {MaxWaitTime}, завершаем его");
                process.Kill(true);
                process.WaitForExit();
            }

            return new ProcessResultInfo
            {
                IsProcessEndWork = ended,
                ExitCode = ended ? process.ExitCode : null,
                Output = outputTask.Result.TrimEnd('\r', '\n'),
                ErrorOutput = errorTask.Result
            };
        }

        private static bool WaitForEnd(Process process)
        {
            process.WaitForExit();
            return true;
        }
    }
}
