/*
 * Turns the process arguments into a Data record. It requires one argument with the protocol
 * prefix, splits that argument into a mode word and a payload, maps the mode, and then decodes the
 * payload. A payload that starts with "v2data=", or whose URL-safe decoded text starts with "id="
 * or contains "&auth=", becomes ApiCoreArgs plus a synthetic attribute string in DataText. Any
 * other payload is decoded as plain Base64 into DataText.
 */
using QuataVik.Legacy;
using QuataVik.Models;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyCommandArgumentParser(ILegacyDataEnvelopeParser dataEnvelopeParser)
    : ILegacyCommandArgumentParser
{
    private const string _protocolPrefix = "torterex:";

    public bool TryProcessCommandLine(string[] args, ref Data mainData, out ReturnValueFlag error)
    {
        error = ReturnValueFlag.Ok;
        // Exactly two entries are accepted and only args[1] is read. The next check requires at
        // least one character after the 9-character prefix, so an argument shorter than 10
        // characters fails with ErrorArgRead.
        if (args.Length != 2)
        {
            error = ReturnValueFlag.ErrorArgRead;
            return false;
        }

        var encodedArg = args[1] ?? string.Empty;
        if (encodedArg.Length < _protocolPrefix.Length + 1)
        {
            error = ReturnValueFlag.ErrorArgRead;
            return false;
        }

        if (!encodedArg.StartsWith(_protocolPrefix, StringComparison.OrdinalIgnoreCase))
        {
            error = ReturnValueFlag.ErrorArgRead;
            return false;
        }

        return TryGetDeviceArgData(encodedArg, ref mainData, out error);
    }

    public bool TryGetMainParameters(ref Data mainData, out string mainServer, out string language)
    {
        return dataEnvelopeParser.TryGetMainParameters(mainData.DataText ?? string.Empty, out mainServer, out language);
    }

    private bool TryGetDeviceArgData(string encodedArg, ref Data mainData, out ReturnValueFlag error)
    {
        error = ReturnValueFlag.Ok;

        // Both separators are searched from just after the prefix, and a literal space wins
        // whenever one is present, even if "%20" occurs earlier. For example,
        // "torterex:Sign%20abc" has no space, so pType is "sign" and the payload is "abc".
        var spaceSeparatorIndex = encodedArg.IndexOf(" ", _protocolPrefix.Length, StringComparison.Ordinal);
        var encodedSpaceSeparatorIndex = encodedArg.IndexOf("%20", _protocolPrefix.Length, StringComparison.Ordinal);

        int separatorIndex;
        string payloadBase64;
        if (spaceSeparatorIndex >= 0)
        {
            separatorIndex = spaceSeparatorIndex;
            payloadBase64 = encodedArg[(spaceSeparatorIndex + " ".Length)..];
        }
        else if (encodedSpaceSeparatorIndex >= 0)
        {
            separatorIndex = encodedSpaceSeparatorIndex;
            payloadBase64 = encodedArg[(encodedSpaceSeparatorIndex + "%20".Length)..];
        }
        else
        {
            separatorIndex = encodedArg.Length;
            payloadBase64 = string.Empty;
        }

        var pType = encodedArg[_protocolPrefix.Length..separatorIndex].ToLowerInvariant();
        if (!TryMapMode(pType, out var mode))
        {
            error = ReturnValueFlag.ErrorArgData;
            return false;
        }

        // BMode and DataBase64 are set before decoding, so they remain on mainData even if
        // decoding fails later.
        mainData.BMode = mode;
        mainData.DataBase64 = payloadBase64;

        // The 7 characters of "v2data=" are skipped. If the rest decodes to nothing, the whole
        // payload, prefix included, falls through to the checks below.
        if (!string.IsNullOrEmpty(payloadBase64) &&
            payloadBase64.StartsWith("v2data=", StringComparison.Ordinal))
        {
            var v2Decoded = Base64UrlDecode(payloadBase64[7..]);
            if (!string.IsNullOrEmpty(v2Decoded))
            {
                mainData.IsApiCore = true;
                mainData.ApiCoreArgs = ParseApiCoreArgs(v2Decoded);
                // Build a minimal dataText so the existing initialization flow works.
                mainData.DataText = BuildLegacyDataText(mainData.ApiCoreArgs);
                return true;
            }
        }

        // Try Base64 URL-safe first, fall back to plain Base64 for backward compat.
        var decodedUrlSafe = Base64UrlDecode(payloadBase64);
        // An empty payload decodes to empty here, skips this branch, and is accepted below with an
        // empty DataText.
        if (!string.IsNullOrEmpty(decodedUrlSafe) && (decodedUrlSafe.StartsWith("id=", StringComparison.Ordinal)
            || decodedUrlSafe.Contains("&auth=", StringComparison.Ordinal)))
        {
            mainData.IsApiCore = true;
            mainData.ApiCoreArgs = ParseApiCoreArgs(decodedUrlSafe);
            mainData.DataText = BuildLegacyDataText(mainData.ApiCoreArgs);
            return true;
        }

        // Plain Base64 decoding rejects URL-safe characters and missing padding, so a payload that
        // fails both decodings ends with ErrorArgData.
        if (!TryDecodeBase64Data(payloadBase64, out var plainText))
        {
            error = ReturnValueFlag.ErrorArgData;
            return false;
        }

        mainData.DataText = plainText;
        return true;
    }

    private static bool TryMapMode(string pType, out ModeFlag mode)
    {
        return ProtocolCommandRegistry.TryMapMode(pType, out mode);
    }

    private static bool TryDecodeBase64Data(string base64Str, out string plainText)
    {
        plainText = string.Empty;
        // Empty input counts as success with empty text, but input that decodes to an empty string
        // counts as failure.
        if (string.IsNullOrEmpty(base64Str))
        {
            return true;
        }

        try
        {
            plainText = Base64Decode(base64Str);
            return !string.IsNullOrEmpty(plainText);
        }
        catch
        {
            return false;
        }
    }

    private static string Base64Decode(string input)
    {
        var bytes = Convert.FromBase64String(input);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Decode Base64 URL-safe string (RFC 4648 §5) where '-' replaces '+'
    /// and '_' replaces '/', with no padding required.
    /// </summary>
    private static string Base64UrlDecode(string input)
    {
        // Padding adds (4 - length % 4) % 4 equals signs. A length of 10 gets 2 and a length of 8
        // gets none. A length of 9 gets 3, which Convert.FromBase64String rejects, so this method
        // returns empty instead of throwing.
        if (string.IsNullOrWhiteSpace(input))
            return string.Empty;

        // Restore standard Base64
        var standard = input.Replace('-', '+').Replace('_', '/');
        // Re-add padding
        standard = standard.PadRight(standard.Length + (4 - standard.Length % 4) % 4, '=');

        try
        {
            var bytes = Convert.FromBase64String(standard);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Splits on '&amp;' and matches each part by its prefix, so a repeated key overwrites the
    /// earlier value. The auth part is deserialized with Newtonsoft, and malformed JSON throws out
    /// of this method because nothing here catches it.
    /// </summary>
    private static ApiCoreArgs ParseApiCoreArgs(string data)
    {
        var parsed = new ApiCoreArgs();
        var parts = data.Split('&');
        foreach (var part in parts)
        {
            if (part.StartsWith("id=", StringComparison.Ordinal))
            {
                parsed.Id = part[3..];
                continue;
            }

            if (part.StartsWith("auth=", StringComparison.Ordinal))
            {
                var authJson = part[5..];
                parsed.Auth = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiCoreAuth>(authJson)
                    ?? new ApiCoreAuth();

                // Extract user id and audience from JWT token
                if (!string.IsNullOrEmpty(parsed.Auth.Bt))
                {
                    // Auth.Bt is read as a JWT. Url keeps its previous value when the aud claim is
                    // missing or empty.
                    parsed.IdUser = ExtractIdUserFromJwt(parsed.Auth.Bt);
                    var audience = ExtractAudienceFromJwt(parsed.Auth.Bt);
                    if (!string.IsNullOrEmpty(audience))
                    {
                        parsed.Url = audience;
                    }
                }
            }
        }

        return parsed;
    }

    private static string BuildLegacyDataText(ApiCoreArgs args)
    {
        // TryGetMainParameters later reads server and lang from this string through the envelope
        // parser. Values are inserted without escaping, so a quote in them makes that parse fail,
        // and an empty Url fails its non-blank server check.
        return $"type=\"SIGN_STORE\" profile=\"sign\" server=\"{args.Url}\" APICoreUrl=\"{args.Url}\" idUser=\"{args.IdUser}\" token=\"{args.Auth.Bt}\" tokenType=\"bearer\" location=\"CURRENT_USER\" thumbprint=\"\" lang=\"cs-CZ\" log=\"0\" infoMsg=\"0\" lockReport=\"0\"";
    }

    /// <summary>
    /// Extract user ID from JWT payload claims.
    /// </summary>
    private static string ExtractIdUserFromJwt(string token)
    {
        var claims = ExtractClaimsFromJwt(token);
        if (claims == null) return string.Empty;

        // Keys are tried in this order because the deserialized dictionary compares keys
        // case-sensitively. The first key present wins, and a null claim value gives an empty
        // string.
        foreach (var key in new[] { "UserId", "UserID", "idUser", "userid" })
        {
            if (claims.TryGetValue(key, out var val))
                return val?.ToString() ?? string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// Extract audience (API base URL) from JWT payload claims.
    /// </summary>
    private static string ExtractAudienceFromJwt(string token)
    {
        var claims = ExtractClaimsFromJwt(token);
        // An aud given as a JSON array deserializes to a JArray, so ToString returns its JSON text
        // rather than a single URL.
        if (claims != null && claims.TryGetValue("aud", out var aud))
            return aud?.ToString() ?? string.Empty;
        return string.Empty;
    }

    /// <summary>
    /// Decode JWT payload (second segment) and return as dictionary.
    /// JWT uses Base64 URL-safe encoding per RFC 7519, so we use Base64UrlDecode.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, object>? ExtractClaimsFromJwt(string token)
    {
        // The method returns null when there are fewer than two dot-separated segments or the
        // second segment does not decode. A payload that is not a JSON object makes
        // DeserializeObject throw.
        var parts = token.Split('.');
        if (parts.Length < 2) return null;

        var payload = Base64UrlDecode(parts[1]);
        if (string.IsNullOrEmpty(payload)) return null;

        return Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(payload);
    }
}
