/*
 * Turns a stored auto-sign settings record, with its organization and certificate, into the
 * OrgData model used for auto-signing. It first rejects records that lack required parts. The
 * access token comes from the caller rather than from the record.
 */
using Helpers.Checkers;

using Microsoft.Extensions.Logging;

using TA.DB.Abstractions.Models.AutoSign;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services.DB;

namespace TA.OS.AutoSign.Services.DB;

public class DBDataConverter : IDBDataConverter
{
    private readonly ILogger<DBDataConverter> _logger;

    public DBDataConverter(ILogger<DBDataConverter> logger)
    {
        _logger = logger;
    }

    public OrgData Convert(AutoSignSettings autoSignSettings, string accessToken)
    {
        _logger.LogDebug("Запрос на конвертацию данных из модели БД в модель автоподписи");
        // Must run before the object initializer: it ensures autoSignSettings, Org and Cert are
        // non-null, so none of the property reads below can throw NullReferenceException.
        CheckThatDataNormal(autoSignSettings);

        return new OrgData
        {
            Id = autoSignSettings.OrgId,
            AccessToken = accessToken,
            IsEnabled = autoSignSettings.IsEnabled,
            IsExpired = autoSignSettings.IsTokenExpired,
            OSAbonentId = autoSignSettings.Org.OsAbonentId,
            OrgName = autoSignSettings.Org.ShortName,
            Cert = new CertData
            {
                Body = autoSignSettings.Cert.Body,
                ExpireDate = autoSignSettings.Cert.ExpireDate,
                Id = autoSignSettings.Cert.Id,
                Thumb = autoSignSettings.Cert.Thumb,
                Status = autoSignSettings.Cert.Status,
                HasIntegratedLicense = autoSignSettings.Cert.HasIntegratedLicense,
            },
        };
    }

    /// <summary>
    /// Checks go from the record down to its parts, so each later check may dereference what an
    /// earlier one proved non-null. The first failed check throws ArgumentException; if all pass,
    /// the method simply returns.
    /// </summary>
    private void CheckThatDataNormal(AutoSignSettings autoSignSettings)
    {
        if (autoSignSettings == null)
        {
            throw new ArgumentException("Не передано описание настроек автоподписи для конвертации!");
        }

        if (autoSignSettings.Org == null)
        {
            throw new ArgumentException($"Не передано описание для организации с id [{autoSignSettings.OrgId}]!");
        }

        if (autoSignSettings.Cert == null)
        {
            throw new ArgumentException($"Для настроек автоподписи с id [{autoSignSettings.Id}] не задано описание сертификата!");
        }

        // Only null or empty strings are rejected, so whitespace-only names, thumbs or bodies
        // pass. An expire date equal to its type's default counts as missing.
        if (GuidForEmptyChecker.IsEmpty(autoSignSettings.Org.OsAbonentId)
            || string.IsNullOrEmpty(autoSignSettings.Cert.Thumb)
            || string.IsNullOrEmpty(autoSignSettings.Org.ShortName)
            || string.IsNullOrEmpty(autoSignSettings.Cert.Body)
            || autoSignSettings.Cert.ExpireDate == default)
        {
            throw new ArgumentException($"В переданных данных по организации с id [{autoSignSettings.Org.Id}] " +
                                                            $"не хватает обязательных для работы данных:идентификатор абонента, " +
                                                            $"отпечаток сертификата, тело сертификата и имени организации");
        }
    }
}
