/*
 * Decides whether an agent update should be fetched and, if so, runs it. On Windows it first
 * checks free disk space. It then asks the transport whether the server is up and which version it
 * offers, hands that version to the extract handler to download and unpack, and passes the result
 * to the files handler to refresh tracked files. Every failure path returns
 * UpdateDownloadInfo.FailedUpdateGenerator() instead of throwing, and network errors also notify
 * the user. The last successfully prepared version is kept in a field, so later calls on the same
 * instance compare against it rather than the running version.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Helpers.SystemInfo;
using Microsoft.Extensions.Logging;
using BelsaNia.Interfaces.SystemInfo;
using Updater.Interfaces;
using Updater.Internal.Interfaces;
using Updater.Internal.Models;

namespace Updater
{
    /// <inheritdoc />
    internal class UpdateDownloader : IUpdateDownloader
    {
        private readonly ITransport _transport;
        private readonly ILogger<UpdateDownloader> _logger;
        private readonly IAgentVersionInfo _agentVersionInfo;
        private readonly IUpdateExtractHandler _extractHandler;
        private readonly IUpdateFilesHandler _updateFilesHandler;
        private readonly IUpdaterConfig _updaterConfig;
        private readonly INotificationsProvider _notificationsProvider;
        private readonly IUpdatePossibilityChecker _checker;

        /// <summary>
        /// Version prepared by the last successful DownloadUpdateAsync call. While it is null,
        /// CheckUpdateCanBe compares against the running agent's version, so this instance does not
        /// download the same server version twice.
        /// </summary>
        private string _updateVersion;

        public UpdateDownloader(ITransport transport,
            ILogger<UpdateDownloader> logger,
            IAgentVersionInfo agentVersionInfo,
            IUpdateExtractHandler extractHandler,
            IUpdateFilesHandler updateFilesHandler,
            IUpdaterConfig updaterConfig,
            INotificationsProvider notificationsProvider,
            IUpdatePossibilityChecker checker)
        {
            _transport = transport;
            _logger = logger;
            _agentVersionInfo = agentVersionInfo;
            _extractHandler = extractHandler;
            _updateFilesHandler = updateFilesHandler;
            _updaterConfig = updaterConfig;
            _notificationsProvider = notificationsProvider;
            _checker = checker;
        }

        /// <inheritdoc />
        public async Task<IUpdateDownloadInfo> DownloadUpdateAsync()
        {
            try
            {
                // The disk check has its own try, so an exception from it is only logged and the
                // update still proceeds. Only a definite not-enough-space answer aborts.
                try
                {
                    if (OsTypeHelper.IsWindows())
                    {
                        const int minFreeSpaceForUpdate = 400;

                        var availabilityInfo = _checker.CheckDiskSpace(minFreeSpaceForUpdate);
                        if (!availabilityInfo.IsEnoughSpace)
                        {
                            _notificationsProvider.ShowErrorUpdateIfNoSpace(availabilityInfo.DiskName, minFreeSpaceForUpdate);
                            return UpdateDownloadInfo.FailedUpdateGenerator();
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.LogCritical(exception, "Ошибка при попытке проверки свободного места. Будем пробовать обновлять!");
                }

                // Exceptions from the server-availability call are not caught inside
                // CheckUpdateCanBe and reach the outer handlers. An HttpRequestException there
                // shows the network-error notification.
                var checkVersionResult = await CheckUpdateCanBe();

                if (!checkVersionResult.serverIsEnabled)
                {
                    _logger.LogInformation(
                        $"Сервера закрыты, обновление не возможно. Обновление отклонено и будет проверено максимум через [{_updaterConfig.CheckUpdatePeriod}]");
                    return UpdateDownloadInfo.FailedUpdateGenerator();
                }

                // versionIsNew is also false when the version query threw or returned empty. Those
                // cases are therefore logged here as identical versions with an empty version
                // string.
                if (!checkVersionResult.versionIsNew)
                {
                    _logger.LogInformation(
                        $"Версии идентичны: {checkVersionResult.taVersion}. Обновление отклонено и будет проверено максимум через [{_updaterConfig.CheckUpdatePeriod}]");
                    return UpdateDownloadInfo.FailedUpdateGenerator();
                }

                _logger.LogInformation("Доступна новая версия - " + checkVersionResult.taVersion +
                                       ", текущая версия - " + _agentVersionInfo.CurrentVersion);
                // The package must be extracted before the files handler reads from its directory.
                // _updateVersion is set only after both steps return without throwing.
                var extractUpdateInfo = await _extractHandler.InvokeAsync(checkVersionResult.taVersion);

                _updateFilesHandler.Invoke(extractUpdateInfo.PathToNewVersionDir, checkVersionResult.taVersion,
                    _agentVersionInfo.CurrentVersion);
                _updateVersion = checkVersionResult.taVersion;

                return new UpdateDownloadInfo
                {
                    DownloadSuccess = true,
                    ExtractUpdateInfo = extractUpdateInfo,
                    NewVersion = checkVersionResult.taVersion
                };
            }
            catch (HttpRequestException exception)
            {
                _logger.LogError(exception, "Ошибка при скачивании обновления, связанная с сетью");
                _notificationsProvider.ShowErrorUpdateNetwork();
                return UpdateDownloadInfo.FailedUpdateGenerator();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Общая ошибка при скачивании обновления");
                return UpdateDownloadInfo.FailedUpdateGenerator();
            }
        }

        private async Task<(bool serverIsEnabled, bool versionIsNew, string taVersion)> CheckUpdateCanBe()
        {
            var serverIsEnabled = await _transport.CheckServerIsEnabled();
            if (!serverIsEnabled)
                return (false, false, string.Empty);

            try
            {
                var taVersion = await _transport.GetVersionAsync();

                // The version counts as new when it is non-empty and differs ordinally from the
                // reference; this is not an ordering check. Server "1.4.0" against current "1.5.0"
                // gives true, while "1.5.0" against "1.5.0" gives false.
                return (true,
                    !string.IsNullOrEmpty(taVersion) &&
                    string.Compare(taVersion, _updateVersion ?? _agentVersionInfo.CurrentVersion, StringComparison.Ordinal) != 0,
                    taVersion);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "При попытке узнать версию произошла ошибка");

                return (true, false, string.Empty);
            }
        }
    }
}
