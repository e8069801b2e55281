/*
 * Starts and stops automatic import for each organization by pairing an entry in the import-params
 * adapter with a folder watcher on the organization's folder. The bulk start reads every
 * organization from the database in one scoped operation, starts each in turn and marks failed
 * ones as off. A normal stop removes the params, then the watcher, then drops the folder's files
 * from the files manager. A permanent stop also writes a problem status to the database and sends
 * the notification that matches the problem. All permanent stops run one at a time under a single
 * lock.
 */
using TA.OS.AutoImport.Abstractions.Interfaces;
using System;
using TA.Services.Interfaces.ServiceProviderAdapter;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Exceptions;
using TA.OS.AutoImport.Abstractions.Interfaces.Db;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Notifications;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;
using TA.OS.AutoImport.Abstractions.Models.DB;

namespace TA.OS.AutoImport
{
    /// <inheritdoc/>
    public class AutoImport : IAutoImport
    {
        /// <inheritdoc cref="IOSImportParamsAdapter"/>
        private readonly IOSImportParamsAdapter _osImportParamsAdapter;
        /// <inheritdoc cref="IFolderWatchersHandler"/>
        private readonly IFolderWatchersHandler _folderWatchersHandler;
        /// <inheritdoc cref="IServiceProviderAdapter"/>
        private readonly IServiceProviderAdapter _serviceProviderAdapter;
        /// <inheritdoc cref="ILogger{TCategoryName}"/>
        private readonly ILogger<AutoImport> _logger;
        /// <inheritdoc cref="IImportFilesManager" />
        private readonly IImportFilesManager _importFilesManager;
        /// <inheritdoc cref="INotificationsHandler" />
        private readonly INotificationsHandler _notificationsHandler;

        /// <summary>
        /// Блокировка доступа к потокам
        /// </summary>
        private readonly object _locker = new();

        /// <summary>
        /// Основной метод управления автоимпортом
        /// </summary>
        /// <param name="folderWatchersHandler"><inheritdoc cref="IFolderWatchersHandler"/></param>
        /// <param name="osImportParamsAdapter"><inheritdoc cref="IOSImportParamsAdapter"/></param>
        /// <param name="logger"><inheritdoc cref="ILogger{TCategoryName}"/></param>
        /// <param name="importFilesManager"><inheritdoc cref="IImportFilesManager" /></param>
        /// <param name="notificationsHandler"><inheritdoc cref="INotificationsHandler" /></param>
        /// <param name="serviceProviderAdapter"><inheritdoc cref="IServiceProviderAdapter"/></param>
        public AutoImport(IFolderWatchersHandler folderWatchersHandler,
            IOSImportParamsAdapter osImportParamsAdapter, ILogger<AutoImport> logger,
            IImportFilesManager importFilesManager, INotificationsHandler notificationsHandler,
            IServiceProviderAdapter serviceProviderAdapter)
        {
            _folderWatchersHandler = folderWatchersHandler;
            _osImportParamsAdapter = osImportParamsAdapter;
            _logger = logger;
            _importFilesManager = importFilesManager;
            _notificationsHandler = notificationsHandler;
            _serviceProviderAdapter = serviceProviderAdapter;
        }

        /// <summary>
        /// True as soon as the watchers handler holds at least one watcher, whichever organization
        /// it belongs to.
        /// </summary>
        public bool IsAutoImportActive => _folderWatchersHandler.ContainsAnyWatcher;

        /// <inheritdoc/>
        public void StartAllAutoImportForNormalOrg()
        {
            _logger.LogInformation("Запускаем автоимпорт для всех организаций которые найдем в БД");

            // The database adapter comes from a fresh scope, and the whole loop, including the
            // status updates below, runs inside that one scope.
            _serviceProviderAdapter.MakeScopeOperation<IAutoImportDbAdapter>(db =>
            {
                try
                {
                    var orgs = db.GetAllOrgData();

                    int withErrorsOrgsCount = 0;

                    foreach (var orgData in orgs)
                    {
                        bool hasError;
                        // Each organization has its own try, so an exception for one organization
                        // is counted and the loop goes on with the next.
                        try
                        {
                            var result = StartAutoImport(orgData);

                            // Only Error counts as a failure. A BadDirectory result has already
                            // been handled by the permanent stop inside StartAutoImport, so
                            // SetOffStatusToOrg is not called for it.
                            hasError = result == StartAutoImportResult.Error;
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex,
                                $"Не удалось запустить автоимпорт для организации [{orgData.OrgId}]. " +
                                $"Проставим статус отключенной!");

                            hasError = true;
                        }

                        if (hasError)
                        {
                            withErrorsOrgsCount++;

                            // Marks the organization as off through the same scoped adapter that
                            // read the list.
                            db.SetOffStatusToOrg(orgData.OrgId);
                        }
                    }

                    // For example, with 10 organizations and 3 errors, the log reports 10 tried, 7
                    // started and 3 failed. BadDirectory results are counted among the 7.
                    _logger.LogInformation($"Попытка запуска автоимпорта для организаций в количестве [{orgs.Count}]. " +
                                           $"Удалось запустить [{orgs.Count - withErrorsOrgsCount}]. " +
                                           $"Не удалось запустить для [{withErrorsOrgsCount}]");
                }
                catch (Exception ex)
                {
                    // Reached if the initial read fails or SetOffStatusToOrg throws. In the second
                    // case the remaining organizations are not processed.
                    _logger.LogCritical(ex, "Не удалось получить данные из БД или при их обработке возникла ошибка!");
                }
            });
        }

        /// <inheritdoc/>
        public StartAutoImportResult StartAutoImport(OrgData orgData)
        {
            try
            {
                _logger.LogInformation($"Начинаем добавлять данные об организации [{orgData}]");

                // The adapter reports the result as a bool. The watcher is added only when it
                // returns true, so a rejected organization gets no watcher from this method.
                var result = _osImportParamsAdapter.AddNewOrg(orgData);

                _logger.LogInformation(
                    $"Статус добавления организации с id [{orgData.OrgId}] [{result}]");

                if (result)
                {
                    _folderWatchersHandler.AddWatcher(orgData.PathToFolder);
                }

                // A false from AddNewOrg becomes Error, which makes the bulk start set the
                // organization off.
                return result ? StartAutoImportResult.Success : StartAutoImportResult.Error;
            }
            catch (BadDirectoryException ex)
            {
                // The log takes the id from the exception, while the stop below uses
                // orgData.OrgId.
                _logger.LogWarning(ex, $"Не добавили параметры в обработку ибо проблема с директорией для организации с id {ex.OrgId}");
                
                // Records the BadDirectory status, removes any params and watcher, and sends the
                // directory-access notification. If the database has no valid record for the
                // organization, it only logs and sends nothing.
                StopAutoImportForever(orgData.OrgId, AutoImportProblem.BadDirectory);
                
                return StartAutoImportResult.BadDirectory;
            }
        }

        /// <inheritdoc/>
        public void StopAllAutoImport()
        {
            try
            {
                var importParamsList = _osImportParamsAdapter.GetParams;

                foreach (var param in importParamsList)
                {
                    // Each entry goes through the private overload, which removes params, watcher
                    // and tracked files.
                    StopAutoImport(param);
                }
            }
            catch (FailedToFoundImportParamsException)
            {
                // The adapter throws this exception when it holds no params at all; that case is
                // treated as nothing to stop.
                _logger.LogWarning("Параметров для остановки нет!");
            }
        }

        /// <inheritdoc/>
        public void StopAutoImport(Guid orgId)
        {
            try
            {
                var orgParams = _osImportParamsAdapter.GetParam(orgId);
                // A missing organization can show up either as null here or as the exception
                // caught below. Both cases only log.
                if (orgParams == null)
                {
                    _logger.LogWarning($"Не возможно удалить данные об организации с id [{orgId}] ибо их нет(");

                    return;
                }

                StopAutoImport(orgParams);
            }
            catch (FailedToFoundImportParamsException)
            {
                _logger.LogWarning($"Параметров для остановки по организации [{orgId}] нет!");
            }
        }

        /// <inheritdoc/>
        public void StopAutoImportForever(Guid orgId, AutoImportProblem problem)
        {
            // The lock covers the database update, the stop and the notification, so two permanent
            // stops never interleave.
            lock (_locker)
            {
                // The status is written inside its own database scope. The lambda returns null
                // when there is no valid record, so no status is written in that case.
                var orgData = _serviceProviderAdapter.MakeScopeOperation<IAutoImportDbAdapter, OrgData>(db =>
                {
                    var orgDataResult = db.GetValidOrgData(orgId);

                    if (orgDataResult == null)
                    {
                        return null;
                    }

                    SetProblemStatus(orgId, problem, db);

                    return orgDataResult;
                });

                // A null result means the organization was not found as valid. No stop and no
                // notification follow.
                if (orgData == null)
                {
                    _logger.LogInformation(
                        $"Автоимпорт уже был остановлен для организации с id: [{orgId}] или такой организации не найдено!");

                    return;
                }

                // Goes through the Guid overload, which looks the params up again and tolerates
                // their absence.
                StopAutoImport(orgId);

                // The notification is sent only after the status is saved and import is stopped.
                InvokeNotification(orgData, problem);
            }
        }

        /// <summary>
        /// Установить статус организации или её токена
        /// </summary>
        /// <param name="orgId"><inheritdoc cref="OrgData.OrgId"/></param>
        /// <param name="problem"><inheritdoc cref="AutoImportProblem"/></param>
        /// <param name="autoImportDbAdapter"><inheritdoc cref="IAutoImportDbAdapter"/></param>
        private void SetProblemStatus(Guid orgId, AutoImportProblem problem, IAutoImportDbAdapter autoImportDbAdapter)
        {
            // Only BadDirectory and TokenExpired are mapped. Any other value throws inside the
            // database scope, before anything is stopped.
            switch (problem)
            {
                case AutoImportProblem.BadDirectory:
                    autoImportDbAdapter.SetBadDirectoryStatus(orgId);
                    break;
                case AutoImportProblem.TokenExpired:
                    autoImportDbAdapter.SetExpiredStatusToOrgToken(orgId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(problem), problem, null);
            }
        }

        /// <summary>
        /// Провести оповещение об остановки автоимпорта
        /// </summary>
        /// <param name="data"><inheritdoc cref="OrgData"/></param>
        /// <param name="problem"><inheritdoc cref="AutoImportProblem"/></param>
        private void InvokeNotification(OrgData data, AutoImportProblem problem)
        {
            // Uses the same two cases as SetProblemStatus. BadDirectory sends a directory-access
            // notice and TokenExpired asks for re-authorization.
            switch (problem)
            {
                case AutoImportProblem.BadDirectory:
                    _notificationsHandler.HandleDirAccessNotification(data);
                    break;
                case AutoImportProblem.TokenExpired:
                    _notificationsHandler.HandleReAuthNotification(data);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(problem), problem, null);
            }
        }

        /// <summary>
        /// Удалить доступ и информацию для работы с организацией
        /// </summary>
        /// <param name="importParam"><inheritdoc cref="IOSImportParams"/></param>
        private void StopAutoImport(IOSImportParams importParam)
        {
            // The params are removed first, then the watcher on the folder. Files tracked for that
            // folder are cleared from the files manager last.
            _osImportParamsAdapter.RemoveOrg(importParam.OrgId);

            _folderWatchersHandler.RemoveWatcher(importParam.PathToFolder);

            _logger.LogInformation(
                $"Остановили автоимпорт для организации с id [{importParam.OrgId}] и путем [{importParam.PathToFolder}]");

            _importFilesManager.RemoveFilesFromOperated(importParam.PathToFolder);
        }
    }
}
