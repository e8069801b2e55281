/*
 * Manages organisations registered for automatic import: it stores each organisation, its tokens
 * and its import folder as three linked database records, and keeps the import engine in step with
 * them. Public methods validate input, write through the database worker, then start or stop the
 * engine for the affected organisation id. Reads go through one joined query that pairs every
 * organisation with its auth record and its settings record, so lookups, bulk changes and output
 * conversion all share the same combined shape. Errors in most public methods are logged and
 * rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Services;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Models.DB;
using TA.OS.AutoImport.Helpers;
using TA.SW.Abstractions.Exceptions.AutoImport;
using TA.SW.Abstractions.Exceptions.Base;
using TA.SW.Abstractions.Models.AutoImport;
using TA.SW.Abstractions.Services.AutoImport;
using TA.SW.Services.Models.AutoImport;
using Helpers.Interfaces;
using Microsoft.Extensions.Logging;

namespace TA.SW.Services.Impls.AutoImport
{
    /// <summary>
    /// Carries no state of its own beyond the injected services, so every call reads current data
    /// from the database worker.
    /// </summary>
    public class AutoImportService : IAutoImportService
    {
        private readonly ILogger<AutoImportService> _logger;
        private readonly IDbWorker _dbWorker;
        private readonly IFileSystemAssistant _fileSystemAssistant;
        private readonly IDirectoryPreparer _directoryPreparer;
        /// <summary>
        /// Import engine keyed by organisation id; StartAutoImport and StopAutoImport are called
        /// after database changes so the engine reflects what was saved.
        /// </summary>
        private readonly TA.OS.AutoImport.Abstractions.Interfaces.IAutoImport _autoImport;

        public AutoImportService(
            ILogger<AutoImportService> logger,
            IDbWorker dbWorker,
            IFileSystemAssistant fileSystemAssistant,
            IDirectoryPreparer directoryPreparer,
            TA.OS.AutoImport.Abstractions.Interfaces.IAutoImport autoImport)
        {
            _logger = logger;
            _dbWorker = dbWorker;
            _fileSystemAssistant = fileSystemAssistant;
            _directoryPreparer = directoryPreparer;
            _autoImport = autoImport;
        }

        /// <inheritdoc />
        public IEnumerable<OutputOrg> GetAllOrgs(string searchString)
        {
            // The catch only logs and rethrows, so callers see the original exception type.
            try
            {
                _logger.LogInformation("Начинаем получение всех организаций");

                // A null search string selects every organisation; any other value goes to the
                // repository's own search method.
                var orgInfos = GetOrgInfos(searchString);

                _logger.LogInformation("Организации успешно получены");

                // Select is lazy, so the conversion runs when the caller enumerates the result.
                return orgInfos.Select(q => ConvertToOutputOrg(q)).AsEnumerable();


            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при получении всех организаций");
                throw;
            }
        }

        /// <inheritdoc />
        public OutputOrg AddOrg(InputOrg org)
        {
            try
            {
                _logger.LogInformation("Начинаем добавление организации");

                // Runs before any insert, so a folder that cannot be created, is not writable or
                // is already taken stops the add with nothing written.
                CheckSelectedDirectory(org.DirectoryPath);

                _logger.LogInformation("Пытаемся добавить организацию в БД");

                // The same id is used as the key of the organisation and as OrgId in the auth and
                // settings records, which is what the joins in GetOrgInfos match on.
                var id = Guid.NewGuid();
                var time = DateTime.Now;
                var isEnabled = true;
                // Marked expired when the refresh token deadline is already past the local time;
                // for example a deadline an hour ago gives true, and such an organisation is later
                // skipped by ChangeOrgAutoImportState.
                var isExpired = org.OrgAuthData.RefreshTokenExpTime < time;

                // SearchString joins the lower-cased INN and name with a pipe, so INN 7701 and
                // name ABC give "7701|abc".
                var dbOrg = new Org
                {
                    Id = id,
                    OsAbonentId = org.OrgAuthData.AbonentId,
                    Inn = org.OrgAuthData.Inn,
                    ShortName = org.OrgAuthData.Name,
                    DateOfAdd = time,
                    SearchString = org.OrgAuthData.Inn.ToLower() + "|" + org.OrgAuthData.Name.ToLower()
                };
                // The three inserts are committed together by the single Save below.
                _dbWorker.OrgRepository.Insert(dbOrg);

                var dbAuthInfo = new OrgAuthInfo
                {
                    Id = Guid.NewGuid(),
                    OrgId = id,
                    AccessToken = org.OrgAuthData.AccessToken,
                    RefreshToken = org.OrgAuthData.RefreshToken,
                    AccessTokenExpTime = org.OrgAuthData.AccessTokenExpTime,
                    RefreshTokenExpTime = org.OrgAuthData.RefreshTokenExpTime,
                    IsExpired = isExpired
                };
                _dbWorker.OrgAuthInfoRepository.Insert(dbAuthInfo);

                var settings = new AutoImportSettings
                {
                    Id = Guid.NewGuid(),
                    OrgId = id,
                    IsEnabled = isEnabled,
                    DirectoryPath = org.DirectoryPath,
                    DateOfAdd = time
                };
                _dbWorker.AutoImportSettingsRepository.Insert(settings);

                // Must come before StartAutoImport so the engine is only started for an
                // organisation that is already stored.
                _dbWorker.Save();

                _logger.LogInformation("Организация успешно добавлена в бд");

                _logger.LogInformation(
                    $"Добавим организацию [{id}] для автоимпорта");

                // isEnabled is always true here, so StartAutoImport always reaches the engine for
                // a new organisation.
                StartAutoImport(dbOrg, dbAuthInfo, settings);

                return ConvertToOutputOrg(dbOrg, dbAuthInfo, settings);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при добавлении организации");
                throw;
            }
        }

        /// <inheritdoc />
        public IEnumerable<OutputOrg> ChangeAllOrgsAutoImportState(string searchString, bool isEnabled)
        {
            try
            {
                _logger.LogInformation("Начинаем изменение состояние автоимпорта для всех организаций");

                _logger.LogInformation("Ищем организации для изменения");

                // Materialised once so the same OrgInfo objects are both changed and returned.
                var orgs = GetOrgInfos(searchString).ToArray();

                // An empty match returns an empty array instead of throwing.
                if (!orgs.Any())
                {
                    _logger.LogInformation("Организации для изменения состояния не найдены");
                    return Array.Empty<OutputOrg>();
                }

                _logger.LogInformation("Изменяем состояния автоимпорта полученных организаций");

                // Each organisation is handled in turn; one that is expired or has a bad folder is
                // left as it was without stopping the loop.
                foreach (var orgInfo in orgs)
                    ChangeOrgAutoImportState(orgInfo, isEnabled);

                _logger.LogInformation("Состояния автоимпорта для всех найденных организаций успешно изменены");

                // Built from the already changed objects, so the output shows the new IsEnabled
                // for those that were switched and the old value for those that were skipped.
                return orgs.Select(ConvertToOutputOrg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при изменении состояния автоимпорта для всех выбранных организаций");
                throw;
            }
        }

        /// <inheritdoc />
        public OutputOrg ChangeOrgAutoImportState(Guid orgId, bool isEnabled)
        {
            try
            {
                _logger.LogInformation(
                    $"Начинаем изменение состояние автоимпорта для организации [{orgId}]");

                _logger.LogInformation("Ищем организацию для изменения");

                // Only organisations that have both an auth record and a settings record are
                // found, because the lookup uses the inner joins of GetOrgInfos.
                var orgInfo = GetOrgInfoById(orgId);
                if (orgInfo == null)
                    throw new OrgNotFoundException("Организация не найдена", orgId);

                // The returned state may be unchanged when the organisation is expired or its
                // folder is marked bad.
                ChangeOrgAutoImportState(orgInfo, isEnabled);

                return ConvertToOutputOrg(orgInfo);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при изменении состояния автоимпорта для организации");
                throw;
            }
        }

        /// <inheritdoc />
        public OutputOrg ChangeOrgDirectory(Guid orgId, string dirPath)
        {
            try
            {
                _logger.LogInformation(
                    $"Начинаем изменение директории для организации [{orgId}]");

                var orgInfo = GetOrgInfoById(orgId);
                if (orgInfo == null)
                    throw new OrgNotFoundException("Организация не найдена", orgId);

                // The organisation is looked up first, so an unknown id fails before the folder is
                // created or checked.
                CheckSelectedDirectory(dirPath);

                _logger.LogInformation("Изменяем путь к директории организации");

                // Setting a new path also clears the bad-folder mark, so the organisation is no
                // longer skipped when its state is changed.
                orgInfo.AutoImportSettings.DirectoryPath = dirPath;
                orgInfo.AutoImportSettings.IsDirectoryBad = false;
                _dbWorker.AutoImportSettingsRepository.Save();

                _logger.LogInformation(
                    $"Директория организации [{orgId}] успешно изменена в БД. Новая директория: [{dirPath}]");
                _logger.LogInformation("Обновим директорию в системе автоимпорта");

                // The engine entry is stopped and then started again so it picks up the new folder
                // path.
                _autoImport.StopAutoImport(orgId);

                // AddOrgToAutoImport does not check IsEnabled, so a disabled organisation is also
                // passed to the engine, with IsEnabled false in its data.
                var result = AddOrgToAutoImport(orgInfo);

                _logger.LogInformation($"Статус удаления и добавления организации с id [{orgId}] - [{result}]");

                return ConvertToOutputOrg(orgInfo);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при изменении директории для организации");
                throw;
            }

        }

        /// <inheritdoc />
        public void DeleteOrgById(Guid orgId)
        {
            try
            {
                _logger.LogInformation($"Начинаем удаление организации [{orgId}] из списка настроенных");

                _logger.LogInformation("Пытаемся найти необходимую организацию");
                // Find looks up by primary key, which is the service's own organisation id rather
                // than the abonent id.
                var org = _dbWorker.OrgRepository.Find(orgId);

                if (org == null)
                    throw new OrgNotFoundException("Организация не найдена", orgId);

                _logger.LogInformation("Пытаемся удалить организацию");

                // Only the organisation record is deleted here.
                _dbWorker.OrgRepository.Delete(org);
                _dbWorker.OrgRepository.Save();

                _logger.LogInformation($"Организация [{orgId}] успешно удалена");

                // Stopped after the delete is saved, so a failed save leaves the engine running.
                _autoImport.StopAutoImport(orgId);
                _logger.LogInformation($"Остановили автоимпорт для организации [{orgId}]");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Ошибка при удалении организации");
                throw;
            }
        }

        /// <inheritdoc />
        public CheckDirectoryResult CheckDirectory(string directoryPath)
        {
            // The preparer reports whether the folder already existed, was created, was refused or
            // had a bad path; each outcome is handled below.
            var result = _directoryPreparer.PrepareDirectory(directoryPath);

            switch (result)
            {
                // Both successful outcomes fall through to the same in-use check.
                case DirectoryPreparationResult.Exist:
                case DirectoryPreparationResult.Created:
                    // A folder already stored in any settings record is refused.
                    var isInUse = IsDirectoryInUseByOtherOrgs(directoryPath);
                    if (isInUse)
                        throw new DirectoryAlreadyInUseException("Директория уже используется в другой организации!");
                    
                    // IsCreated is true only for the Created outcome, so a folder that already
                    // existed reports false.
                    var outputResult = new CheckDirectoryResult
                    {
                        FullDirectoryPath = directoryPath,
                        IsCreated = result == DirectoryPreparationResult.Created
                    };
                    return outputResult;
                // Access and path problems become separate exception types so callers can tell
                // them apart.
                case DirectoryPreparationResult.AccessDenied:
                    throw new UnauthorizedDirectoryPathException(
                        $"К директории [{directoryPath}] нет доступа для работы! Подробности в логах!");
                case DirectoryPreparationResult.InvalidPath:
                    throw new InvalidDirectoryPathException(
                        $"У директории [{directoryPath}] не корректный путь. Подробнее в логах!");
                // Any outcome not listed above is reported as out of range.
                default:
                    throw new ArgumentOutOfRangeException($"Не описанное поведение для статуса [{result}] при проверке директори!");
            }
        }

        /// <inheritdoc />
        public OrgExistStatus CheckOrgExist(Guid osOrgId)
        {
            // Matches on OsAbonentId, the identifier from the external auth data, not on the
            // internal organisation id.
            var result = new OrgExistStatus
            {
                Exist = _dbWorker.OrgRepository.All().Any(q => q.OsAbonentId == osOrgId)
            };

            return result;
        }
        
        /// <summary>
        /// Stores fresh tokens for an existing organisation, refreshes its name and restarts
        /// import. It has no try/catch, so exceptions reach the caller without being logged here.
        /// </summary>
        public OutputOrg MakeReAuthOrg(Guid orgId, AuthData authData)
        {
            _logger.LogInformation($"Начинаем обновление авторизационных данных для организации с id [{orgId}]");
            
            _logger.LogInformation($"Остановим автоимпорт для организации если он есть!");
            // The stop comes before every check, so if a check below throws, import for this id
            // stays stopped.
            _autoImport.StopAutoImport(orgId);

            var org = _dbWorker.OrgRepository.FirstOrDefault(q => q.Id == orgId);
            if (org == null)
                throw new OrgNotFoundException($"По переданному идентификатору не найдено организации [{orgId}]", orgId);

            // The new tokens must belong to the same abonent that was saved for this organisation.
            if (org.OsAbonentId != authData.AbonentId)
                throw new WrongOrgException(
                    $"Идентификатор организации [{orgId}] не соответствует идентификатору абонента [{authData.AbonentId}]!");

            var autoImportSettings =
                _dbWorker.AutoImportSettingsRepository.FirstOrDefault(q => q.OrgId == orgId);
            // The settings record is required because it holds the folder that StartAutoImport
            // needs.
            if (autoImportSettings == null) throw new Exception("Параметры автоимпорта не найдены для организации!");
            
            // Compared with UTC time; a deadline in the past marks the record expired.
            var isExpired = authData.RefreshTokenExpTime < DateTime.UtcNow;

            var authInfo =
                _dbWorker.OrgAuthInfoRepository.FirstOrDefault(q => q.OrgId == orgId);
            // A missing auth record is created with the same fields, so the organisation shows up
            // again in the joined query.
            if (authInfo == null)
            {
                authInfo = new OrgAuthInfo
                {
                    Id = Guid.NewGuid(),
                    OrgId = orgId,
                    AccessToken = authData.AccessToken,
                    AccessTokenExpTime = authData.AccessTokenExpTime,
                    IsExpired = isExpired,
                    RefreshToken = authData.RefreshToken,
                    RefreshTokenExpTime = authData.RefreshTokenExpTime
                };
                _dbWorker.OrgAuthInfoRepository.Insert(authInfo);
            }
            else
            {
                // All token fields and the expiry flag are replaced together so they stay
                // consistent with each other.
                authInfo.RefreshToken = authData.RefreshToken;
                authInfo.RefreshTokenExpTime = authData.RefreshTokenExpTime;
                authInfo.AccessToken = authData.AccessToken;
                authInfo.AccessTokenExpTime = authData.AccessTokenExpTime;
                authInfo.IsExpired = isExpired;
                _dbWorker.OrgAuthInfoRepository.Update(authInfo);
            }

            // The name may change with new auth data, so SearchString is rebuilt from the stored
            // INN and the new name.
            org.ShortName = authData.Name;
            org.SearchString = org.Inn.ToLower() + "|" + authData.Name.ToLower();
            _dbWorker.OrgRepository.Update(org);
            
            // One Save commits the auth record and organisation changes together.
            _dbWorker.Save();
            
            _logger.LogInformation($"Авторизационные данные обновлены. Запустим процесс автоимпорта");
            // Restarted only if the settings are enabled, because StartAutoImport checks that
            // flag.
            StartAutoImport(org, authInfo, autoImportSettings);

            return ConvertToOutputOrg(org, authInfo, autoImportSettings);

        }
        
        /// <summary>
        /// Creates the folder if it is missing, checks it can be written, and refuses one that is
        /// already used.
        /// </summary>
        private void CheckSelectedDirectory(string dirPath)
        {
            try
            {
                _logger.LogInformation("Начинаем проверки директории по пути [" + dirPath + "]");

                _logger.LogInformation("Проверяем существование выбранной директории");

                // A missing folder is created rather than rejected.
                if (!Directory.Exists(dirPath))
                {
                    _logger.LogWarning("Не удалось найти директорию по пути [" + dirPath +
                                       "]. Директория будет создана автоматически");
                    Directory.CreateDirectory(dirPath);
                }

                _logger.LogInformation("Проверяем доступ к выбранной директории. Путь: [" + dirPath + "]");
                // The return value is not read here, so this step can only affect the outcome by
                // throwing.
                _fileSystemAssistant.IsDirectoryWritable(dirPath, true);

                // Any settings record with the same path counts as in use.
                if (IsDirectoryInUseByOtherOrgs(dirPath))
                    throw new BadDirectoryException("Директория уже используется другой организацией");

            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // IO and access errors are wrapped as BadDirectoryException with the original as
                // inner exception; other exceptions pass through as they are.
                throw new BadDirectoryException("Папка недоступна", ex);
            }
        }

        /// <summary>
        /// Compares the stored path string exactly, so the same folder written another way, such as
        /// with a trailing slash, is not matched.
        /// </summary>
        private bool IsDirectoryInUseByOtherOrgs(string directoryPath)
        {
            _logger.LogInformation("Проверяем, что директория не используется для других организаций");

            return _dbWorker.AutoImportSettingsRepository
                .All()
                .Any(q => q.DirectoryPath == directoryPath);
        }

        /// <summary>
        /// Builds the full joined query and takes the first row with this id, or null if none
        /// joins.
        /// </summary>
        private OrgInfo GetOrgInfoById(Guid orgId)
        {
            var orgs = GetOrgInfos();

            return orgs.FirstOrDefault(q => q.Org.Id == orgId);
        }

        /// <summary>
        /// Returns a query that has not run yet; each caller's Where, FirstOrDefault or ToArray
        /// runs it against current data.
        /// </summary>
        private IQueryable<OrgInfo> GetOrgInfos(string searchString = null)
        {
            var orgsQuery = searchString == null ? _dbWorker.OrgRepository.All() : _dbWorker.OrgRepository.GetAll(searchString) ;
            var orgAuthInfos = _dbWorker.OrgAuthInfoRepository.All();
            var autoImportSetting = _dbWorker.AutoImportSettingsRepository.All();

            // Inner join on organisation id; an organisation without an auth record is dropped
            // from the result.
            var orgsWithAuthInfo = orgsQuery.Join(orgAuthInfos, q => q.Id, e => e.OrgId, (q, e) => new
            {
                Org = q,
                OrgAuthInfo = e
            });

            // Second inner join on the settings record; an organisation must have all three
            // records to appear.
            var result = orgsWithAuthInfo.Join(autoImportSetting, q => q.Org.Id, e => e.OrgId, (q, e) => new OrgInfo
            {
                Org = q.Org,
                OrgAuthInfo = q.OrgAuthInfo,
                AutoImportSettings = e
            });

            return result;
        }

        /// <summary>
        /// Changes the enabled flag and starts or stops the engine, but leaves expired or
        /// bad-folder organisations unchanged.
        /// </summary>
        private void ChangeOrgAutoImportState(OrgInfo orgInfo, bool isEnabled)
        {
            _logger.LogInformation($"Изменяем состояние автоимпорта для организации [{orgInfo.Org.Id}]");

            // An expired refresh token blocks any change, both on and off.
            if (orgInfo.OrgAuthInfo.IsExpired)
            {
                _logger.LogInformation(
                    $"Состояние автоимпорта для организации [{orgInfo.Org.Id}] остаётся без изменений в связи с истечением авторизации");
                return;
            }

            // A folder marked bad also blocks any change until a new folder is set with
            // ChangeOrgDirectory.
            if (orgInfo.AutoImportSettings.IsDirectoryBad)
            {
                _logger.LogInformation(
                    $"Состояние автоимпорта для организации [{orgInfo.Org.Id}] остаётся без изменений в связи с тем что автоимпорт отключен");
                return;
            }

            // The flag is saved before the engine is called, so the database holds the new state
            // even if the engine call does not succeed.
            orgInfo.AutoImportSettings.IsEnabled = isEnabled;
            _dbWorker.AutoImportSettingsRepository.Save();

            // Turning on starts the engine with the current data; turning off stops it by id.
            if (isEnabled)
            {
                var result = AddOrgToAutoImport(orgInfo);
                _logger.LogInformation(
                    $"Результат добавления организации с id [{orgInfo.Org.Id}] после включения - [{result}]");
            }
            else
            {
                _autoImport.StopAutoImport(orgInfo.Org.Id);

                _logger.LogInformation(
                    $"Остановка автоимпорта для организации с id [{orgInfo.Org.Id}] успешно");
            }

            _logger.LogInformation(
                $"Состояние автоимпорта для организации [{orgInfo.Org.Id}] успешно изменено. Новое состояние: [{isEnabled}]");
        }

        /// <summary>
        /// Maps a joined row to output: the enabled and folder flags come from settings and the
        /// expiry flag from the auth record.
        /// </summary>
        private static OutputOrg ConvertToOutputOrg(OrgInfo orgInfo)
        {
            var result = new OutputOrg
            {
                OrgId = orgInfo.Org.Id,
                DirectoryPath = orgInfo.AutoImportSettings.DirectoryPath,
                IsEnabled = orgInfo.AutoImportSettings.IsEnabled,
                IsExpired = orgInfo.OrgAuthInfo.IsExpired,
                IsDirectoryBad = orgInfo.AutoImportSettings.IsDirectoryBad,
                SavedOrg = new SavedOrg
                {
                    AbonentId = orgInfo.Org.OsAbonentId,
                    Name = orgInfo.Org.ShortName,
                    Inn = orgInfo.Org.Inn
                }
            };

            return result;
        }
        /// <summary>
        /// Same mapping as the OrgInfo overload, but for records that are not yet wrapped in an
        /// OrgInfo, as in the add and re-auth paths.
        /// </summary>
        private static OutputOrg ConvertToOutputOrg(Org orgData, OrgAuthInfo authInfo, AutoImportSettings autoImportSettings)
        {
            var result = new OutputOrg
            {
                OrgId = orgData.Id,
                SavedOrg = new SavedOrg
                {
                    AbonentId = orgData.OsAbonentId,
                    Name = orgData.ShortName,
                    Inn = orgData.Inn,
                },
                DirectoryPath = autoImportSettings.DirectoryPath,
                IsDirectoryBad = autoImportSettings.IsDirectoryBad,
                IsEnabled = autoImportSettings.IsEnabled,
                IsExpired = authInfo.IsExpired
            };

            return result;
        }

        /// <summary>
        /// Passes tokens, INN, name and folder to the engine and returns true only for the Success
        /// result.
        /// </summary>
        private bool AddOrgToAutoImport(OrgInfo orgInfo)
        {
            // The auth record is turned into the engine's token format by ConvertToAuthDataToOrg.
            var result = _autoImport.StartAutoImport(new OrgData
            {
                AuthDataToOrg = orgInfo.OrgAuthInfo.ConvertToAuthDataToOrg(),
                Inn = orgInfo.Org.Inn,
                OrgId = orgInfo.Org.Id,
                OrgName = orgInfo.Org.ShortName,
                IsEnabled = orgInfo.AutoImportSettings.IsEnabled,
                PathToFolder = orgInfo.AutoImportSettings.DirectoryPath
            });

            return result == StartAutoImportResult.Success;
        }

        /// <summary>
        /// Starts the engine only for enabled settings and logs the engine's result instead of
        /// returning it.
        /// </summary>
        private void StartAutoImport(Org orgData,OrgAuthInfo authInfo, AutoImportSettings autoImportSettings)
        {
            // Disabled settings return early without calling the engine.
            if (!autoImportSettings.IsEnabled)
            {
                _logger.LogInformation($"Для организации с id [{orgData.Id}] не будем включать автоимпорт по причине флага {nameof(autoImportSettings.IsEnabled)}");
                return;
            }
            
            // Builds the same engine input as AddOrgToAutoImport, but from separate records.
            var result = _autoImport.StartAutoImport(new OrgData
            {
                AuthDataToOrg = authInfo.ConvertToAuthDataToOrg(),
                Inn = orgData.Inn,
                IsEnabled = autoImportSettings.IsEnabled,
                OrgId = orgData.Id,
                OrgName = orgData.ShortName,
                PathToFolder = autoImportSettings.DirectoryPath
            });
            
            _logger.LogInformation($"Статус добавления организации с id [{orgData.Id}] - [{result}]");
        }
    }
}
