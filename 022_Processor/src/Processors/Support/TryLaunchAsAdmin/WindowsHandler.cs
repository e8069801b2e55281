/*
 * Windows version of TryLaunchAsAdmin. When the process is not already elevated, it restarts its
 * own executable through the shell's runas verb and stops the current host. The single-instance
 * lock is released before the launch and taken back if launching fails. A successful launch
 * answers success, while failures become unsuccessful replies, with a Win32Exception reported by
 * its native error code.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Helpers.Business;
using Helpers.Interfaces.Business;
using Helpers.SystemInfo.Windows;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Support.TryLaunchAsAdmin;

namespace Processor.Processors.Support.TryLaunchAsAdmin
{
    internal class WindowsHandler : TryLaunchAsAdminHandler
    {
        private readonly IHostApplicationLifetime _hostApplicationLifetime;

        public WindowsHandler(ILogger<WindowsHandler> logger, IApplicationLocker onlyOneApplication, IHostApplicationLifetime hostApplicationLifetime) : base(logger, onlyOneApplication)
        {
            _hostApplicationLifetime = hostApplicationLifetime;
        }

        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Try check if we are already admin
            if (!LiteVersion.IsAdmin())
            {
                return GetElevationResult();
            }
            else
            {
                return FastResult("Already running as an elevated process", true);
            }
        }

        public override SupportPlatform SupportPlatform => SupportPlatform.Windows;

        private static ProcessStartInfo GetProcessStartInfo()
        {
            // MainModule can be null. The exception thrown in that case passes through the catch
            // in StartElevatedProcess and is reported as "No elevation occurred".
            var pm = Process.GetCurrentProcess().MainModule;
            if (pm == null) throw new Exception("Cannot determine main module filename");

            return new ProcessStartInfo(pm.FileName)
            {
                UseShellExecute = true,
                Verb = "runas"
            };
        }

        private void StartElevatedProcess()
        {
            //Need to release the lock or the second process will fail to start
            _logger.LogTrace("Releasing one app instance lock");
            _onlyOneApplication.UnLock();

            try
            {
                var newProcessStartInfo = GetProcessStartInfo();
                _logger.LogInformation($"Starting elevated process '{newProcessStartInfo.FileName}'");
                using var newProcess = Process.Start(newProcessStartInfo);
                // A null result is turned into an exception so that the catch below takes the lock
                // back, just as for any other launch failure.
                if (newProcess == null) throw new Exception("Start process failed");
                _logger.LogInformation("Elevated process started. Closing current app instance");
                //Start went well and we have a new process running elevated. 
                //So we can close this process, hopefully to be replaced by an elevated process
                _hostApplicationLifetime.StopApplication();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Ошибка при попытке запустить из под админа!");
                //One app instance lock recapture if the second process failed to start
                if (!_onlyOneApplication.Lock())
                {
                    _logger.LogWarning("Failed to get ownership of the lock");
                }
                else
                {
                    _logger.LogTrace("One app instance lock recaptured");
                }

                // Rethrows after the lock is restored, so GetElevationResult can turn the error
                // into a failure reply.
                throw;
            }
        }

        private async Task<OutputDto> GetElevationResult()
        {
            try
            {
                StartElevatedProcess();
                // StopApplication only requests shutdown, so the success reply is still built and
                // returned.
                return await FastResult("Elevation successful", true);
            }
            catch (Win32Exception ex)
            {
                // Process.Start throws a Win32Exception when the user declines the elevation
                // prompt, and this case gets its own message with the native error code.
                return await FastResult(ex, $"Win32Exception (code {ex.NativeErrorCode}): {ex.Message}");
            }
            catch (Exception exception)
            {
                return await FastResult(exception, "No elevation occurred");
            }
        }
    }
}
