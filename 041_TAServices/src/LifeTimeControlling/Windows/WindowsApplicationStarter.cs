/*
 * Starts an executable on Windows with Process.Start, quoting the path and joining the arguments
 * with spaces, and optionally checks that the new process outlives its first 100 ms.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace TA.Services.LifeTimeControlling.Windows
{
    public class WindowsApplicationStarter : BaseApplicationStarter
    {
        private readonly ILogger<WindowsApplicationStarter> _logger;

        public WindowsApplicationStarter(ILogger<WindowsApplicationStarter> logger)
        {
            _logger = logger;
        }

        protected override void StartApp(string execPath, string[] args, bool needCheckProcess = false)
        {
            var argsString = string.Empty;
            
            if (args != null) 
            {
                argsString = string.Join(" ", args); 
            }

            // The quotes keep a path that contains spaces as one file name, for example C:\Program
            // Files\app.exe.
            var validatedPath = "\"" + execPath + "\"";
            _logger.LogInformation($"Начало запуска нового приложения после запроса!");
            _logger.LogInformation("Запуск процесса: " + validatedPath + " " + argsString);
            var proc = Process.Start(validatedPath, argsString);

            if (needCheckProcess)
            {
                CheckProcess(proc);
            }
        }
    }
}
