/*
 * Extension methods that turn request DTOs into certificate-request parameters and turn request
 * results back into an output DTO. ConvertToCertReq copies fields, casts the provider number to
 * CspType and parses the optional start and end dates. ConvertToTokenReq builds the token variant
 * without dates, storage location or password. Both ConvertOutputDto overloads Base64-encode the
 * container name and the request bytes, but only the full-result overload fills in the storage
 * fields.
 */
using Helpers.Strings;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.CertOperation.CreateCertificateRequest;
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;

namespace Processor.Support;

public static class DtoConverter
{
    /// <summary>
    /// Parsing is exact. A value with fractional seconds, a trailing "Z" or an offset does not
    /// match and is dropped.
    /// </summary>
    private const string IsoDateTimeSecondPrecisionFormat = "yyyy-MM-dd'T'HH:mm:ss";

    public static CertRequestParams ConvertToCertReq(this InputDto input, StoreLocation storeLocation, ILogger logger) =>
        new()
        {
            DN = input.Dn,
            LocalProvider = (CspType) input.LocalProvider,
            EKU = input.Eku,
            ExportedKey = input.ExportedKey,
            IdentificationKind = input.IdentificationKind,
            Months = input.Months,
            Password = input.Password,
            StoreLocation = storeLocation,
            StorageName = input.StorageName,
            AltNames = input.AltNames.ConvertAltNames(),
            ExpirationDate = ConvertDate(input.EndAt, logger),
            StartDate = ConvertDate(input.StatedAt, logger),
            CertTemplate = input.Template
        };

    /// <summary>
    /// A null or empty string returns null with an info log, and a mismatched format returns null
    /// with a warning. No exception reaches the caller, so the request simply goes out without that
    /// date. With DateTimeStyles.None, a parsed value has Kind Unspecified.
    /// </summary>
    private static DateTime? ConvertDate(string inputDate, ILogger logger)
    {
        if (string.IsNullOrEmpty(inputDate))
        {
            logger.LogInformation("Дата будет пропущена ибо пустая!");
            return null;
        }

        if (!DateTime.TryParseExact(inputDate, IsoDateTimeSecondPrecisionFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var endDate))
        {
            logger.LogWarning($"Дата в формате [{inputDate}] будет пропущена. Ожидается формат [{IsoDateTimeSecondPrecisionFormat}]");
            return null;
        }

        return endDate;
    }

    public static TokenCertRequestParams ConvertToTokenReq(this InputDto input) =>
        new()
        {
            TokenInfo = input.TokenInfo.ConvertTokenInfo(),
            IdentificationKind = input.IdentificationKind,
            LocalProvider = (CspType) input.LocalProvider,
            EKU = input.Eku,
            DN = input.Dn,
            AltNames = input.AltNames.ConvertAltNames(),
            CertTemplate = input.Template,
        };

    public static OutputDto ConvertOutputDto(this ICertRequestResult res, byte[] resContent, bool certExpired = false) =>
        new()
        {
            ContainerName = res.ContainerName.ConvertToBase64(),
            BdRequest = Convert.ToBase64String(resContent),
            VolumeLabel = res.VolumeLabel,
            StorageName = res.StorageName,
            StorageNameBase64 = res.StorageName.ConvertToBase64(),
            StorageType = res.StorageType,
            CertExpired = certExpired,
            StorageShortName = res.StorageType == CspStorageTypes.Token ? res.TokenAppType?.Replace("_", " ") : res.StorageName
        };
    public static OutputDto ConvertOutputDto(this IShortCertRequestResult res, byte[] resContent, bool certExpired = false) =>
        new()
        {
            ContainerName = res.ContainerName.ConvertToBase64(),
            BdRequest = Convert.ToBase64String(resContent),
            CertExpired = certExpired
        };
}
