/*
 * Restarts the agent by starting a fresh copy of its own executable and then asking the host to
 * stop. The UI connector and the application lock are switched in a fixed order, and on failure
 * each switch is undone before the exception is rethrown to the caller.
 */
using System;
using Helpers.Interfaces.Business;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.LifeTimeControlling;
using BelsaNia.Interfaces.SystemInfo;

namespace TA.Services.LifeTimeControlling
{
    public class RestartAgentService : IRestartAgentService
    {
        private readonly IApplicationLocker _applicationLocker;
        private readonly IHostApplicationLifetime _applicationLifeTime;
        private readonly IUiConnector _uiConnector;
        private readonly ILogger<RestartAgentService> _logger;
        private readonly IApplicationStarter _applicationStarter;
        private readonly IFolderInfo _folderInfo;

        public RestartAgentService(IApplicationLocker applicationLocker,
                                   IHostApplicationLifetime applicationLifeTime,
                                   IUiConnector uiConnector,
                                   ILogger<RestartAgentService> logger,
                                   IApplicationStarter applicationStarter,
                                   IFolderInfo folderInfo)
        {
            _applicationLocker = applicationLocker;
            _applicationLifeTime = applicationLifeTime;
            _uiConnector = uiConnector;
            _logger = logger;
            _applicationStarter = applicationStarter;
            _folderInfo = folderInfo;
        }

        public void RestartAgentNow()
        {
            try
            {
                _logger.LogInformation("Запрос на перезагрузку ТА");
                
                _uiConnector.OnStartRestartOperation();

                // The lock is released before the new process is started, so it is already free
                // when that process begins.
                _applicationLocker.UnLock();
                
                // No early-exit check is requested here, so a new instance that dies at once does
                // not reach the catch block.
                _applicationStarter.StartApplication(_folderInfo.ExecutablePath, false);
                
                _applicationLifeTime.StopApplication();
            }
            catch (Exception e)
            {
                // The rollback mirrors the steps above: the tray icon is restored and the lock is
                // taken again, leaving this instance as it was before the attempt.
                _uiConnector.OnExceptionWhenRestart();
                
                _applicationLocker.Lock();
                
                _logger.LogError(e, "Ошибка при попытке рестарта ТА.");
                
                throw;
            }
        }
    }
}
