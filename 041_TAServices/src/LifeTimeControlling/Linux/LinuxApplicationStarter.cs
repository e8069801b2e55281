/*
 * Launches an executable on Linux by first marking it executable with chmod and then running it
 * through bash -c, optionally checking that the bash process survives its first 100 ms.
 */
using System;
using Helpers.ProcessSup;
using Microsoft.Extensions.Logging;

namespace TA.Services.LifeTimeControlling.Linux
{
    public class LinuxApplicationStarter : BaseApplicationStarter
    {
        private readonly ILogger<LinuxApplicationStarter> _logger;

        public LinuxApplicationStarter(ILogger<LinuxApplicationStarter> logger)
        {
            _logger = logger;
        }

        protected override void StartApp(string execPath, string[] args, bool needCheckProcess)
        {
            // Builds the command line from the trimmed path, a space and the arguments joined by
            // spaces. For example, "/opt/app/run" with ["-a", "1"] gives "/opt/app/run -a 1"; with
            // null args a trailing space remains.
            var argsString = execPath.TrimEnd() + " ";
            if (args != null)
            {
                argsString += string.Join(" ", args);
            }

            _logger.LogInformation($"Начало запуска нового приложения после запроса!");
            _logger.LogInformation("Запуск приложения: " + argsString);

            _logger.LogInformation($"Запуск команды chmod");
            using var chmod = ProcessRunner.CreateProcessFor("chmod", $"+x {execPath}");
            chmod.Start();
            // bash runs the launcher at once, so chmod must have ended first.
            chmod.WaitForExit();
            _logger.LogInformation($"Окончание работы chmod");
            
            _logger.LogInformation($"Запуск нового ТА через bash");
            
            using var proc = ProcessRunner.CreateProcessFor("bash", $"-c \"{argsString}\"");
            proc.Start();
            
            _logger.LogInformation($"Процесс bash создан");

            // The check runs on the bash process, not on the program bash was asked to run.
            if (needCheckProcess)
            {
                CheckProcess(proc);
            }
        }
    }
}
