/*
 * Reads and updates per-organization auto-import data through the repositories of one IDbWorker.
 * Lookups go through a private helper that joins organizations with their auth info and
 * auto-import settings into flat OrgData objects. The public getters filter that result by id or
 * by the enabled, token and directory flags. Each setter finds a single record by organization id,
 * changes flags or tokens, then calls Update and Save on that same repository. When no record is
 * found, a setter logs a warning and returns without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Services;
using TA.OS.AutoImport.Abstractions.Interfaces.Db;
using TA.OS.AutoImport.Abstractions.Models.DB;

namespace TA.OS.AutoImport.DB
{
    public class AutoImportDbAdapter : IAutoImportDbAdapter
    {
        #region Private readonly fields

        /// <summary>
        /// <see cref="IDbWorker"/>
        /// </summary>
        private readonly IDbWorker _dbWorker;

        /// <summary>
        /// Экземпляр <see cref="ILogger{TCategoryName}"/>
        /// </summary>
        private readonly ILogger<AutoImportDbAdapter> _logger;

        /// <summary>
        /// Holds a newline, ten dashes and a newline. It is built once in the constructor and
        /// frames multi-line log messages.
        /// </summary>
        private readonly string _logSeparator;


        #endregion

        #region .ctor

        /// <summary>
        /// Основной конструктор
        /// </summary>        
        /// <param name="dbWorker"><see cref="IDbWorker"/></param>
        public AutoImportDbAdapter(
            IDbWorker dbWorker,
            ILogger<AutoImportDbAdapter> logger)
        {
            _dbWorker = dbWorker;
            _logger = logger;
            _logSeparator = "\n" + new string('-', 10) + "\n";
        }


        #endregion


        #region Реализация IAutoImportDbAdapter

        /// <inheritdoc />
        public void SetExpiredStatusToOrgToken(Guid orgId)
        {
            _logger.LogInformation($"Запрос на установку для организации с id [{orgId}] флага истекшего токена!");
            // Matches on the OrgId of the auth record. If several records share that id, only the
            // first one returned is flagged.
            var orgAuthInfo = _dbWorker.OrgAuthInfoRepository.FirstOrDefault(q => q.OrgId == orgId);
            
            if (orgAuthInfo == null)
            {
                _logger.LogWarning($"Для организации с id [{orgId}] не возможно установить статус истекшего токена, так как не найдено данных в БД!");
                return;
            }

            orgAuthInfo.IsExpired = true;

            _dbWorker.OrgAuthInfoRepository.Update(orgAuthInfo);
            _dbWorker.OrgAuthInfoRepository.Save();

            _logger.LogInformation($"Для организации с id [{orgId}] установлен статус истекшего токена!");
        }

        /// <inheritdoc />
        public void SetBadDirectoryStatus(Guid orgId)
        {
            _logger.LogInformation($"Запрос на установку для организации с id [{orgId}] флага нерабочей директории!");
            // The directory flag lives in the auto-import settings repository, not in the auth
            // repository that holds the token flags.
            var orgSettings = _dbWorker.AutoImportSettingsRepository.FirstOrDefault(q => q.OrgId == orgId);
            if (orgSettings == null)
            {
                _logger.LogWarning($"Для организации с id [{orgId}] не возможно установить статус нерабочей директории, так как не найдено данных в БД!");
                return;
            }

            orgSettings.IsDirectoryBad = true;

            _dbWorker.AutoImportSettingsRepository.Update(orgSettings);
            _dbWorker.AutoImportSettingsRepository.Save();

            _logger.LogInformation($"Для организации с id [{orgId}] установлен статус нерабочей директории!");
        }

        /// <inheritdoc />
        public void UpdateAuthData(Guid orgId, AuthDataToOrg authData)
        {
            _logger.LogInformation($"Обновляем авторизационные данные для организации с id [{orgId}]");
            var orgAuthInfo = _dbWorker.OrgAuthInfoRepository.FirstOrDefault(q => q.OrgId == orgId);
            if (orgAuthInfo == null)
            {
                _logger.LogWarning($"Для организации с id [{orgId}] не возможно обновить авторизационные данные, так как не найдено данных в БД об этой организации!");
                return;
            }

            // All five token fields are overwritten from authData, including IsExpired, so this
            // call can also clear an expired flag. A null authData throws here, but only after a
            // matching record was found.
            orgAuthInfo.IsExpired = authData.IsExpired;
            orgAuthInfo.AccessTokenExpTime = authData.AccessTokenExpTime;
            orgAuthInfo.AccessToken = authData.AccessToken;
            orgAuthInfo.RefreshToken = authData.RefreshToken;
            orgAuthInfo.RefreshTokenExpTime = authData.RefreshTokenExpTime;

            _dbWorker.OrgAuthInfoRepository.Update(orgAuthInfo);
            _dbWorker.OrgAuthInfoRepository.Save();

            _logger.LogInformation($"Для организации с id [{orgId}] успешно обновлены авторизационные данные!");
        }

        /// <inheritdoc />
        public List<OrgData> GetAllOrgData()
        {
            _logger.LogInformation("Получен запроса на получение всех настроенных организаций!");
            // The always-true predicate loads every organization that has both an auth record and
            // a settings record. Organizations lacking either are dropped by the inner joins.
            var allOrgData = GetOrgData(_ => true);

            // Capacity is the total count, which is the most the filter below can keep.
            List<OrgData> listForWork = new List<OrgData>(allOrgData.Count);
            StringBuilder builder = new StringBuilder(_logSeparator);

            foreach (OrgData orgData in allOrgData)
            {
                bool isEnabled = false;

                // An organization is kept only when import is enabled, its token is not expired
                // and its directory is not marked bad. For example, 5 loaded with 2 failing any
                // check leaves 3 in the list.
                if (orgData.IsEnabled 
                    && !orgData.AuthDataToOrg.IsExpired
                    && !orgData.IsDirectoryBad)
                {
                    listForWork.Add(orgData);

                    isEnabled = true;
                }

                // Every organization, kept or not, goes into one report string that is logged once
                // after the loop.
                builder.Append($"Организация с id [{orgData.OrgId}] {(isEnabled ? "включена" : "НЕ БУДЕТ ВКЛЮЧЕНА В СПИСОК")}. Полное описание организации [{orgData}]");
            }

            builder.Append(_logSeparator);
            // With the example above this reads "3 of [5]" and "[2]" ignored.
            builder.Append($"Итого: будет использовано {listForWork.Count} из [{allOrgData.Count}]. Проигнорировано [{allOrgData.Count - listForWork.Count}]");
            builder.Append(_logSeparator);
            _logger.LogInformation(builder.ToString());

            return listForWork;
        }

        /// <inheritdoc />
        public OrgData GetOrgData(Guid orgId)
        {
            _logger.LogInformation($"Запрос на организацию с id [{orgId}]");
            // Filters on Org.Id, which the joins equate to the OrgId the setters use. Returns null
            // rather than throwing when nothing matches.
            var orgData = GetOrgData(q => q.Id == orgId).FirstOrDefault();
            if (orgData == null)
            {
                _logger.LogWarning($"Информация об организации с id [{orgId}] не найдена в БД");
                return null;
            }

            _logger.LogInformation($"{_logSeparator}Нашли организацию с id [{orgId}] и вернем ее. Описание организации - [{orgData}]{_logSeparator}");

            return orgData;
        }

        /// <inheritdoc />
        public OrgData GetValidOrgData(Guid orgId)
        {
            _logger.LogInformation($"Запрос на валидную организацию с id [{orgId}]");
            // Unlike GetAllOrgData, this does not test IsEnabled. A disabled organization with a
            // good directory and an unexpired token is still returned.
            var orgData = GetOrgData(q => q.Id == orgId
                                          && !q.AutoImportSettings.IsDirectoryBad
                                          && !q.OrgAuthInfo.IsExpired)
                .FirstOrDefault();

            if (orgData == null)
            {
                _logger.LogInformation($"Не найдено валидной организации с id [{orgId}] в БД.");
                return null;
            }
            _logger.LogInformation($"{_logSeparator}Нашли валидную организацию с id [{orgId}] и вернем ее. Описание организации - [{orgData}]{_logSeparator}");

            return orgData;
        }

        /// <inheritdoc />
        public void SetOffStatusToOrg(Guid orgId)
        {
            _logger.LogInformation($"Проставим статус остановки автоимпорта для организации с id [{orgId}]");
            var orgSettings = _dbWorker.AutoImportSettingsRepository.FirstOrDefault(q => q.OrgId == orgId);
            if (orgSettings == null)
            {
                _logger.LogWarning($"Для организации с id [{orgId}] не возможно обновить статус работы автоимпорта, так как не найдено данных в БД об этой организаци!");
                return;
            }

            // Only IsEnabled is cleared; the directory and token flags stay as they were.
            // GetAllOrgData will skip this organization from then on.
            orgSettings.IsEnabled = false;
            _dbWorker.AutoImportSettingsRepository.Update(orgSettings);
            _dbWorker.AutoImportSettingsRepository.Save();

            _logger.LogInformation($"Для организации с id [{orgId}] проставлен статус отключенного автоимпорта!");
        }
        #endregion


        /// <summary>
        /// Takes an expression tree so the predicate is applied to the organization query before
        /// the joins; the result is then materialised with ToList.
        /// </summary>
        private List<OrgData> GetOrgData(System.Linq.Expressions.Expression<Func<Org, bool>> match)
        {
            // Both joins are inner joins keyed on organization id. An organization yields one
            // OrgData per matching auth-and-settings pair, so duplicates in either table give
            // duplicate entries. A missing record in either table excludes the organization.
            return _dbWorker.OrgRepository.All()
                .Where(match)
                .Join(_dbWorker.OrgAuthInfoRepository.All(),
                        q => q.Id,
                        e => e.OrgId,
                        (q, e) => new
                        {
                            Org = q,
                            OrgAuthInfo = e
                        })
                .Join(_dbWorker.AutoImportSettingsRepository.All(),
                    q => q.Org.Id,
                    e => e.OrgId,
                    (q, e) => new OrgData
                    {
                        AuthDataToOrg = new AuthDataToOrg()
                        {
                            AccessTokenExpTime = q.OrgAuthInfo.AccessTokenExpTime,
                            AccessToken = q.OrgAuthInfo.AccessToken,
                            IsExpired = q.OrgAuthInfo.IsExpired,
                            RefreshToken = q.OrgAuthInfo.RefreshToken,
                            RefreshTokenExpTime = q.OrgAuthInfo.RefreshTokenExpTime
                        },
                        IsEnabled = e.IsEnabled,
                        PathToFolder = e.DirectoryPath,
                        OrgId = e.OrgId,
                        Inn = q.Org.Inn,
                        OrgName = q.Org.ShortName,
                        IsDirectoryBad = e.IsDirectoryBad
                    }).ToList();
        }
    }
}
