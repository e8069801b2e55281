/*
 * Records the HTTP status of an external data request post, plus an optional code string read from
 * the JSON response body. It offers a 2xx success check and a check for the specific 413
 * FILE_METADATA_TOO_LARGE rejection.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuataVik.Services.Abstractions;

public sealed record ExternalDataRequestPostResult(int StatusCode, string? CodeType)
{
    public bool IsSuccessStatusCode => StatusCode is >= 200 and <= 299;

    public bool IsFileMetadataTooLarge => StatusCode == 413
        && string.Equals(CodeType, "FILE_METADATA_TOO_LARGE", StringComparison.Ordinal);

    public static ExternalDataRequestPostResult FromResponse(int statusCode, JToken? response)
    {
        // The property name is matched case-insensitively. The result is null when the body is not
        // a JSON object or has no such property.
        var codeType = response is JObject obj
            ? obj.Properties()
                .FirstOrDefault(property => string.Equals(property.Name, "codeType", StringComparison.OrdinalIgnoreCase))
                ?.Value
                .Value<string>()
            : null;

        return new ExternalDataRequestPostResult(statusCode, codeType);
    }

    public static ExternalDataRequestPostResult Success(int statusCode) => new(statusCode, null);
}
