/*
 * Manages automatic-signing settings for organisations: it adds, updates, re-authorises, switches
 * on or off and deletes an organisation's settings with its certificate and org records, and it
 * returns them as AutoSignInfo output models. Each write goes through the repositories of
 * _dbWorker and is committed by a Save call. The settings are then read back by org id through
 * GetOrgAutoSignSettingsById. Where CanBeAutoSign() allows it, the running autosign process is
 * started or restarted through _autoSign. SignTestString is separate: it signs random bytes with a
 * certificate from the current user's store to check that signing works.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;
using TA.DB.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Support;
using TA.SW.Abstractions.Exceptions.AutoSign;
using TA.SW.Abstractions.Exceptions.Base;
using TA.SW.Abstractions.Models.AutoSign.Input;
using TA.SW.Abstractions.Models.AutoSign.Output;
using TA.SW.Abstractions.Models.Base;
using TA.SW.Abstractions.Services.AutoSign;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;

namespace TA.SW.Services.Impls.AutoSign;

/// <summary>
/// Реализация сервиса с информацией по автоподписи
/// </summary>
public class AutoSignService : IAutoSignService
{
    /// <summary>
    /// The repository Insert, Update and Delete calls on _dbWorker are persisted together by a
    /// later Save; the log text before that Save describes it as saving the EF state.
    /// </summary>
    private readonly ILogger<AutoSignService> _logger;
    private readonly IDbWorker _dbWorker;
    private readonly IIxdeTro _ixdeTro;
    private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
    private readonly IAutoSign _autoSign;

    /// <inheritdoc />
    public AutoSignService(
        ILogger<AutoSignService> logger,
        IDbWorker dbWorker,
        IIxdeTro ixdeTro,
        ICryptoProInfoAdapter cryptoProInfoAdapter,
        IAutoSign autoSign)
    {
        _logger = logger;
        _dbWorker = dbWorker;
        _ixdeTro = ixdeTro;
        _cryptoProInfoAdapter = cryptoProInfoAdapter;
        _autoSign = autoSign;
    }

    /// <inheritdoc cref="IAutoSignService.GetAllOrgs(string)"/>
    public IEnumerable<AutoSignInfo> GetAllOrgs(string searchString)
    {
        // The search string is only logged and passed on; its matching rules belong to the
        // repository.
        _logger.LogInformation($"Запрос на получение данных о настройках автоподписи с параметром поиска:[{searchString}]");

        // Select is deferred, so each settings row is mapped by ConvertToOutput only when the
        // caller enumerates the result, not inside this method.
        return _dbWorker.AutoSignSettingsRepository.LoadAllSettings(searchString).AsEnumerable().Select(ConvertToOutput);
    }

    /// <inheritdoc cref="IAutoSignService.AddNewSettings(AutoSignSettingsDto)"/>
    public AutoSignInfo AddNewSettings(AutoSignSettingsDto autoSignSettingsDto)
    {
        _logger.LogInformation($"Добавление новых данных по автоподписи. Идентификатор абонента на ОС:[{autoSignSettingsDto.OrgAuthData.AbonentId}]");

        // Rejects an expired certificate or an existing abonent id and thumbprint pair before
        // anything is written.
        CheckOrgValid(autoSignSettingsDto);

        try
        {
            _logger.LogInformation("Данные автоподписи проверены. Сохраняем их в БД");

            // The value returned is the org id, not the settings row id, and the lookup further
            // down matches on OrgId, so the two agree.
            var autoSignSettingId = AddNewSettingsInternal(autoSignSettingsDto);

            _logger.LogInformation("Данные автоподписи сохранены. Получаем состояние объектов в БД");
            _logger.LogInformation("Проставляем флаг то что пароль надо сохранять!");

            // This runs after the rows are already saved. If it or any later step throws, the
            // catch below only logs and rethrows, and the saved rows stay in the database.
            var isSetResult = _cryptoProInfoAdapter.SetPasswordSaveAlways().ToString();

            _logger.LogInformation($"Результат установки статуса [{isSetResult}]");

            var dbInfo = GetOrgAutoSignSettingsById(autoSignSettingId);

            if (dbInfo.CanBeAutoSign())
            {
                // The access token from the incoming request is passed on, so the first autosign
                // run uses the caller's fresh authorisation.
                _autoSign.StartAutoSignForOrg(dbInfo, autoSignSettingsDto.OrgAuthData.AccessToken);
            }

            return ConvertToOutput(dbInfo);
        }
        catch (Exception outerException)
        {
            _logger.LogError(outerException, "Ошибка при попытке сохранения и получения сохраненных результатов!");

            throw;
        }
    }

    /// <inheritdoc cref="IAutoSignService.UpdateCertInfo"/>
    public async Task<AutoSignInfo> UpdateCertInfo(Guid orgId, AutoSignSettingsDto autoSignSettingsDto)
    {
        _logger.LogInformation($"Попытка обновления сертификата для организации с id:[{orgId}]");

        // The same expiry and duplicate checks as for adding apply here, keyed on the incoming
        // abonent id and thumbprint.
        CheckOrgValid(autoSignSettingsDto);

        var dbInfo = GetOrgAutoSignSettingsById(orgId);

        if (dbInfo == null)
        {
            throw new OrgNotFoundException($"Не удалось найти организацию с id [{orgId}]", orgId);
        }

        // An update may change the certificate and org details but never the abonent id. A
        // different id is refused before anything is modified.
        if (dbInfo.Org.OsAbonentId != autoSignSettingsDto.OrgAuthData.AbonentId)
        {
            throw new WrongOrgParametersException(
                "Для обновления передан новый идентификатор абонента на О-С. " +
                $"Старый идентификатор [{dbInfo.Org.OsAbonentId}] должен совпадать с новым [{autoSignSettingsDto.OrgAuthData.AbonentId}]");
        }

        _logger.LogInformation("Данные автоподписи проверены. Обновляем их в БД");

        // New auth data has just arrived with the request, so the expired-token flag is cleared
        // together with the certificate change.
        dbInfo.IsTokenExpired = false;

        _dbWorker.AutoSignSettingsRepository.Update(dbInfo);

        dbInfo.Cert.Body = autoSignSettingsDto.FpCertDataBase.CertBody;
        dbInfo.Cert.CompanyInn = autoSignSettingsDto.FpCertDataBase.CompanyInn;
        dbInfo.Cert.CompanyName = autoSignSettingsDto.FpCertDataBase.CompanyName;
        dbInfo.Cert.ExpireDate = autoSignSettingsDto.FpCertDataBase.CertExpDate;
        dbInfo.Cert.OwnerGivenName = autoSignSettingsDto.FpCertDataBase.OwnerGivenName;
        dbInfo.Cert.OwnerSurName = autoSignSettingsDto.FpCertDataBase.OwnerSurName;
        // A new certificate always starts with status Normal, whatever status the previous one had.
        dbInfo.Cert.Status = CertStatus.Normal;
        // Thumbprints are stored in lower case, so the same thumbprint sent as "AB12" and as
        // "ab12" ends up as one stored value.
        dbInfo.Cert.Thumb = autoSignSettingsDto.FpCertDataBase.CertThumbprint.ToLower();
        dbInfo.Cert.SearchString = PrepareSearchStringForCert(autoSignSettingsDto);
        dbInfo.Cert.HasIntegratedLicense = autoSignSettingsDto.FpCertDataBase.IncludeCryptoProLicense;

        _dbWorker.CertRepository.Update(dbInfo.Cert);

        // The org's add date is reset to the time of this update, not kept from the first insert.
        dbInfo.Org.DateOfAdd = DateTime.Now;
        dbInfo.Org.ShortName = autoSignSettingsDto.OrgAuthData.Name;
        dbInfo.Org.Inn = autoSignSettingsDto.OrgAuthData.Inn;
        dbInfo.Org.SearchString = PrepareSearchStringForOrg(autoSignSettingsDto);

        _dbWorker.OrgRepository.Update(dbInfo.Org);

        _dbWorker.Save();

        // The settings are read again after Save, so the eligibility check and the output use the
        // persisted state.
        var refreshOrgInfo = GetOrgAutoSignSettingsById(orgId);

        if (refreshOrgInfo.CanBeAutoSign())
        {
            // Any running autosign for the org is stopped before it is started again. This makes
            // it pick up the new certificate and token. If the refreshed settings are not
            // eligible, nothing is stopped here.
            await _autoSign.StopAutoSignIfExist(orgId);

            _autoSign.StartAutoSignForOrg(refreshOrgInfo, autoSignSettingsDto.OrgAuthData.AccessToken);
        }

        return ConvertToOutput(refreshOrgInfo);
    }

    /// <inheritdoc cref="IAutoSignService.UpdateCertStatus"/>
    public async Task<AutoSignInfo> UpdateCertStatus(Guid orgId, CertStatus newCertStatus)
    {
        _logger.LogInformation($"Попытка обновления статуса сертификата для организации с id:[{orgId}] на новый статус {newCertStatus}");

        var orgInfo = GetOrgAutoSignSettingsById(orgId);

        if (orgInfo == null)
        {
            throw new OrgNotFoundException($"Не удалось найти организацию с id [{orgId}]", orgId);
        }

        // Only the certificate status changes. The settings and org rows are left as they are.
        orgInfo.Cert.Status = newCertStatus;

        _dbWorker.CertRepository.Update(orgInfo.Cert);
        _dbWorker.Save();

        // Autosign is stopped whatever the new status is. It is restarted below only if the
        // refreshed settings still qualify, and then without an access token.
        await _autoSign.StopAutoSignIfExist(orgId);

        var refreshOrgInfo = GetOrgAutoSignSettingsById(orgId);

        if (refreshOrgInfo.CanBeAutoSign())
        {
            _autoSign.StartAutoSignForOrg(refreshOrgInfo);
        }

        return ConvertToOutput(refreshOrgInfo);
    }

    /// <inheritdoc />
    public AutoSignInfo ReAuthOrg(Guid orgId, AuthDataBase authData)
    {
        _logger.LogInformation($"Попытка обновить авторизационные данные для организации с id [{orgId}]");

        var dbInfo = GetOrgAutoSignSettingsById(orgId);

        if (dbInfo == null)
        {
            throw new OrgNotFoundException($"Не удалось найти организацию с id [{orgId}]", orgId);
        }

        // Re-authorisation keeps the organisation bound to its original abonent id. Only the name
        // and token state are refreshed.
        if (dbInfo.Org.OsAbonentId != authData.AbonentId)
        {
            throw new WrongOrgParametersException(
                "Для обновления передан новый идентификатор абонента на О-С. " +
                $"Старый идентификатор [{dbInfo.Org.OsAbonentId}] должен совпадать с новым [{authData.AbonentId}]");
        }

        dbInfo.IsTokenExpired = false;

        _dbWorker.AutoSignSettingsRepository.Update(dbInfo);

        dbInfo.Org.ShortName = authData.Name;

        _dbWorker.OrgRepository.Update(dbInfo.Org);

        _dbWorker.Save();

        var refreshOrgInfo = GetOrgAutoSignSettingsById(orgId);

        if (refreshOrgInfo.CanBeAutoSign())
        {
            // Unlike UpdateCertInfo, nothing is stopped first. Only a start with the new access
            // token is requested.
            _autoSign.StartAutoSignForOrg(refreshOrgInfo, authData.AccessToken);
        }

        return ConvertToOutput(refreshOrgInfo);
    }

    /// <inheritdoc />
    public async Task DeleteOrgById(Guid orgId)
    {
        _logger.LogInformation($"Попытка удалить организацию с id [{orgId}]");

        var autoSignSettings = GetOrgAutoSignSettingsById(orgId);

        if (autoSignSettings == null)
        {
            throw new OrgNotFoundException($"Не удалось найти организацию с id [{orgId}]", orgId);
        }

        // Autosign for the org is stopped before its certificate and org rows are removed.
        await _autoSign.StopAutoSignIfExist(orgId);

        _logger.LogInformation("Пытаемся удалить организацию");

        _dbWorker.CertRepository.Delete(autoSignSettings.Cert);
        _dbWorker.OrgRepository.Delete(autoSignSettings.Org);

        // The commit here goes through the org repository's Save rather than _dbWorker.Save.
        _dbWorker.OrgRepository.Save();

        _logger.LogInformation($"Организация [{orgId}] успешно удалена");
    }

    /// <inheritdoc />
    public async Task<AutoSignInfo> ChangeOrgAutoSignState(Guid orgId, bool isEnabled)
    {
        try
        {
            _logger.LogInformation($"Начинаем изменение состояние автоподписи для организации [{orgId}]");

            _logger.LogInformation("Ищем организацию для изменения");

            var autoSignSettings = GetOrgAutoSignSettingsById(orgId);

            if (autoSignSettings == null)
            {
                throw new OrgNotFoundException("Организация не найдена", orgId);
            }

            // The flag is stored first. Then the same settings object decides whether autosign
            // starts, with no token, or any running instance is stopped.
            autoSignSettings.IsEnabled = isEnabled;

            _dbWorker.Save();

            if (autoSignSettings.CanBeAutoSign())
            {
                _autoSign.StartAutoSignForOrg(autoSignSettings);
            }
            else
            {
                await _autoSign.StopAutoSignIfExist(orgId);
            }   

            return ConvertToOutput(autoSignSettings);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Ошибка при изменении состояния автоподписи для организации");

            throw;
        }
    }

    /// <inheritdoc />
    public void SignTestString(string certThumbprint)
    {
        _logger.LogInformation("Начинаем процесс подписания тестовой строки");

        // The payload is the 16 bytes of a new Guid, so each test signs different random content.
        var payload = new MemoryStream(Guid.NewGuid().ToByteArray());

        try
        {
            _logger.LogInformation("Ищем сертификат по отпечатку");

            // "My" is the standard name of the personal certificate store, opened here under the
            // current user's location.
            const string defaultStoreString = "My";

            var store = _ixdeTro
               .IxdeTroCertificateOperations
               .OpenStore(global::System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, defaultStoreString);

            var additionalParams = new AdditionalCertParams(true, true, defaultStoreString, true, true);

            var certificate = store.FindByThumb(certThumbprint, _ixdeTro.CreateValidator(additionalParams, true));

            _logger.LogInformation("Пытаемся подписать тестовую строку");

            // The signed output is thrown away when this scope ends. The method succeeds only by
            // reaching this point without an exception.
            using var signedBuff = new MemoryStream();

            _ixdeTro.Sign.Pkcs7.Sign(payload, signedBuff, certificate, false);
        }
        catch (Exception outerException)
        {
            const string message = "Ошибка подписания тестовой строки";

            _logger.LogError(outerException, message);

            // Any failure while opening the store, finding the certificate or signing is logged
            // and rethrown as SignException, with the original exception kept as the inner one.
            throw new SignException(message, outerException);
        }
        finally
        {
            // The payload stream is disposed on both success and failure.
            payload?.Dispose();
        }

        _logger.LogInformation("Процесс подписания тестовой строки успешно завершен");
    }

    private void CheckOrgValid(AutoSignSettingsDto autoSignSettingsDto)
    {
        // The expiry date is compared with local DateTime.Now using a strict less-than, so a
        // certificate expiring at exactly this moment still passes.
        if (autoSignSettingsDto.FpCertDataBase.CertExpDate < DateTime.Now)
        {
            _logger.LogWarning("Данные не будут обработаны. Сертификат не валиден по дате!");

            throw new WrongOrgParametersException("Нельзя добавить параметры автоподписи для сертификатов которые истекли!");
        }

        // The duplicate check uses the pair of abonent id and thumbprint as sent. The thumbprint
        // is passed here before it is lower-cased for storage.
        if (_dbWorker.AutoSignSettingsRepository.IsAnySettingsForParamsExist(autoSignSettingsDto.OrgAuthData.AbonentId, autoSignSettingsDto.FpCertDataBase.CertThumbprint))
        {
            var message = $"Найдены настройки автоподписи для организации с abonentId [{autoSignSettingsDto.OrgAuthData.AbonentId}] и отпечатком сертификата [{autoSignSettingsDto.FpCertDataBase.CertThumbprint}]";

            _logger.LogWarning(message);

            throw new OrgAlreadyExistException(message);
        }
    }

    /// <summary>
    /// Loads the settings without a search filter and takes the first one whose OrgId matches. It
    /// returns null when none match, and most callers turn that into OrgNotFoundException.
    /// </summary>
    private AutoSignSettings GetOrgAutoSignSettingsById(Guid orgId)
    {
        return _dbWorker
            .AutoSignSettingsRepository
            .LoadAllSettings()
            .FirstOrDefault(q => q.OrgId == orgId);
    }

    /// <summary>
    /// Expects Cert and Org to be loaded on the settings object. Search strings and the license
    /// flag are not copied to the output.
    /// </summary>
    private AutoSignInfo ConvertToOutput(AutoSignSettings autoSignSetting)
    {
        return new AutoSignInfo
        {
            OrgId = autoSignSetting.OrgId,
            FpCertData = new FpCertData
            {
                CertBody = autoSignSetting.Cert.Body,
                CertExpDate = autoSignSetting.Cert.ExpireDate,
                CertStatus = autoSignSetting.Cert.Status,
                CertThumbprint = autoSignSetting.Cert.Thumb,
                CompanyInn = autoSignSetting.Cert.CompanyInn,
                CompanyName = autoSignSetting.Cert.CompanyName,
                OwnerGivenName = autoSignSetting.Cert.OwnerGivenName,
                OwnerSurName = autoSignSetting.Cert.OwnerSurName
            },
            IsEnabled = autoSignSetting.IsEnabled,
            IsExpired = autoSignSetting.IsTokenExpired,
            OrgData = new OrgData
            {
                AbonentId = autoSignSetting.Org.OsAbonentId,
                Name = autoSignSetting.Org.ShortName,
                Inn = autoSignSetting.Org.Inn
            }
        };
    }

    /// <summary>
    /// Ids are generated in memory first, so the settings row can reference the certificate and org
    /// before any of them is inserted. One Save then commits all three inserts.
    /// </summary>
    private Guid AddNewSettingsInternal(AutoSignSettingsDto autoSignSettingsDto)
    {
        _logger.LogInformation("Преобразуем данные автоподписи в объекты БД");

        var org = ConvertOrgInfo(autoSignSettingsDto);

        var cert = ConvertCertInfo(autoSignSettingsDto);

        // New settings always start enabled and with a token that is not expired.
        var autoSignSettings = new AutoSignSettings
        {
            CertId = cert.Id,
            DateOfAdd = DateTime.Now,
            Id = Guid.NewGuid(),
            OrgId = org.Id,
            IsEnabled = true,
            IsTokenExpired = false
        };

        _logger.LogInformation("Данные преобразованы в объекты БД. Вставляем их");

        _dbWorker.CertRepository.Insert(cert);
        _dbWorker.AutoSignSettingsRepository.Insert(autoSignSettings);
        _dbWorker.OrgRepository.Insert(org);

        _logger.LogInformation("Данные вставлены в EF. Сохраняем состояние EF");

        _dbWorker.Save();

        return autoSignSettings.OrgId;
    }

    private Org ConvertOrgInfo(AutoSignSettingsDto autoSignSettingsDto)
    {
        return new Org
        {
            Id = Guid.NewGuid(),
            DateOfAdd = DateTime.Now,
            OsAbonentId = autoSignSettingsDto.OrgAuthData.AbonentId,
            Inn = autoSignSettingsDto.OrgAuthData.Inn,
            ShortName = autoSignSettingsDto.OrgAuthData.Name,
            SearchString = PrepareSearchStringForOrg(autoSignSettingsDto)
        };
    }

    /// <summary>
    /// Every new certificate starts with status Normal, and its thumbprint is lower-cased the same
    /// way as in UpdateCertInfo.
    /// </summary>
    private Cert ConvertCertInfo(AutoSignSettingsDto autoSignSettingsDto)
    {
        return new Cert
        {
            Body = autoSignSettingsDto.FpCertDataBase.CertBody,
            CompanyInn = autoSignSettingsDto.FpCertDataBase.CompanyInn,
            CompanyName = autoSignSettingsDto.FpCertDataBase.CompanyName,
            ExpireDate = autoSignSettingsDto.FpCertDataBase.CertExpDate,
            Id = Guid.NewGuid(),
            OwnerGivenName = autoSignSettingsDto.FpCertDataBase.OwnerGivenName,
            OwnerSurName = autoSignSettingsDto.FpCertDataBase.OwnerSurName,
            Status = CertStatus.Normal,
            Thumb = autoSignSettingsDto.FpCertDataBase.CertThumbprint.ToLower(),
            SearchString = PrepareSearchStringForCert(autoSignSettingsDto),
            HasIntegratedLicense = autoSignSettingsDto.FpCertDataBase.IncludeCryptoProLicense
        };
    }

    /// <summary>
    /// Joins INN and name with a pipe, both lower-cased. For example, INN "77AB" and name "North
    /// Trade" become "77ab|north trade".
    /// </summary>
    private string PrepareSearchStringForOrg(AutoSignSettingsDto autoSignSettingsDto)
    {
        return $"{autoSignSettingsDto.OrgAuthData.Inn.ToLower()}|" +
               $"{autoSignSettingsDto.OrgAuthData.Name.ToLower()}";
    }

    /// <summary>
    /// Builds "inn|company|surname given", lower-casing all parts except the INN. For example,
    /// "123", "Test Co", "Surname" and "Given" become "123|test co|surname given".
    /// </summary>
    private string PrepareSearchStringForCert(AutoSignSettingsDto autoSignSettingsDto)
    {
        return $"{autoSignSettingsDto.FpCertDataBase.CompanyInn}|" +
               $"{autoSignSettingsDto.FpCertDataBase.CompanyName.ToLower()}|" +
               $"{autoSignSettingsDto.FpCertDataBase.OwnerSurName.ToLower()} {autoSignSettingsDto.FpCertDataBase.OwnerGivenName.ToLower()}";
    }
}
