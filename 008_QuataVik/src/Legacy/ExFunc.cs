/*
 * Turns the single URI-style launch argument into a mode and a payload, then parses that payload
 * against a configuration XmlData tree to fill device, signature, prescription, payment, POS and
 * e-podani process objects. The payload is an XML attribute list that is wrapped into a datainfo
 * element before parsing. Control runs from ProcessCommandLine to GetDeviceArgData (mode mapping,
 * ApiCore detection, base64 decoding) and then to a ParseData overload. That overload reads the
 * required type/profile attributes, finds the matching root, type and profile elements, and
 * resolves each profile param from the input or from its default. Failures are reported through
 * the shared MainForm, mostly by FailParse setting ReturnValue to ErrorDataParse and writing an
 * error log status. Helpers for version checks, localized strings, Sidexis byte patching,
 * QuickVision window messaging, CRC-16, base64/hex conversion and timed waits sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Principal;
using Microsoft.Win32;
using Velopack;
using NLog;
using Newtonsoft.Json;
using QuataVik.Models;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    internal class ExFunc
    {
        /// <summary>
        /// Scheme prefix a launch argument must start with, compared case-insensitively. Its
        /// 9-character length is also the offset where separator searches and MaskArgumentData
        /// begin, so the mode name always starts at index 9.
        /// </summary>
        private const string UriSchemePrefix = "torterex:";
        /// <summary>
        /// Marks a v2 ApiCore payload. The text after this prefix is base64url and decodes to an
        /// &amp;-separated list read by ParseApiCoreArgs.
        /// </summary>
        private const string ApiCoreV2DataPrefix = "v2data=";

        /// <summary>
        /// May be null. ApplyAppLogFlag, WriteParameterLog and the ProcessCommandLine catch test it
        /// directly, while every other use goes through LegacyMainForm and throws.
        /// </summary>
        private readonly MainForm _mainForm;
        private readonly ILegacyWindowInterop _windowInterop;
        
        /// <summary>
        /// Throws InvalidOperationException instead of yielding null. Because every caller runs
        /// inside a try block, a missing form ends in that caller's catch and a false or empty
        /// result.
        /// </summary>
        private MainForm LegacyMainForm =>
            _mainForm ?? throw new InvalidOperationException("ExFunc requires MainForm for legacy runtime operations.");

        internal ExFunc(MainForm mForm, ILegacyWindowInterop? windowInterop = null)
        {
            _mainForm = mForm;
            // Falls back to the platform window interop when none is injected, so FindWindow,
            // SendMessage and ShowWindow calls always have a target object.
            _windowInterop = windowInterop ?? new Infrastructure.PlatformServices.LegacyWindowInterop();
        }

        /// <summary>
        /// Turns application logging on only for log="1" exactly; a missing attribute, "true" or
        /// "01" all switch it off. Does nothing when no form is attached.
        /// </summary>
        private void ApplyAppLogFlag(XElement eData)
        {
            if (_mainForm == null)
            {
                return;
            }

            _mainForm.AppLogEnabled = string.Equals(
                GetAttributeValue(eData, "log"),
                "1",
                StringComparison.Ordinal);
        }

        /// <summary>
        /// Validates the command line in a fixed order: argument count, length, scheme prefix, then
        /// payload decoding through GetDeviceArgData, which fills mainData. Count, length, prefix
        /// and exception failures set ErrorArgRead, while a payload failure sets ErrorArgData, and
        /// each rejection logs its own stage code. args[0] and the masked argument are logged only
        /// after everything succeeds.
        /// </summary>
        public bool ProcessCommandLine(string[] args, ref Data mainData)
        {
            try
            {
                var mainForm = LegacyMainForm;
                // Logs the raw argument count before any check, so a rejected call still leaves
                // the count in the log file.
                mainForm.IoFunc.WriteLogFile("ARG", args.Length.ToString());

                // Exactly two entries are required, and only args[1] carries the URI; one, three
                // or more arguments are all rejected the same way.
                if (args.Length != 2)
                {
                    mainForm.ReturnValue = ReturnValueFlag.ErrorArgRead;
                    logger.Error("stage=exfunc_process_command_line code=ARG_COUNT_INVALID");
                    return false;
                }

                var argument = args[1];
                // Requires at least one character after the 9-character prefix: "torterex:" alone
                // fails here, while "torterex:x" reaches the prefix check.
                if (string.IsNullOrEmpty(argument) || argument.Length < UriSchemePrefix.Length + 1)
                {
                    mainForm.ReturnValue = ReturnValueFlag.ErrorArgRead;
                    logger.Error("stage=exfunc_process_command_line code=ARG_TOO_SHORT");
                    return false;
                }

                // Case-insensitive, so "TORTEREX:sign" is accepted; GetDeviceArgData later
                // lowercases the mode name.
                if (!argument.StartsWith(UriSchemePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    mainForm.ReturnValue = ReturnValueFlag.ErrorArgRead;
                    logger.Error("stage=exfunc_process_command_line code=ARG_PREFIX_INVALID");
                    return false;
                }

                if (!GetDeviceArgData(argument, ref mainData))
                {
                    mainForm.ReturnValue = ReturnValueFlag.ErrorArgData;
                    logger.Error("stage=exfunc_process_command_line code=ARG_DATA_PARSE_FAIL");
                    return false;
                }

                mainForm.IoFunc.WriteLogFile("ARG0", args[0] ?? string.Empty);
                // The argument is logged through MaskArgumentData, so everything after the first
                // space or '%' past the prefix becomes "***".
                mainForm.IoFunc.WriteLogFile("ARG1", MaskArgumentData(argument));
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                if (_mainForm != null)
                {
                    _mainForm.ReturnValue = ReturnValueFlag.ErrorArgRead;
                }

                return false;
            }
        }

        /// <summary>
        /// Splits the URI into a mode name and an encoded payload, maps the mode, and stores the
        /// raw payload in DataBase64. It then tries three decodings in order: explicit v2 ApiCore,
        /// heuristic ApiCore, and plain base64 for the legacy attribute list. Both ApiCore branches
        /// also synthesize DataText so later parsing sees a normal sign request. Returns false for
        /// an unknown mode or an undecodable legacy payload.
        /// </summary>
        internal bool GetDeviceArgData(string pArg, ref Data mainData)
        {
            try
            {
                if (string.IsNullOrEmpty(pArg))
                {
                    logger.Error("stage=exfunc_get_device_arg_data code=ARG_EMPTY");
                    return false;
                }

                // Both separators are searched from index 9, and a literal space wins even when
                // "%20" occurs earlier. Example: "torterex:sign%20QUJD" has no space, so typeEnd
                // is 13, the mode is "sign" and argData is "QUJD".
                var spaceIndex = pArg.IndexOf(" ", UriSchemePrefix.Length, StringComparison.Ordinal);
                var encodedSpaceIndex = pArg.IndexOf("%20", UriSchemePrefix.Length, StringComparison.Ordinal);

                int typeEnd;
                string argData;
                if (spaceIndex >= 0)
                {
                    typeEnd = spaceIndex;
                    argData = pArg.Substring(spaceIndex + " ".Length);
                }
                else if (encodedSpaceIndex >= 0)
                {
                    typeEnd = encodedSpaceIndex;
                    argData = pArg.Substring(encodedSpaceIndex + "%20".Length);
                }
                else
                {
                    // With no separator, the whole remainder is the mode and the payload is empty.
                    // For "torterex:test" the mode is Test and DataText ends up empty, because
                    // DecodeBase64Data treats empty input as success.
                    typeEnd = pArg.Length;
                    argData = string.Empty;
                }

                // Lowercased here, so the switch in TryMapModeFromUri only needs lowercase keys.
                var uriType = pArg.Substring(UriSchemePrefix.Length, typeEnd - UriSchemePrefix.Length).ToLowerInvariant();
                if (!TryMapModeFromUri(uriType, out var mode))
                {
                    logger.Error("stage=exfunc_get_device_arg_data code=MODE_UNSUPPORTED type={Type}", uriType);
                    return false;
                }

                mainData.BMode = mode;
                // DataBase64 keeps the still-encoded payload text whichever branch is taken below,
                // including the ApiCore branches.
                mainData.DataBase64 = argData;

                // v2 branch: only the text after "v2data=" is base64url-decoded. If that decodes
                // to nothing, control falls through to the heuristic and legacy checks, which run
                // on the whole argData.
                if (!string.IsNullOrEmpty(argData) && argData.StartsWith(ApiCoreV2DataPrefix, StringComparison.Ordinal))
                {
                    var v2Data = Base64UrlDecode(argData.Substring(ApiCoreV2DataPrefix.Length));
                    if (!string.IsNullOrEmpty(v2Data))
                    {
                        mainData.IsApiCore = true;
                        logger.Info("stage=exfunc_get_device_arg_data code=APICORE_V2_DETECTED");
                        mainData.ApiCoreArgs = ParseApiCoreArgs(v2Data);
                        // DataText is replaced with a synthesized sign attribute list, so
                        // InitXmlData and ParseData handle an ApiCore launch like a legacy sign
                        // payload.
                        mainData.DataText = BuildLegacySignDataText(mainData.ApiCoreArgs);
                        return true;
                    }
                }

                // Heuristic branch: any payload whose base64url decoding starts with "id=" or
                // contains "&auth=" is treated as ApiCore. Standard base64 characters '+' and '/'
                // pass Base64UrlDecode unchanged, so a legacy payload that happens to decode to
                // such text also lands here.
                var decodedData = Base64UrlDecode(argData);
                if (!string.IsNullOrEmpty(decodedData) && (decodedData.StartsWith("id=") || decodedData.Contains("&auth=")))
                {
                    mainData.IsApiCore = true;
                    logger.Info("stage=exfunc_get_device_arg_data code=APICORE_HEURISTIC_DETECTED");
                    mainData.ApiCoreArgs = ParseApiCoreArgs(decodedData);
                    mainData.DataText = BuildLegacySignDataText(mainData.ApiCoreArgs);
                    return true;
                }

                // Legacy path: strict base64 decoding of the attribute list into DataText. An
                // empty argData succeeds with empty DataText; invalid base64 yields empty text and
                // fails.
                if (!DecodeBase64Data(ref argData, ref mainData.DataText))
                {
                    logger.Error("stage=exfunc_get_device_arg_data code=BASE64_DECODE_FAIL");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Builds the datainfo element from DataText for every supported mode. Disabled or any
        /// other mode returns false, and malformed attribute text makes XElement.Parse throw, which
        /// the catch turns into false. Example: DataText server="a" lang="cs-CZ" becomes an element
        /// with those two attributes.
        /// </summary>
        internal bool InitXmlData(ref XElement eData, ref Data mainData)
        {
            try
            {
                switch (mainData.BMode)
                {
                    case ModeFlag.Init:
                    case ModeFlag.Check:
                    case ModeFlag.Test:
                    case ModeFlag.Terminal:
                    case ModeFlag.ProcessRvg:
                    case ModeFlag.ProcessSign:
                    case ModeFlag.ProcessPrescription:
                    case ModeFlag.ProcessEpoukaz:
                    case ModeFlag.ProcessPayment:
                    case ModeFlag.ProcessFiskalPro:
                    case ModeFlag.ProcessCSSZePodani:
                        eData = ParsePayloadElement(WrapPayload(mainData.DataText));
                        return true;

                    default:
                        logger.Error("stage=exfunc_init_xml_data code=MODE_UNSUPPORTED mode={Mode}", mainData.BMode);
                        return false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// An empty input counts as success with empty output. Otherwise Base64Decode does the work
        /// and returns empty for invalid base64, which is reported as failure. base64Str is passed
        /// by ref but never changed.
        /// </summary>
        internal bool DecodeBase64Data(ref string base64Str, ref string plainText)
        {
            try
            {
                if (string.IsNullOrEmpty(base64Str))
                {
                    plainText = string.Empty;
                    return true;
                }

                plainText = Base64Decode(base64Str);
                var decoded = !string.IsNullOrEmpty(plainText);
                if (!decoded)
                {
                    logger.Error("stage=exfunc_decode_base64_data code=EMPTY_OUTPUT");
                }

                return decoded;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Reads only the second dot-separated segment of the token: it base64url-decodes it and
        /// deserializes the JSON into a dictionary. Returns null for fewer than two segments, an
        /// undecodable segment or invalid JSON. Values are Json.NET objects, so callers turn them
        /// into text with ToString.
        /// </summary>
        private Dictionary<string, object>? ExtractClaimsFromJwt(string token)
        {
            try
            {
                var parts = token.Split('.');
                if (parts.Length < 2)
                {
                    return null;
                }

                var payload = Base64UrlDecode(parts[1]);
                if (string.IsNullOrEmpty(payload))
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<Dictionary<string, object>>(payload);
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to extract claims from JWT");
                return null;
            }
        }

        /// <summary>
        /// Tries four claim spellings in a fixed order because the dictionary compares keys
        /// case-sensitively. The first key present wins even when its value is null, which then
        /// yields an empty string rather than trying the next spelling.
        /// </summary>
        private string ExtractIdUserFromJwt(string token)
        {
            var claims = ExtractClaimsFromJwt(token);
            if (claims != null)
            {
                foreach (var claimName in new[] { "UserId", "UserID", "idUser", "userid" })
                {
                    if (claims.TryGetValue(claimName, out var claimValue))
                    {
                        return claimValue?.ToString() ?? string.Empty;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the token's "aud" claim as text, or empty when the token or the claim is
        /// missing.
        /// </summary>
        private string ExtractAudienceFromJwt(string token)
        {
            var claims = ExtractClaimsFromJwt(token);
            if (claims != null && claims.TryGetValue("aud", out var audience))
            {
                return audience?.ToString() ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits the decoded ApiCore text on '&amp;' and recognizes only "id=" and "auth=" items;
        /// others are ignored, and a later duplicate overwrites an earlier one. Example:
        /// "id=abc&amp;x=1" gives Id "abc" with default Auth and IdUser. A JSON error in auth is
        /// logged and leaves Auth as it was.
        /// </summary>
        private ApiCoreArgs ParseApiCoreArgs(string data)
        {
            var apiCoreArgs = new ApiCoreArgs();
            foreach (var item in data.Split('&'))
            {
                if (item.StartsWith("id="))
                {
                    apiCoreArgs.Id = item.Substring(3);
                }
                else if (item.StartsWith("auth="))
                {
                    var authJson = item.Substring(5);
                    try
                    {
                        // A JSON "null" deserializes to null, so an empty ApiCoreAuth is
                        // substituted to keep the Bt check below from dereferencing null.
                        apiCoreArgs.Auth = JsonConvert.DeserializeObject<ApiCoreAuth>(authJson) ?? new ApiCoreAuth();
                        if (!string.IsNullOrEmpty(apiCoreArgs.Auth.Bt))
                        {
                            apiCoreArgs.IdUser = ExtractIdUserFromJwt(apiCoreArgs.Auth.Bt);
                            var audience = ExtractAudienceFromJwt(apiCoreArgs.Auth.Bt);
                            if (!string.IsNullOrEmpty(audience))
                            {
                                // Url is replaced only by a non-empty audience claim; otherwise it
                                // keeps whatever the ApiCoreArgs constructor gave it.
                                apiCoreArgs.Url = audience;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Failed to parse auth JSON");
                    }
                }
            }

            return apiCoreArgs;
        }

        /// <summary>
        /// Produces the same attribute-list form a legacy sign payload has, so WrapPayload can
        /// parse it. Url feeds both server and APICoreUrl, and Bt becomes the bearer token.
        /// thumbprint is empty and the log, infoMsg and lockReport flags are "0", so
        /// ApplyAppLogFlag turns logging off for ApiCore launches.
        /// </summary>
        private static string BuildLegacySignDataText(ApiCoreArgs args)
        {
            return $"type=\"SIGN_STORE\" profile=\"sign\" server=\"{args.Url}\" APICoreUrl=\"{args.Url}\" idUser=\"{args.IdUser}\" token=\"{args.Auth.Bt}\" tokenType=\"bearer\" location=\"CURRENT_USER\" thumbprint=\"\" lang=\"cs-CZ\" log=\"0\" infoMsg=\"0\" lockReport=\"0\"";
        }

        private static bool TryMapModeFromUri(string uriType, out ModeFlag mode)
        {
            // Maps the lowercase URI mode names to modes, with "pos" mapping to ProcessFiskalPro
            // and "epodani" to ProcessCSSZePodani. Any other name maps to Disabled, which the
            // return treats as unsupported, so Disabled can never be requested from a URI.
            mode = uriType switch
            {
                "test" => ModeFlag.Test,
                "check" => ModeFlag.Check,
                "init" => ModeFlag.Init,
                "terminal" => ModeFlag.Terminal,
                "rvg" => ModeFlag.ProcessRvg,
                "sign" => ModeFlag.ProcessSign,
                "prescription" => ModeFlag.ProcessPrescription,
                "epoukaz" => ModeFlag.ProcessEpoukaz,
                "payment" => ModeFlag.ProcessPayment,
                "pos" => ModeFlag.ProcessFiskalPro,
                "epodani" => ModeFlag.ProcessCSSZePodani,
                _ => ModeFlag.Disabled
            };

            return mode != ModeFlag.Disabled;
        }

        /// <summary>
        /// Looks up &lt;language value=lng&gt;&lt;resource id=resId value=...&gt; under the "rvg"
        /// element, matching language and id case-insensitively. If the requested language has no
        /// section at all, it retries once with "cs-CZ". If the section exists but lacks the
        /// resource, the result is empty with no fallback. The cs-CZ exclusion stops the recursion.
        /// </summary>
        internal string GetXmlLocalizedString(XmlData? xmlData, string resId, string lng)
        {
            try
            {
                var rvg = xmlData?.XmlDoc?.Element("rvg");
                if (rvg == null)
                {
                    return string.Empty;
                }

                if (TryGetLocalizedResource(rvg, resId, lng, out var localizedValue))
                {
                    return localizedValue;
                }

                var hasLanguage = TryHasLanguageSection(rvg, lng);
                if (!hasLanguage && !string.Equals(lng, "cs-CZ", StringComparison.OrdinalIgnoreCase))
                {
                    return GetXmlLocalizedString(xmlData, resId, "cs-CZ");
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the root's "version" child into xmlVersion and succeeds only when it is
        /// non-empty; on failure xmlVersion keeps its old value.
        /// </summary>
        internal bool GetVersionXml(ref XmlData xmlData, ref string xmlVersion)
        {
            try
            {
                if (!TryGetRequiredRootElementValue(xmlData, "version", out var version))
                {
                    return false;
                }

                xmlVersion = version;
                return !string.IsNullOrEmpty(xmlVersion);
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Reads the file version of the executing assembly's file. Returns false when that version
        /// is empty or the lookup throws.
        /// </summary>
        internal bool GetApplicationVersion(ref string appVersion)
        {
            try
            {
                var versionData = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                appVersion = versionData.FileVersion;
                return !string.IsNullOrEmpty(appVersion);
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal bool CheckVersions(ref string xmlVersion, ref string appVersion)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(xmlVersion) || string.IsNullOrWhiteSpace(appVersion))
                {
                    return false;
                }

                if (!Version.TryParse(xmlVersion, out var xmlParsedVersion) ||
                    !Version.TryParse(appVersion, out var appParsedVersion))
                {
                    return false;
                }

                return appParsedVersion < xmlParsedVersion;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as GetVersionXml for the root's "url" child: xmlSetupPath changes only on
        /// success.
        /// </summary>
        internal bool GetSetupPath(ref XmlData xmlData, ref string xmlSetupPath)
        {
            try
            {
                if (!TryGetRequiredRootElementValue(xmlData, "url", out var setupPath))
                {
                    return false;
                }

                xmlSetupPath = setupPath;
                return !string.IsNullOrEmpty(xmlSetupPath);
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        private static bool TryGetRequiredRootElementValue(XmlData xmlData, string elementName, out string value)
        {
            // The null-conditional chain turns a missing document, root or child into an empty
            // string, so absence and an empty element both return false.
            value = xmlData?.XmlDoc?.Root?.Element(elementName)?.Value ?? string.Empty;
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Strips diacritics by decomposing to FormD and deleting every NonSpacingMark character.
        /// Example: "Žluťoučký" becomes "Zlutoucky". The result is left in decomposed form, and a
        /// null input lands in the catch and returns empty.
        /// </summary>
        internal string ConvertNationalCharacters(string data)
        {
            try
            {
                var normalized = data.Normalize(NormalizationForm.FormD);
                var builder = new StringBuilder(normalized);
                for (int i = 0; i < builder.Length; i++)
                {
                    var category = CharUnicodeInfo.GetUnicodeCategory(builder[i]);
                    if (category == UnicodeCategory.NonSpacingMark)
                    {
                        builder.Remove(i, 1);
                        // Steps back after a removal so the character that shifted into position i
                        // is examined too; without this, two adjacent marks would leave the second
                        // one in place.
                        i--;
                    }
                }

                return builder.ToString();
            }
            catch (Exception e)
            {
                logger.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Splits at the first '?' into request and escaped parameter text. Example:
        /// "svc/get?a=1&amp;b=2" gives request "svc/get" and parameter "a%3D1%26b%3D2", because the
        /// whole query is escaped as one value. A missing '?', or nothing before or after it,
        /// returns false.
        /// </summary>
        internal bool SplitWebServiceData(string wsData, ref string wsRequest, ref string wsParam)
        {
            try
            {
                if (string.IsNullOrEmpty(wsData))
                {
                    return false;
                }

                var n = wsData.IndexOf("?");
                if (n < 0)
                {
                    return false;
                }

                wsRequest = wsData.Substring(0, n);
                wsParam = Uri.EscapeDataString(wsData.Substring(n + 1));

                if (string.IsNullOrEmpty(wsRequest) || string.IsNullOrEmpty(wsParam))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Patches the computer name into FileData only when the Sidexis wildcard bytes occur. Data
        /// without the wildcard is left as is and reported as success; a name lookup or patch
        /// failure returns false.
        /// </summary>
        internal bool UpdateRvgSidexisComputerName(ref DeviceProcessInfo devProcInfo)
        {
            try
            {
                var cName = string.Empty;
                var wIndex = -1;

                wIndex = SearchBytes(devProcInfo.FileData, LegacyExConstants.SidexisComputerNameWildcard);
                if (wIndex < 0)
                {
                    return true;
                }

                if (!GetComputerName(ref cName))
                {
                    return false;
                }

                if (!UpdateSidexisComputerName(ref devProcInfo, ref cName, wIndex))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Naive forward search that returns the first index where every byte of search matches, or
        /// -1. Null or empty arrays give -1. When search is longer than source, limit is negative
        /// and the loop never runs. Example: source {1,2,3,2,3}, search {2,3} returns 1.
        /// </summary>
        internal int SearchBytes(byte[]? source, byte[]? search)
        {
            try
            {
                if (source == null || source.Length == 0 || search == null || search.Length == 0)
                {
                    return -1;
                }

                var searchLength = search.Length;
                var limit = source.Length - searchLength;
                for (var i = 0; i <= limit; i++)
                {
                    var matched = true;
                    for (var j = 0; j < searchLength; j++)
                    {
                        if (search[j] != source[i + j])
                        {
                            matched = false;
                            break;
                        }
                    }

                    if (matched)
                    {
                        return i;
                    }
                }

                return -1;
            }
            catch
            {
                return -1;
            }
        }

        internal bool GetComputerName(ref string cName)
        {
            try
            {
                // Uses Environment.MachineName and fails only when that is empty or throws.
                cName = Environment.MachineName;
                return !string.IsNullOrEmpty(cName);
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Replaces the three bytes at wIndex with a zero byte, the name's bytes and another zero
        /// byte, growing the array by name length minus one. It then rewrites the length byte that
        /// follows the mailslot end marker. FileData is swapped for the new array only when both
        /// steps succeed, so a failure leaves the original bytes untouched.
        /// </summary>
        internal bool UpdateSidexisComputerName(ref DeviceProcessInfo devProcInfo, ref string cName, int wIndex)
        {
            try
            {
                if (devProcInfo.FileData == null ||
                    devProcInfo.FileData.Length == 0 ||
                    string.IsNullOrEmpty(cName) ||
                    wIndex < 0)
                {
                    return false;
                }

                // Worked example: a length of 20, wIndex 5 and name "PC1" give a 22-byte array.
                // Old bytes 0–4 are kept, byte 5 stays 0, bytes 6–8 hold "PC1", byte 9 stays 0,
                // and old bytes 8–19 land at 10–21.
                var npDataRvg = new byte[devProcInfo.FileData.Length - 1 + cName.Length];
                Array.Copy(devProcInfo.FileData, npDataRvg, wIndex);
                // Copies cName.Length bytes of the UTF-8 encoding, so the byte count written
                // equals the character count of the name.
                Array.Copy(Encoding.UTF8.GetBytes(cName), 0, npDataRvg, wIndex + 1, cName.Length);
                Array.Copy(devProcInfo.FileData, wIndex + 3, npDataRvg, wIndex + cName.Length + 2, devProcInfo.FileData.Length - (wIndex + 3));

                // The marker is searched in the patched array, so its position already includes
                // the length change from the inserted name.
                var startIndex = GetSidexisShowPatientMailslotStartIndex(npDataRvg);
                if (startIndex < 0 || startIndex >= npDataRvg.Length)
                {
                    return false;
                }

                // The byte after the marker receives the remaining length from that position,
                // truncated to a byte by the cast. Example: a length of 22 and startIndex 15 store
                // 7, while a remainder of 300 would store 44.
                npDataRvg[startIndex] = (byte)(npDataRvg.Length - startIndex);

                devProcInfo.FileData = npDataRvg;
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the index just after the first occurrence of the two-byte Sidexis mailslot end
        /// marker, or -1. A marker in the last two bytes returns the array length, which the caller
        /// rejects as out of range.
        /// </summary>
        internal int GetSidexisShowPatientMailslotStartIndex(byte[]? source)
        {
            try
            {
                if (source == null || source.Length < 2)
                {
                    return -1;
                }

                for (var i = 0; i < source.Length - 1; i++)
                {
                    if (source[i] == LegacyExConstants.SidexisMailslotEndChars[0] &&
                        source[i + 1] == LegacyExConstants.SidexisMailslotEndChars[1])
                    {
                        return i + 2;
                    }
                }

                return -1;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return -1;
            }
        }

        /// <summary>
        /// Resolves the '|'-separated ExePath into the entries whose files exist. Returns true only
        /// when at least one remains.
        /// </summary>
        internal bool GetProcessExeList(ref DeviceProcessInfo pDevInfo, ref List<string>? pList)
        {
            try
            {
                pList ??= new List<string>();
                // The clear matters when GetProcessExe fails early on an empty path: the caller
                // then sees an empty list instead of stale entries.
                pList.Clear();

                if (!GetProcessExe(pDevInfo.ExePath, ref pList))
                {
                    return false;
                }

                if (!UpdateProcessList(ref pList))
                {
                    return false;
                }

                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal bool GetProcessExe(string pProcPath, ref List<string>? pList)
        {
            try
            {
                if (string.IsNullOrEmpty(pProcPath))
                {
                    return false;
                }

                // No trimming or filtering: "a.exe||b.exe" yields three entries including an empty
                // one, and the existence check drops whichever entries do not pass.
                pList = pProcPath.Split('|').ToList();
                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal bool UpdateProcessList(ref List<string>? pList)
        {
            try
            {
                if (pList == null)
                {
                    return false;
                }

                // Walks backwards so RemoveAt never shifts an element that has not been checked
                // yet.
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    if (!LegacyMainForm.IoFunc.CheckFileExists(pList[i]))
                    {
                        pList.RemoveAt(i);
                    }
                }

                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Folder counterpart of GetProcessExeList: DataPath is split on '|' and filtered by
        /// CheckFolderExists.
        /// </summary>
        internal bool GetDataPathList(ref DeviceProcessInfo pDevInfo, ref List<string>? pList)
        {
            try
            {
                pList ??= new List<string>();
                pList.Clear();

                if (!GetDataFolder(pDevInfo.DataPath, ref pList))
                {
                    return false;
                }

                if (!UpdateFolderList(ref pList))
                {
                    return false;
                }

                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal bool GetDataFolder(string? pDataFolder, ref List<string>? pList)
        {
            try
            {
                if (string.IsNullOrEmpty(pDataFolder))
                {
                    return false;
                }

                // Like GetProcessExe, keeps empty and untrimmed segments for the folder check to
                // filter.
                pList = pDataFolder.Split('|').ToList();
                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal bool UpdateFolderList(ref List<string>? pList)
        {
            try
            {
                if (pList == null)
                {
                    return false;
                }

                // Backward iteration for the same reason as UpdateProcessList: removals must not
                // skip unvisited entries.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    if (!LegacyMainForm.IoFunc.CheckFolderExists(pList[i]))
                    {
                        pList.RemoveAt(i);
                    }
                }

                return pList != null && pList.Count > 0;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Polls every 250 ms until the "MjLinkWndClass" window exists and the "JULIE" window has
        /// at least one child, or until WinApiTimeoutMs elapses. The sleep comes first, so even an
        /// immediate match takes about 250 ms. On timeout it returns false, and hWnd/mWnd hold the
        /// handles found on the last pass.
        /// </summary>
        internal bool FindQuickVisionWindow(ref IntPtr hWnd, ref IntPtr mWnd)
        {
            try
            {
                var hWndWait = true;
                hWnd = IntPtr.Zero;
                mWnd = IntPtr.Zero;

                var dtStart = DateTime.Now;
                while (hWndWait)
                {
                    Thread.Sleep(250);
                    hWnd = _windowInterop.FindWindow("MjLinkWndClass", null);
                    mWnd = _windowInterop.FindWindow("JULIE", null);

                    // mWnd is checked only through HasWindowChild, which returns false for a zero
                    // handle, so both windows are required for success.
                    if (hWnd != IntPtr.Zero && HasWindowChild(mWnd))
                    {
                        return true;
                    }

                    var elapsedTime = DateTime.Now - dtStart;
                    // Elapsed time is checked after each failed pass, so the total wait can run up
                    // to one poll interval past the timeout.
                    if ((int)elapsedTime.TotalMilliseconds >= LegacyQuickvisionConstants.WinApiTimeoutMs)
                    {
                        hWndWait = false;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Builds the patient text from the ID, FIRSTNAME, LASTNAME and BIRTHDATE parameters and
        /// sends it to hWnd. Only the ID is required; the other values go in as GetParameter
        /// returns them.
        /// </summary>
        internal bool SendQuickVisionMessage(ref DeviceProcessInfo pDevInfo, ref IntPtr hWnd, ref IntPtr mWnd)
        {
            try
            {
                var patientIdValue = pDevInfo.GetParameter("ID");
                var firstName = pDevInfo.GetParameter("FIRSTNAME");
                var lastName = pDevInfo.GetParameter("LASTNAME");
                var birthDate = pDevInfo.GetParameter("BIRTHDATE");

                if (string.IsNullOrEmpty(patientIdValue))
                {
                    return false;
                }

                // The ID appears twice, with last name before first name. Example: ID 42 gives
                // "/PA:42,LAST,FIRST,42,BIRTH".
                var sendData = string.Format(
                    "/{0}:{1},{2},{3},{4},{5}",
                    "PA",
                    patientIdValue,
                    lastName,
                    firstName,
                    patientIdValue,
                    birthDate);
                Thread.Sleep(LegacyQuickvisionConstants.WinApiWaitMs);
                // Waits WinApiWaitMs first, then sends the text with message code 12 and a zero
                // wParam to the link window.
                _windowInterop.SendMessage(hWnd, 12, IntPtr.Zero, sendData);

                // Show code 3 and the foreground request are applied only when the main window was
                // found; the message has already been sent either way.
                if (mWnd != IntPtr.Zero)
                {
                    _windowInterop.ShowWindow(mWnd, 3);
                    _windowInterop.SetForegroundWindow(mWnd);
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Asks for the first child of parentWnd with no class or title filter. Any child counts,
        /// and a zero parent returns false without calling the interop.
        /// </summary>
        internal bool HasWindowChild(IntPtr parentWnd)
        {
            try
            {
                var hWnd = IntPtr.Zero;
                if (parentWnd == IntPtr.Zero)
                {
                    return false;
                }

                hWnd = _windowInterop.FindWindowEx(parentWnd, IntPtr.Zero, null, null);
                return hWnd != IntPtr.Zero;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Parses DataText with InitXmlData and requires non-empty "server" and "lang" attributes.
        /// An XML or mode failure sets ErrorInitXmlData, a missing attribute sets ErrorDataParse,
        /// and an exception returns false without touching ReturnValue.
        /// </summary>
        internal bool GetMainParameters(ref Data mainData, ref string mServer, ref string mLang)
        {
            try
            {
                var eData = new XElement("Data");
                if (!InitXmlData(ref eData, ref mainData))
                {
                    LegacyMainForm.ReturnValue = ReturnValueFlag.ErrorInitXmlData;
                    return false;
                }

                mServer = GetAttributeValue(eData, "server");
                mLang = GetAttributeValue(eData, "lang");

                if (string.IsNullOrEmpty(mServer) || string.IsNullOrEmpty(mLang))
                {
                    LegacyMainForm.ReturnValue = ReturnValueFlag.ErrorDataParse;
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        internal string GetRequestStateString(RequestState reqState)
        {
            try
            {
                // Maps each RequestState to its log text; any other value, including an undefined
                // numeric cast, gives the fallback text.
                return reqState switch
                {
                    RequestState.Open => "OPEN",
                    RequestState.Success => "SUCCESS",
                    RequestState.Error => "ERROR",
                    _ => "UNKOWN"
                };
            }
            catch
            {
                return "UNKOWN";
            }
        }

        /// <summary>
        /// Searches only the first language section whose "value" matches case-insensitively; a
        /// later duplicate section is never consulted. A matched resource without a "value"
        /// attribute still returns true with an empty string.
        /// </summary>
        private static bool TryGetLocalizedResource(XElement root, string resourceId, string language, out string value)
        {
            value = string.Empty;

            foreach (var langItem in root.Elements("language"))
            {
                if (!string.Equals(langItem.Attribute("value")?.Value, language, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (var resourceItem in langItem.Elements("resource"))
                {
                    if (!string.Equals(resourceItem.Attribute("id")?.Value, resourceId, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    value = resourceItem.Attribute("value")?.Value ?? string.Empty;
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Reports whether any language section matches. GetXmlLocalizedString uses this to tell
        /// "language absent" (fall back to cs-CZ) from "resource absent" (return empty).
        /// </summary>
        private static bool TryHasLanguageSection(XElement root, string language)
        {
            foreach (var langItem in root.Elements("language"))
            {
                if (string.Equals(langItem.Attribute("value")?.Value, language, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Bitwise CRC-16 with the CCITT polynomial 0x1021, initial value 0, most significant bit
        /// first and no final XOR. Example: the single byte 0x01 gives 0x1021, and "123456789" in
        /// ASCII gives 0x31C3. An empty array returns 0.
        /// </summary>
        internal ushort Calc(byte[] data)
        {
            var crc = (ushort)0;
            for (var i = 0; i < data.Length; i++)
            {
                // Each byte enters the high half of the register, so the top bit tested below is
                // that byte's most significant bit.
                crc ^= (ushort)(data[i] << 8);
                for (var j = 0; j < 8; j++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }

            return crc;
        }

        /// <summary>
        /// Table-driven form of the same CRC as Calc, with the same results for the same input. The
        /// 256-entry table is rebuilt on every call: entry i is the CRC of the single byte i
        /// starting from zero.
        /// </summary>
        internal ushort CalculateCrc16Ccitt(byte[] bytes)
        {
            var table = new ushort[256];
            ushort value;
            ushort temp;

            for (var i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = (ushort)(i << 8);
                for (var j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x8000) != 0)
                    {
                        value = (ushort)((value << 1) ^ 0x1021);
                    }
                    else
                    {
                        value <<= 1;
                    }

                    temp <<= 1;
                }

                table[i] = value;
            }

            ushort crc = 0;
            for (var i = 0; i < bytes.Length; ++i)
            {
                // Shifts one byte out of the register and folds in the table entry chosen by the
                // outgoing high byte XORed with the input byte, replacing eight bitwise steps.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xFF & bytes[i])) & 0xFF]);
            }

            return crc;
        }

        /// <summary>
        /// Checks that every public field name of obj's type appears as a quoted name somewhere in
        /// the response, ignoring case. Example: a field Amount requires the substring "amount" in
        /// quotes. Properties are not checked, a type with no public fields passes, and a null
        /// response throws into the catch and returns false.
        /// </summary>
        internal bool CheckResponseData(object obj, string responseData)
        {
            try
            {
                var fields = obj.GetType().GetFields();
                foreach (var field in fields)
                {
                    var target = $"\"{field.Name}\"";
                    if (!responseData.ToLower().Contains(target.ToLower()))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return false;
            }
        }

        internal TerminalType GetTerminalType(string terminalType)
        {
            try
            {
                // Underscores are removed before a case-insensitive enum parse, so "SOME_TYPE" is
                // tried as "SOMETYPE". Enum.TryParse also accepts numeric text, which yields that
                // number even if no member has it. Null or unparsable text gives Unknown.
                if (Enum.TryParse<TerminalType>(terminalType?.Replace("_", string.Empty), true, out var value))
                {
                    return value;
                }
                else
                {
                    return TerminalType.Unknown;
                }
            }
            catch
            {
                return TerminalType.Unknown;
            }
        }

        internal PosProcessType GetPosProcessType(string processType)
        {
            try
            {
                // Unlike GetTerminalType, the text is parsed as it is, without removing
                // underscores. Unparsable text gives None.
                if (Enum.TryParse<PosProcessType>(processType, true, out var value))
                {
                    return value;
                }
                else
                {
                    return PosProcessType.None;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                return PosProcessType.None;
            }
        }

        internal string Base64Encode(string plainText)
        {
            try
            {
                // UTF-8 bytes to standard base64; a null input throws into the catch and returns
                // empty.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Standard base64 only, decoded as UTF-8. Invalid text, including base64url's '-' and '_',
        /// is logged as fatal and yields empty, which callers treat as failure.
        /// </summary>
        internal string Base64Decode(string? base64EncodedData)
        {
            try
            {
                if (string.IsNullOrEmpty(base64EncodedData))
                {
                    return string.Empty;
                }

                var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                return Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return string.Empty;
            }
        }

        internal string Base64UrlDecode(string? base64UrlEncodedData)
        {
            try
            {
                if (string.IsNullOrEmpty(base64UrlEncodedData))
                {
                    return string.Empty;
                }

                // Maps the base64url alphabet back to standard base64 and restores the padding
                // that base64url omits.
                var base64 = base64UrlEncodedData
                    .Replace('-', '+')
                    .Replace('_', '/');

                // Remainder 2 needs "==" and 3 needs "="; for example, "YWI" becomes "YWI=" and
                // decodes to "ab". Remainder 1 cannot be valid, so FromBase64String throws and the
                // result is empty.
                switch (base64.Length % 4)
                {
                    case 2: base64 += "=="; break;
                    case 3: base64 += "="; break;
                }

                var base64DecodedBytes = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(base64DecodedBytes);
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the string's UTF-16 code units as raw bytes, two per character in the machine's
        /// byte order. Example: "A" gives {0x41, 0x00} on little-endian hardware.
        /// </summary>
        internal byte[] GetBytes(string str)
        {
            try
            {
                var bytes = new byte[str.Length * sizeof(char)];
                Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

                return bytes;
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// Inverse of GetBytes. An odd byte count makes the copy larger than the char buffer, so
        /// BlockCopy throws and the result is empty.
        /// </summary>
        internal string GetString(byte[] bytes)
        {
            try
            {
                var chars = new char[bytes.Length / sizeof(char)];
                Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

                return new string(chars);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal byte[]? HexToByteArray(string hexStr)
        {
            try
            {
                // Each byte needs two hex digits, so odd-length or empty text returns null.
                // Example: "0A1F" gives {0x0A, 0x1F}, while "0G" throws in Convert.ToByte and
                // returns null through the catch.
                if (string.IsNullOrEmpty(hexStr) || hexStr.Length % 2 != 0)
                {
                    return null;
                }

                return Enumerable.Range(0, hexStr.Length)
                                 .Where(x => x % 2 == 0)
                                 .Select(x => Convert.ToByte(hexStr.Substring(x, 2), 16))
                                 .ToArray();
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return null;
            }

        }

        internal string HexToString(string hexStr)
        {
            try
            {
                var bytes = HexToByteArray(hexStr);
                if (bytes == null)
                {
                    return string.Empty;
                }

                // Hex bytes are decoded with Encoding.Default, the runtime's default text
                // encoding; invalid hex gives empty.
                return Encoding.Default.GetString(bytes);
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Formats each byte as two uppercase hex digits separated by single spaces. Example: {10,
        /// 255} gives "0A FF", and an empty array gives "".
        /// </summary>
        internal string DecimalToHex(byte[] decStr)
        {
            try
            {
                var hexStr = string.Empty;
                foreach (var item in decStr)
                {
                    var intDecChar = Convert.ToInt32((char)item);
                    hexStr += $"{intDecChar:X2} ";
                }
                return hexStr.Trim();
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                return string.Empty;
            }

        }

        /// <summary>
        /// Sleeps in 10 ms steps, rounding up to a multiple of 10. Example: 25 runs three sleeps of
        /// about 30 ms in total, while 0 or a negative value returns at once.
        /// </summary>
        internal void Wait(int millisecondsTimeout)
        {
            try
            {
                for (var i = 0; i < millisecondsTimeout; i += 10)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        private static XElement ParsePayloadElement(string payload)
        {
            // Throws XmlException for malformed attribute text; every caller runs inside a try
            // block that turns this into a failure result.
            return XElement.Parse(payload);
        }

        private static string WrapPayload(string dataText)
        {
            // The payload is spliced in as the datainfo element's attribute list, so it must be
            // well-formed name="value" pairs; a null payload gives an element with no attributes.
            return "<datainfo " + (dataText ?? string.Empty) + "></datainfo>";
        }

        private static string MaskTokenValue(string payload)
        {
            // Replaces the quoted value of a lowercase token attribute with "***". Example:
            // token="abc" tokenType="bearer" becomes token="***" tokenType="bearer". The word
            // boundary leaves names such as "authtoken" unmatched.
            return Regex.Replace(payload ?? string.Empty, "\\btoken=\"[^\"]*\"", "token=\"***\"");
        }

        private static string MaskArgumentData(string argument)
        {
            // Cuts the argument at the first space or '%' found after the prefix. Example:
            // "torterex:sign%20QUJD" is logged as "torterex:sign ***", while an argument with no
            // separator is logged whole.
            var separatorIndex = argument.IndexOfAny(new[] { ' ', '%' }, UriSchemePrefix.Length);
            return separatorIndex < 0 ? argument : argument.Substring(0, separatorIndex) + " ***";
        }

        private static void ApplyAuthTokenFromInput(XElement inputData, CertProcessInfo certProcInfo)
        {
            // Missing token or tokenType attributes become empty strings, so earlier values on the
            // process object are overwritten either way.
            certProcInfo.AuthToken = GetAttributeValue(inputData, "token");
            certProcInfo.AuthTokenType = GetAttributeValue(inputData, "tokenType");
        }

        private static void ApplyAuthTokenFromInput(XElement inputData, PaymentProcessInfo paymentProcInfo)
        {
            paymentProcInfo.AuthToken = GetAttributeValue(inputData, "token");
            paymentProcInfo.AuthTokenType = GetAttributeValue(inputData, "tokenType");
        }

        private static void ApplyAuthTokenFromInput(XElement inputData, PosProcessInfo posProcInfo)
        {
            posProcInfo.AuthToken = GetAttributeValue(inputData, "token");
            posProcInfo.AuthTokenType = GetAttributeValue(inputData, "tokenType");
        }

        /// <summary>
        /// Parses data for CSSZ e-podani process.
        /// </summary>
        /// <param name="mainData">The main data (in).</param>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="csszepodaniProcInfo">The CSSZ e-podani process information (out).</param>
        /// <returns>Result of the parsing process</returns>
        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            try
            {
                // Works on a local alias and writes it back to the ref parameter only after a
                // successful profile parse.
                var csszepodaniProcData = csszepodaniProcInfo;
                // Requires non-empty "type" and "profile" attributes; a missing one has already
                // gone through FailParse.
                if (!TryPrepareSignLikeInput(ref mainData, out var pData, out var eData, out var certType, out var profileName))
                {
                    return false;
                }

                // Runs Init for the e-podani object and copies the token attributes only when the
                // profile is "sign".
                InitializeSimpleSignLikeProcess(csszepodaniProcData, profileName, eData);

                LogSignLikeInput(pData, certType, profileName);

                // Looks up the certificate type and profile under the "csszepodani" root. Only id,
                // location and thumbprint parameters are stored; other names are accepted and
                // ignored.
                if (!TryParsePreparedSignLike(
                        xmlData,
                        "csszepodani",
                        eData,
                        certType,
                        profileName,
                        csszepodaniProcData,
                        (processInfo, profileAttr) => processInfo.UpdateStatus(profileAttr),
                        TryApplyCsszProfileParameter,
                        out var itemFound))
                {
                    return false;
                }

                csszepodaniProcInfo = csszepodaniProcData;
                WriteParseCompletionStatus(itemFound);
                // False when no certificate/profile pair matched; the completion log then records
                // an error status.
                return itemFound;
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Parses the data.
        /// </summary>
        /// <param name="mainData">The main data (in).</param>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="devProcInfo">The dev proc information (out).</param>
        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref DeviceProcessInfo devProcInfo)
        {
            try
            {
                var devProcInfoLocal = devProcInfo;
                // Reads the same required type/profile attributes as the sign paths; here "type"
                // names the device type.
                if (!TryPrepareDeviceParseInput(ref mainData, out var pData, out var eData, out var devType, out var profileName))
                {
                    return false;
                }

                // Init runs before any configuration lookup, so a failed parse still leaves the
                // device object reset.
                devProcInfoLocal.Init();

                LegacyMainForm.IoFunc.WriteLogFile("pData", MaskTokenValue(pData));
                LegacyMainForm.IoFunc.WriteLogFile("devType", devType);
                LegacyMainForm.IoFunc.WriteLogFile("profileName", profileName);

                if (string.IsNullOrEmpty(devType))
                {
                    return FailParse();
                }

                // The device configuration lives under the "rvg" root, and a missing root fails
                // through FailParse.
                if (!TryGetRootElement(xmlData, "rvg", out var rvgRoot))
                {
                    return false;
                }

                var profileMatched = TryParseDeviceProfile(rvgRoot, eData, devType, profileName, ref devProcInfoLocal);

                // Parameter resolution failures go through FailParse, which has already set
                // ErrorDataParse and logged an error status. Returning here skips the second
                // FailParse that a plain no-match gets below.
                if (LegacyMainForm.ReturnValue == ReturnValueFlag.ErrorDataParse)
                {
                    return false;
                }

                if (!profileMatched)
                {
                    return FailParse();
                }

                // Only RVG_SIDEXIS profiles get the computer-name patch. It runs after the
                // parameters, so FileData from "fileData" is already in place.
                if (devType == "RVG_SIDEXIS")
                {
                    if (!UpdateRvgSidexisComputerName(ref devProcInfoLocal))
                    {
                        return FailParse();
                    }
                }

                devProcInfo = devProcInfoLocal;
                WriteParseCompletionStatus(profileMatched);
                return true;
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Device-flavoured name for TryPrepareTypedProfileInput; the device type is the "type"
        /// attribute.
        /// </summary>
        private bool TryPrepareDeviceParseInput(
            ref Data mainData,
            out string payload,
            out XElement inputData,
            out string deviceType,
            out string profileName)
        {
            return TryPrepareTypedProfileInput(ref mainData, out payload, out inputData, out deviceType, out profileName);
        }

        /// <summary>
        /// Uses the first device element whose type matches and that has the requested profile.
        /// DeviceType is set for every type match, even one without the profile, and the search
        /// then continues with later devices of the same type.
        /// </summary>
        private bool TryParseDeviceProfile(XElement rvgRoot, XElement inputData, string devType, string profileName, ref DeviceProcessInfo devProcInfo)
        {
            foreach (var deviceItem in rvgRoot.Elements("device"))
            {
                if (!IsDeviceTypeMatch(deviceItem, devType))
                {
                    continue;
                }

                devProcInfo.DeviceType = devType;
                var profileItem = FindProfileByName(deviceItem, profileName);
                if (profileItem == null)
                {
                    continue;
                }

                UpdateDeviceProfileFlags(devProcInfo, profileItem);
                return TryProcessDeviceProfileParameters(profileItem, inputData, ref devProcInfo);
            }

            return false;
        }

        /// <summary>
        /// Applies params in document order and stops at the first one that cannot be resolved.
        /// Params applied before the failure remain on devProcInfo.
        /// </summary>
        private bool TryProcessDeviceProfileParameters(XElement profileItem, XElement inputData, ref DeviceProcessInfo devProcInfo)
        {
            foreach (var paramItem in profileItem.Elements("param"))
            {
                if (!TryResolveProfileParameter(inputData, paramItem, out var xmlAttr, out var xmlDefaultValue, out var resolvedValue))
                {
                    return false;
                }

                WriteParameterLog(xmlAttr, resolvedValue);

                if (!ApplyDeviceParameter(ref devProcInfo, xmlAttr, xmlDefaultValue, resolvedValue))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsDeviceTypeMatch(XElement deviceItem, string devType)
        {
            return string.Equals(GetAttributeValue(deviceItem, "type"), devType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the first profile whose "name" matches case-insensitively; later same-named
        /// profiles are ignored.
        /// </summary>
        private static XElement? FindProfileByName(XElement parent, string profileName)
        {
            return parent.Elements("profile")
                .FirstOrDefault(profileItem => string.Equals(GetAttributeValue(profileItem, "name"), profileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Passes each present profile attribute to UpdateStatus with its own power-of-two
        /// operation value. "search" is passed twice, as 8 compared with "top" and as 16 compared
        /// with "all". Absent attributes are skipped rather than passed as null.
        /// </summary>
        private static void UpdateDeviceProfileFlags(DeviceProcessInfo devProcInfo, XElement profileItem)
        {
            if (profileItem.Attribute("flag") is XAttribute flag)
            {
                devProcInfo.UpdateFlag(flag);
            }

            UpdateDeviceStatus(devProcInfo, 1, profileItem.Attribute("file"), "true");
            UpdateDeviceStatus(devProcInfo, 2, profileItem.Attribute("exe"), "true");
            UpdateDeviceStatus(devProcInfo, 4, profileItem.Attribute("clipboard"), "true");
            UpdateDeviceStatus(devProcInfo, 8, profileItem.Attribute("search"), "top");
            UpdateDeviceStatus(devProcInfo, 16, profileItem.Attribute("search"), "all");
            UpdateDeviceStatus(devProcInfo, 32, profileItem.Attribute("webservice"), "true");
            UpdateDeviceStatus(devProcInfo, 64, profileItem.Attribute("winapi"), "true");
        }

        private static void UpdateDeviceStatus(DeviceProcessInfo devProcInfo, int operation, XAttribute? attr, string compareValue)
        {
            if (attr == null)
            {
                return;
            }

            devProcInfo.UpdateStatus(operation, attr, compareValue);
        }

        /// <summary>
        /// Known names fill dedicated fields; any other name is stored through AddParameter keyed
        /// by the param's default "value" attribute, not by its name. Always returns true.
        /// </summary>
        private bool ApplyDeviceParameter(ref DeviceProcessInfo devProcInfo, string xmlAttr, string xmlDefaultValue, string resolvedValue)
        {
            switch (xmlAttr)
            {
                case "pathExe":
                    devProcInfo.ExePath = resolvedValue;
                    break;

                case "pathData":
                    // Trailing runs of backslashes are cut back to one, and then one more is
                    // appended. Example: "D:\img" becomes "D:\img\".
                    while (resolvedValue.Trim().EndsWith("\\\\", StringComparison.Ordinal))
                    {
                        resolvedValue = resolvedValue.Remove(resolvedValue.Length - 1);
                    }
                    devProcInfo.DataPath = resolvedValue + "\\";
                    break;

                case "fileName":
                    devProcInfo.FileName = resolvedValue;
                    break;

                case "fileData":
                    // Hex text becomes the file bytes; odd-length or invalid hex leaves FileData
                    // null, which the Sidexis search treats as no match.
                    devProcInfo.FileData = HexToByteArray(resolvedValue);
                    break;

                case "clipboardData":
                    devProcInfo.ClipboardData = resolvedValue;
                    break;

                case "searchData":
                    devProcInfo.SearchData = resolvedValue;
                    break;

                case "webserviceData":
                    devProcInfo.WebServiceData = resolvedValue;
                    break;

                default:
                    devProcInfo.AddParameter(xmlDefaultValue, resolvedValue);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Tries the shared id/location/thumbprint parameters first. A failed id stops here, and a
        /// handled shared name skips the sign-specific switch. Unknown names are ignored and still
        /// count as success.
        /// </summary>
        private bool ApplySignProcessParameter(SignProcessInfo signProcInfo, string xmlAttr, string resolvedValue)
        {
            var applied = TryApplyCommonCertProcessParameter(signProcInfo, xmlAttr, resolvedValue, out var handled);
            if (!applied || handled)
            {
                return applied;
            }

            switch (xmlAttr)
            {
                case "pathFile":
                    signProcInfo.PathFile = resolvedValue;
                    break;

                case "image":
                    signProcInfo.Image = resolvedValue;
                    break;

                case "description":
                    signProcInfo.Description = resolvedValue;
                    break;

                case "signedFileName":
                    signProcInfo.SignedFileName = resolvedValue;
                    break;

                case "tagList":
                    // Splits on commas without trimming, so "a, b" gives "a" and " b".
                    signProcInfo.TagList = resolvedValue.Split(',');
                    break;
            }

            return true;
        }

        private bool ApplyPrescriptionProcessParameter(PrescriptionProcessInfo prescriptionProcInfo, string xmlAttr, string resolvedValue)
        {
            // Prescriptions accept only the shared certificate parameters; other names are
            // ignored.
            return TryApplyCommonCertProcessParameter(prescriptionProcInfo, xmlAttr, resolvedValue, out _);
        }

        private bool ApplyEpoukazProcessParameter(EpoukazProcessInfo epoukazProcInfo, string xmlAttr, string resolvedValue)
        {
            // E-poukaz parsing accepts only the shared certificate parameters, like prescriptions.
            return TryApplyCommonCertProcessParameter(epoukazProcInfo, xmlAttr, resolvedValue, out _);
        }

        private bool TryApplyCsszProfileParameter(CSSZePodaniProcessInfo csszProcInfo, string xmlAttr, string sourceValue)
        {
            return TryApplyCommonCertProcessParameter(csszProcInfo, xmlAttr, sourceValue, out _);
        }

        /// <summary>
        /// handled tells the caller whether the name was one of the shared ones. "id" must be a
        /// GUID: a valid one is stored, and an invalid one goes through FailParse and returns
        /// false, which is the only failure here.
        /// </summary>
        private bool TryApplyCommonCertProcessParameter(CertProcessInfo processInfo, string xmlAttr, string resolvedValue, out bool handled)
        {
            handled = true;
            switch (xmlAttr)
            {
                case "id" when Guid.TryParse(resolvedValue, out var procId):
                    processInfo.Id = procId;
                    break;

                case "id" when !Guid.TryParse(resolvedValue, out _):
                    return FailParse();

                case "location":
                    processInfo.Location = resolvedValue;
                    break;

                case "thumbprint":
                    processInfo.ThumbPrint = resolvedValue;
                    break;

                default:
                    handled = false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Logs the DataParse stage, wraps and parses the payload and applies the log flag. Unlike
        /// TryPrepareTypedProfileInput it does not require type or profile, because the payment and
        /// POS paths check those later.
        /// </summary>
        private void PrepareParseEnvelope(
            ref Data mainData,
            out string pData,
            out XElement eData)
        {
            LegacyMainForm.WriteLogItem(LogFlag.DataParse);

            pData = WrapPayload(mainData.DataText);
            eData = ParsePayloadElement(pData);
            ApplyAppLogFlag(eData);
        }

        /// <summary>
        /// Parses data for payment process.
        /// </summary>
        /// <param name="mainData">The main data (in).</param>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="paymentProcInfo">The payment proc information (out).</param>
        /// <returns>Result of the parsing process</returns>
        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref PaymentProcessInfo paymentProcInfo)
        {
            try
            {
                // A malformed payload throws here and reaches HandleParseException.
                PrepareParseEnvelope(ref mainData, out var pData, out var eData);

                paymentProcInfo.Init();
                // Requires type, profile, a non-empty GUID id and valid terminal network
                // attributes, plus a connection ID in payment mode. Any failure ends with
                // FailParse here, setting ErrorDataParse.
                if (!TryParsePaymentRequestCore(eData, mainData.BMode, out var request))
                {
                    return FailParse();
                }

                ApplyAuthTokenFromInput(eData, paymentProcInfo);

                LogPaymentRequestInput(pData, request);

                // Request values are copied before the configuration lookup, so a later
                // configuration failure still leaves them on the process object.
                ApplyPaymentRequestToProcessInfo(request, paymentProcInfo);

                if (!TryGetRootElement(xmlData, "payment", out var paymentRoot))
                {
                    return false;
                }

                var itemFound = false;
                // When no request profile matched, false is returned and an error status is
                // logged, but ReturnValue is left as it was.
                if (!TryProcessPaymentTransactions(eData, paymentRoot, mainData.BMode, request, paymentProcInfo, out itemFound))
                {
                    return false;
                }

                WriteParseCompletionStatus(itemFound);
                return itemFound;
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Visits every transaction that matches the requested terminal and payment types, across
        /// all matching terminal elements. itemFound becomes true if any of them contained a
        /// request profile.
        /// </summary>
        private bool TryProcessPaymentTransactions(
            XElement inputData,
                XElement paymentRoot,
                ModeFlag mode,
                PaymentRequestParseResult request,
                PaymentProcessInfo paymentProcInfo,
                out bool itemFound)
        {
            itemFound = false;

            foreach (var transactionItem in GetMatchingPaymentTransactions(paymentRoot, request.TerminalTypeStr, request.PaymentTypeStr))
            {
                // Applies the same connection values on each matching transaction, so repeating it
                // across several matches changes nothing.
                TryApplyPaymentConnection(mode, request, paymentProcInfo);

                if (!TryApplyPaymentProfiles(inputData, transactionItem, paymentProcInfo, out var transactionFound))
                {
                    return false;
                }

                itemFound |= transactionFound;
            }

            return true;
        }

        private static void TryApplyPaymentConnection(ModeFlag mode, PaymentRequestParseResult request, PaymentProcessInfo paymentProcInfo)
        {
            // The connection ID is copied only in payment or terminal mode and only when it parsed
            // as a non-empty GUID.
            if (!RequiresTerminalConnectionMode(mode) || !request.HasConnectionId)
            {
                return;
            }

            paymentProcInfo.IdConnection = request.IdConnection;
        }

        /// <summary>
        /// Lazy iterator: types are compared case-insensitively, and the terminal element's "type"
        /// is compared with the input's "terminal" attribute.
        /// </summary>
        private static IEnumerable<XElement> GetMatchingPaymentTransactions(
            XElement paymentRoot,
            string terminalTypeStr,
            string paymentTypeStr)
        {
            foreach (var terminalItem in paymentRoot.Elements("terminal"))
            {
                if (!string.Equals(GetAttributeValue(terminalItem, "type"), terminalTypeStr, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (var transactionItem in terminalItem.Elements("transaction"))
                {
                    if (!string.Equals(GetAttributeValue(transactionItem, "type"), paymentTypeStr, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    yield return transactionItem;
                }
            }
        }

        private void ApplyPaymentRequestToProcessInfo(PaymentRequestParseResult request, PaymentProcessInfo paymentProcInfo)
        {
            paymentProcInfo.IdRequest = request.IdRequest;
            paymentProcInfo.PaymentTypeStr = request.PaymentTypeStr;
            paymentProcInfo.PaymentType = request.PaymentType;
            paymentProcInfo.IpAddress = request.PaymentIp;
            paymentProcInfo.Port = request.PaymentPort;
            paymentProcInfo.TerminalTypeStr = request.TerminalTypeStr;
            paymentProcInfo.TerminalType = request.TerminalType;

            // Records the requested terminal IP in the form's audit snapshot as soon as the
            // request values are applied.
            LegacyMainForm.SetAuditSnapshotTerminalLastIp(request.PaymentIp);
        }

        /// <summary>
        /// Logs the masked payload and the request values; the payment type is written under the
        /// "devType" label.
        /// </summary>
        private void LogPaymentRequestInput(string payload, PaymentRequestParseResult request)
        {
            LegacyMainForm.IoFunc.WriteLogFile("pData", MaskTokenValue(payload));
            LegacyMainForm.IoFunc.WriteLogFile("devType", request.PaymentTypeStr);
            LegacyMainForm.IoFunc.WriteLogFile("profileName", request.ProfileName);
            LegacyMainForm.IoFunc.WriteLogFile("ip", request.PaymentIp);
            LegacyMainForm.IoFunc.WriteLogFile("port", request.PaymentPort.ToString());
        }

        private bool TryApplyPaymentProfiles(XElement inputData, XElement transactionItem, PaymentProcessInfo paymentProcInfo, out bool itemFound)
        {
            itemFound = false;

            // Processes every profile of the transaction and stops at the first request profile
            // whose params fail.
            foreach (var profileItem in transactionItem.Elements("profile"))
            {
                if (!TryApplyPaymentProfileByKind(inputData, profileItem, paymentProcInfo, out var profileFound))
                {
                    return false;
                }

                itemFound |= profileFound;
            }

            return true;
        }

        private bool TryApplyPaymentProfileByKind(XElement inputData, XElement profileItem, PaymentProcessInfo paymentProcInfo, out bool itemFound)
        {
            itemFound = false;

            switch (GetPaymentProfileKind(profileItem))
            {
                case PaymentProfileKind.Request:
                    // Finding a request profile counts as a match even if its params then fail;
                    // the false return carries that failure instead.
                    itemFound = true;
                    return TryApplyPaymentRequestProfile(inputData, profileItem, paymentProcInfo);
                case PaymentProfileKind.Response:
                    // Response profiles only set field lists and cannot fail; profiles with other
                    // names are skipped.
                    ApplyPaymentResponseProfile(profileItem, paymentProcInfo);
                    return true;
                default:
                    return true;
            }
        }

        private static PaymentProfileKind GetPaymentProfileKind(XElement profileItem)
        {
            var profileName = GetAttributeValue(profileItem, "name");
            if (string.Equals(profileName, "request", StringComparison.OrdinalIgnoreCase))
            {
                return PaymentProfileKind.Request;
            }

            if (string.Equals(profileName, "response", StringComparison.OrdinalIgnoreCase))
            {
                return PaymentProfileKind.Response;
            }

            return PaymentProfileKind.Unknown;
        }

        private bool TryApplyPaymentRequestProfile(XElement inputData, XElement profileItem, PaymentProcessInfo paymentProcInfo)
        {
            // Field lists are taken from the profile before its params, so they are set even when
            // a param later fails.
            paymentProcInfo.DataFieldsRequest.Required = ParseDataFieldList(profileItem, "required");
            paymentProcInfo.DataFieldsRequest.Optional = ParseDataFieldList(profileItem, "optional");

            return TryProcessProfileParameters(profileItem, inputData, (xmlAttr, xmlDefaultValue, sourceValue) => TryApplyPaymentRequestParameter(paymentProcInfo, inputData, xmlAttr, xmlDefaultValue, sourceValue));
        }

        private bool TryApplyPaymentRequestParameter(PaymentProcessInfo paymentProcInfo, XElement inputData, string xmlAttr, string xmlDefaultValue, string sourceValue)
        {
            WriteParameterLog(xmlAttr, sourceValue);

            // Whitespace-only input counts as absent. Profile defaults therefore reach the amount,
            // but not the invoice number or additional parameters.
            var hasInputAttribute = !string.IsNullOrWhiteSpace(inputData.Attribute(xmlAttr)?.Value);

            switch (xmlAttr)
            {
                case "amount":
                    // Commas become dots before an invariant parse, so "12,50" gives 12.50.
                    // Unparsable text leaves Amount unchanged without failing.
                    if (decimal.TryParse(sourceValue.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out var amount))
                    {
                        paymentProcInfo.Amount = amount;
                    }
                    break;

                case "invoiceNum":
                    if (hasInputAttribute)
                    {
                        paymentProcInfo.InvoiceNum = sourceValue;
                    }
                    break;

                default:
                    if (hasInputAttribute)
                    {
                        paymentProcInfo.AddParameter(xmlDefaultValue, sourceValue);
                    }
                    break;
            }

            return true;
        }

        private static void ApplyPaymentResponseProfile(XElement profileItem, PaymentProcessInfo paymentProcInfo)
        {
            paymentProcInfo.DataFieldsResponse.Required = ParseDataFieldList(profileItem, "required");
            paymentProcInfo.DataFieldsResponse.Optional = ParseDataFieldList(profileItem, "optional");
        }

        /// <summary>
        /// Each character of the attribute becomes one list entry, so "ABC" gives 'A', 'B', 'C'; a
        /// missing attribute gives an empty list.
        /// </summary>
        private static List<char> ParseDataFieldList(XElement profileItem, string attributeName)
        {
            return (profileItem.Attribute(attributeName)?.Value ?? string.Empty).ToCharArray().ToList();
        }

        /// <summary>
        /// Parses the fispro data.
        /// </summary>
        /// <param name="mainData">The main data (in).</param>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="posProcInfo">The fispro proc information (out).</param>
        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref PosProcessInfo posProcInfo)
        {
            try
            {
                PrepareParseEnvelope(ref mainData, out var pData, out var eData);

                posProcInfo.Init();
                // Uses the same identity and network checks as payment, then reads invoiceID;
                // failures end in FailParse.
                if (!TryParsePosRequestCore(eData, mainData.BMode, out var request))
                {
                    return FailParse();
                }

                logger.Info("stage=pos_parse_request code=INPUT profile={Profile} terminal={Terminal} ip={Ip} port={Port}",
                    request.ProfileName, request.TerminalTypeStr, request.PaymentIp, request.PaymentPort);

                // In payment or terminal mode with a valid connection GUID, the original
                // connection text is stored.
                TryApplyPosConnection(mainData.BMode, request, posProcInfo);

                ApplyPosRequestToProcessInfo(eData, request, posProcInfo);

                // Success is logged once the request attributes parse; no configuration profile
                // lookup is made on this path.
                WriteParseCompletionStatus(true);
                return true;
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        private static void TryApplyPosConnection(ModeFlag mode, PosRequestParseResult request, PosProcessInfo posProcInfo)
        {
            if (!RequiresTerminalConnectionMode(mode) || !request.HasConnectionId)
            {
                return;
            }

            posProcInfo.IdConnection = request.IdConnectionRaw;
        }

        private void ApplyPosRequestToProcessInfo(XElement inputData, PosRequestParseResult request, PosProcessInfo posProcInfo)
        {
            ApplyAuthTokenFromInput(inputData, posProcInfo);

            posProcInfo.IdRequest = request.RequestId;
            // IdInvoice becomes null when invoiceID is missing or not a GUID.
            posProcInfo.IdInvoice = request.InvoiceIdParsed ? request.InvoiceId : null;
            posProcInfo.IpAddress = request.PaymentIp;
            posProcInfo.Port = request.PaymentPort;
            posProcInfo.TerminalTypeStr = request.TerminalTypeStr;
            posProcInfo.TerminalType = request.TerminalType;
            posProcInfo.ProcessTypeStr = request.ProcessTypeStr;
            // The process type comes from the "type" attribute, through the case-sensitive-name
            // parse of GetPosProcessType.
            posProcInfo.ProcessType = GetPosProcessType(request.ProcessTypeStr);

            LegacyMainForm.SetAuditSnapshotTerminalLastIp(request.PaymentIp);
        }

        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                // Reads the "prescription" root and applies only the shared certificate
                // parameters.
                return TryParseSimpleSignLikeProcess(
                    ref mainData,
                    ref xmlData,
                    ref prescriptionProcInfo,
                    "prescription",
                    (processInfo, profileAttr) => processInfo.UpdateStatus(profileAttr),
                    (processInfo, xmlAttr, resolvedValue) => ApplyPrescriptionProcessParameter(processInfo, xmlAttr, resolvedValue));
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                // Reads the same "prescription" configuration root as the prescription overload,
                // with the shared certificate parameters.
                return TryParseSimpleSignLikeProcess(
                    ref mainData,
                    ref xmlData,
                    ref epoukazProcInfo,
                    "prescription",
                    (processInfo, profileAttr) => processInfo.UpdateStatus(profileAttr),
                    (processInfo, xmlAttr, resolvedValue) => ApplyEpoukazProcessParameter(processInfo, xmlAttr, resolvedValue));
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Generic loop over a profile's params: each is resolved from the input or its default,
        /// logged and handed to applyParameter, stopping at the first false.
        /// </summary>
        private bool TryProcessProfileParameters(XElement profileItem, XElement inputData, Func<string, string, string, bool> applyParameter)
        {
            foreach (var paramItem in profileItem.Elements("param"))
            {
                if (!TryResolveProfileParameter(inputData, paramItem, out var xmlAttr, out var xmlDefaultValue, out var resolvedValue))
                {
                    return false;
                }

                WriteParameterLog(xmlAttr, resolvedValue);

                if (!applyParameter(xmlAttr, xmlDefaultValue, resolvedValue))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the param's "name" as the input attribute to read and its "value" as the default.
        /// An input attribute that is present wins even when empty. Example: name="lang"
        /// value="cs-CZ" resolves to "cs-CZ" when the input lacks lang, and to "" for lang="". A
        /// missing name, or an absent input with an empty default, goes through FailParse.
        /// </summary>
        private bool TryResolveProfileParameter(
            XElement inputData,
            XElement paramItem,
            out string xmlAttr,
            out string xmlDefaultValue,
            out string resolvedValue)
        {
            xmlDefaultValue = string.Empty;
            resolvedValue = string.Empty;

            if (!TryGetRequiredAttribute(paramItem, "name", out xmlAttr))
            {
                return false;
            }

            xmlDefaultValue = GetAttributeValue(paramItem, "value");
            var sourceValue = inputData.Attribute(xmlAttr)?.Value;
            if (sourceValue == null && string.IsNullOrEmpty(xmlDefaultValue))
            {
                return FailParse();
            }

            resolvedValue = sourceValue ?? xmlDefaultValue;
            return true;
        }

        private void WriteParameterLog(string xmlAttr, string resolvedValue)
        {
            // Returns quietly without a form, so parameter application still works when no log
            // target exists.
            if (_mainForm == null)
            {
                return;
            }

            LegacyMainForm.IoFunc.WriteLogFile("xmlAttr", xmlAttr);
            LegacyMainForm.IoFunc.WriteLogFile("xmlVal", resolvedValue);
        }

        /// <summary>
        /// Sets the infoMsg and lockReport flags only for "1", copies token attributes for the
        /// sign, erecept and contract profiles, and adds signature metadata only for "contract".
        /// Profile names are compared case-sensitively.
        /// </summary>
        private bool TrySetupSignProcessContext(SignProcessInfo signProcInfo, XElement inputData, string profileName)
        {
            signProcInfo.InfoMsg = string.Equals(GetAttributeValue(inputData, "infoMsg"), "1", StringComparison.Ordinal);
            signProcInfo.LockReport = string.Equals(GetAttributeValue(inputData, "lockReport"), "1", StringComparison.Ordinal);

            if (RequiresAuthToken(profileName))
            {
                ApplyAuthTokenFromInput(inputData, signProcInfo);
            }

            if (!string.Equals(profileName, "contract", StringComparison.Ordinal))
            {
                return true;
            }

            return TrySetupContractSignatureMetadata(signProcInfo, inputData);
        }

        private static bool RequiresAuthToken(string profileName)
        {
            return profileName == "sign" ||
                   profileName == "erecept" ||
                   profileName == "contract";
        }

        private bool TrySetupContractSignatureMetadata(SignProcessInfo signProcInfo, XElement inputData)
        {
            var signaturePlacementStr = GetAttributeValue(inputData, "signaturePlacement");
            var signaturePlacement = string.Empty;

            // The decode result is not checked: invalid base64 leaves an empty string, so the
            // placement list ends up empty rather than failing.
            DecodeBase64Data(ref signaturePlacementStr, ref signaturePlacement);
            signaturePlacement ??= string.Empty;

            signProcInfo.SignaturePlacementBase64 = signaturePlacementStr;
            signProcInfo.SignaturePlacementString = signaturePlacement;
            // Non-empty decoded text must be a JSON array of placements; invalid JSON throws and
            // reaches the calling ParseData's catch.
            signProcInfo.SignaturesPlacement = !string.IsNullOrEmpty(signaturePlacement)
                ? JsonConvert.DeserializeObject<List<SignaturePlacement>>(signaturePlacement) ?? new List<SignaturePlacement>()
                : new List<SignaturePlacement>();

            // The three GUIDs are optional, and an empty attribute gives Guid.Empty. Malformed
            // text fails through FailParse, and the earlier ones stay unassigned.
            if (!TryParseGuidAttribute(inputData, "idMasterAdmin", out var idMasterAdmin) ||
                !TryParseGuidAttribute(inputData, "idMasterOwner", out var idMasterOwner) ||
                !TryParseGuidAttribute(inputData, "connectionID", out var idConnection))
            {
                return false;
            }

            signProcInfo.IdMasterAdmin = idMasterAdmin;
            signProcInfo.IdMasterOwner = idMasterOwner;
            signProcInfo.IdConnection = idConnection;

            return true;
        }

        /// <summary>
        /// Parses data for digital signature process.
        /// </summary>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="signProcInfo">The sign proc information (out).</param>
        /// <param name="eData">The e data (in).</param>
        /// <param name="certType">Type of the cert (in).</param>
        /// <param name="profileName">Name of the profile (in).</param>
        internal bool ParseDigitalSignatureDate(ref XmlData xmlData, ref SignProcessInfo signProcInfo, ref XElement eData, string certType, string profileName)
        {
            try
            {
                // Runs the profile match under the "sign" root with eData, certType and
                // profileName as given, and without Init or context setup, so signProcInfo keeps
                // its existing state.
                return TryParseSignDateByRootName(
                    xmlData,
                    ref signProcInfo,
                    eData,
                    certType,
                    profileName,
                    "sign");
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        internal bool ParseElectronicPrescriptionDate(ref XmlData xmlData, ref SignProcessInfo signProcInfo, ref XElement eData, string certType, string profileName)
        {
            try
            {
                // Same as ParseDigitalSignatureDate, but under the "prescription" root.
                return TryParseSignDateByRootName(
                    xmlData,
                    ref signProcInfo,
                    eData,
                    certType,
                    profileName,
                    "prescription");
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Shared body for the two date parsers: it matches certificate type and profile under
        /// rootName with the sign parameter rules, writes the result back, and logs completion.
        /// </summary>
        private bool TryParseSignDateByRootName(
            XmlData xmlData,
            ref SignProcessInfo signProcInfo,
            XElement inputData,
            string certType,
            string profileName,
            string rootName)
        {
            var signProcess = signProcInfo;

            if (!TryParsePreparedSignLike(
                    xmlData,
                    rootName,
                    inputData,
                    certType,
                    profileName,
                    signProcess,
                    (processInfo, profileAttr) => processInfo.UpdateStatus(profileAttr),
                    (processInfo, xmlAttr, resolvedValue) => ApplySignProcessParameter(processInfo, xmlAttr, resolvedValue),
                    out var itemFound))
            {
                return false;
            }

            signProcInfo = signProcess;

            WriteParseCompletionStatus(itemFound);
            return itemFound;
        }

        /// <summary>
        /// Parses data for sign process.
        /// </summary>
        /// <param name="mainData">The main data (in).</param>
        /// <param name="xmlData">The XML data (in).</param>
        /// <param name="signProcInfo">The sign proc information (out).</param>
        internal bool ParseData(ref Data mainData, ref XmlData xmlData, ref SignProcessInfo signProcInfo)
        {
            try
            {
                // Alias of the process object, written back only on success.
                var signProcess = signProcInfo;
                if (!TryPrepareSignLikeInput(ref mainData, out var pData, out var eData, out var certType, out var profileName))
                {
                    return false;
                }

                // Init runs before the context is set up, so a failed contract setup leaves a
                // reset object.
                signProcess.Init();

                // A contract profile with malformed GUID attributes stops here, before any
                // configuration lookup.
                if (!TrySetupSignProcessContext(signProcess, eData, profileName))
                {
                    return false;
                }

                LogSignLikeInput(pData, certType, profileName);

                // Certificate type and profile are matched under the "sign" root, with
                // sign-specific parameters added to the shared ones.
                if (!TryParsePreparedSignLike(
                        xmlData,
                        "sign",
                        eData,
                        certType,
                        profileName,
                        signProcess,
                        (processInfo, profileAttr) => processInfo.UpdateStatus(profileAttr),
                        (processInfo, xmlAttr, resolvedValue) => ApplySignProcessParameter(processInfo, xmlAttr, resolvedValue),
                        out var itemFound))
                {
                    return false;
                }

                signProcInfo = signProcess;
                WriteParseCompletionStatus(itemFound);
                return itemFound;
            }
            catch (Exception e)
            {
                return HandleParseException(e);
            }
        }

        /// <summary>
        /// Sign-flavoured name for TryPrepareTypedProfileInput, where "type" is the certificate
        /// type.
        /// </summary>
        private bool TryPrepareSignLikeInput(
            ref Data mainData,
            out string pData,
            out XElement eData,
            out string certType,
            out string profileName)
        {
            return TryPrepareTypedProfileInput(ref mainData, out pData, out eData, out certType, out profileName);
        }

        /// <summary>
        /// Logs the DataParse stage, parses the wrapped payload, applies the log flag, then
        /// requires non-empty "type" and "profile". Each missing attribute fails through FailParse,
        /// and the outs start empty so they are defined on every path.
        /// </summary>
        private bool TryPrepareTypedProfileInput(
            ref Data mainData,
            out string payload,
            out XElement inputData,
            out string typeValue,
            out string profileName)
        {
            LegacyMainForm.WriteLogItem(LogFlag.DataParse);

            payload = WrapPayload(mainData.DataText);
            inputData = ParsePayloadElement(payload);
            ApplyAppLogFlag(inputData);

            typeValue = string.Empty;
            profileName = string.Empty;
            if (!TryGetRequiredAttribute(inputData, "type", out typeValue))
            {
                return false;
            }

            if (!TryGetRequiredAttribute(inputData, "profile", out profileName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the root element is missing. Otherwise it returns true, and
        /// itemFound says whether a certificate and profile matched with all params applied.
        /// </summary>
        private bool TryParseSignLikeByRootName(
            XmlData xmlData,
            string rootName,
            XElement inputData,
            string certType,
            string profileName,
            Action onTypeMatched,
            Func<XAttribute, bool> updateStatus,
            Func<string, string, bool> applyParameter,
            out bool itemFound)
        {
            itemFound = false;

            if (!TryGetRootElement(xmlData, rootName, out var root))
            {
                return false;
            }

            itemFound = TryParseSignLikeProfile(
                root,
                inputData,
                certType,
                profileName,
                onTypeMatched,
                updateStatus,
                applyParameter);

            return true;
        }

        /// <summary>
        /// Common flow for the certificate processes without extra context: prepare the input, Init
        /// the object by its type, copy the token for "sign", log, match the profile and write
        /// back.
        /// </summary>
        private bool TryParseSimpleSignLikeProcess<TProcessInfo>(
            ref Data mainData,
            ref XmlData xmlData,
            ref TProcessInfo processInfo,
            string rootElement,
            Func<TProcessInfo, XAttribute, bool> updateStatus,
            Func<TProcessInfo, string, string, bool> applyParameter)
            where TProcessInfo : CertProcessInfo
        {
            var processData = processInfo;

            if (!TryPrepareSignLikeInput(ref mainData, out var pData, out var eData, out var certType, out var profileName))
            {
                return false;
            }

            InitializeSimpleSignLikeProcess(processData, profileName, eData);

            LogSignLikeInput(pData, certType, profileName);

            if (!TryParsePreparedSignLike(
                    xmlData,
                    rootElement,
                    eData,
                    certType,
                    profileName,
                    processData,
                    updateStatus,
                    applyParameter,
                    out var itemFound))
            {
                return false;
            }

            processInfo = processData;
            WriteParseCompletionStatus(itemFound);
            return itemFound;
        }

        /// <summary>
        /// Only e-podani, prescription and e-poukaz objects are reset here; any other
        /// CertProcessInfo keeps its state. The token is copied only for the exact profile name
        /// "sign".
        /// </summary>
        private static void InitializeSimpleSignLikeProcess(CertProcessInfo processInfo, string profileName, XElement inputData)
        {
            switch (processInfo)
            {
                case CSSZePodaniProcessInfo csszProcInfo:
                    csszProcInfo.Init();
                    break;
                case PrescriptionProcessInfo prescriptionProcInfo:
                    prescriptionProcInfo.Init();
                    break;
                case EpoukazProcessInfo epoukazProcInfo:
                    epoukazProcInfo.Init();
                    break;
            }

            if (profileName == "sign")
            {
                ApplyAuthTokenFromInput(inputData, processInfo);
            }
        }

        /// <summary>
        /// Binds the process object into the callbacks used by the profile search, so the
        /// non-generic search code can set Type, update status and apply params.
        /// </summary>
        private bool TryParsePreparedSignLike<TProcessInfo>(
            XmlData xmlData,
            string rootElement,
            XElement inputData,
            string certType,
            string profileName,
            TProcessInfo processInfo,
            Func<TProcessInfo, XAttribute, bool> updateStatus,
            Func<TProcessInfo, string, string, bool> applyParameter,
            out bool itemFound)
            where TProcessInfo : CertProcessInfo
        {
            // Both values are already required by TryPrepareTypedProfileInput, so this fails only
            // on direct calls that pass empty text.
            if (!TryValidateSignLikeIdentity(certType, profileName))
            {
                itemFound = false;
                return false;
            }

            return TryParseSignLikeByRootName(
                xmlData,
                rootElement,
                inputData,
                certType,
                profileName,
                () => processInfo.Type = certType,
                profileAttr => updateStatus(processInfo, profileAttr),
                (xmlAttr, resolvedValue) => applyParameter(processInfo, xmlAttr, resolvedValue),
                out itemFound);
        }

        private bool TryValidateSignLikeIdentity(string certType, string profileName)
        {
            if (string.IsNullOrEmpty(certType) || string.IsNullOrEmpty(profileName))
            {
                return FailParse();
            }

            return true;
        }

        /// <summary>
        /// Logs the masked payload, certificate type and profile name.
        /// </summary>
        private void LogSignLikeInput(string payload, string certType, string profileName)
        {
            LegacyMainForm.IoFunc.WriteLogFile("pData", MaskTokenValue(payload));
            LegacyMainForm.IoFunc.WriteLogFile("certType", certType);
            LegacyMainForm.IoFunc.WriteLogFile("profileName", profileName);
        }

        /// <summary>
        /// Walks certificate elements in order. A type match sets Type through onTypeMatched even
        /// if that certificate lacks the profile, and the search then continues. The first
        /// certificate with both a matching type and the profile decides the result.
        /// </summary>
        private bool TryParseSignLikeProfile(
            XElement root,
            XElement inputData,
            string certType,
            string profileName,
            Action onTypeMatched,
            Func<XAttribute, bool> updateStatus,
            Func<string, string, bool> applyParameter)
        {
            foreach (var signItem in root.Elements("certificate"))
            {
                if (!IsSignCertificateTypeMatch(signItem, certType))
                {
                    continue;
                }

                onTypeMatched();

                if (FindProfileByName(signItem, profileName) is not XElement profileItem)
                {
                    continue;
                }

                return TryApplySignProfile(profileItem, inputData, updateStatus, applyParameter);
            }

            return false;
        }

        /// <summary>
        /// The profile was found by its "name", so that attribute is present and goes to
        /// updateStatus first. A false from updateStatus stops before any param is applied. The
        /// param default value is dropped for sign-like processes.
        /// </summary>
        private bool TryApplySignProfile(
            XElement profileItem,
            XElement inputData,
            Func<XAttribute, bool> updateStatus,
            Func<string, string, bool> applyParameter)
        {
            if (profileItem.Attribute("name") is XAttribute profileNameAttr)
            {
                if (!updateStatus(profileNameAttr))
                {
                    return false;
                }
            }

            return TryProcessProfileParameters(
                profileItem,
                inputData,
                (xmlAttr, _, resolvedValue) => applyParameter(xmlAttr, resolvedValue));
        }

        private static bool IsSignCertificateTypeMatch(XElement signItem, string certType)
        {
            return string.Equals(GetAttributeValue(signItem, "type"), certType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Raw terminal attributes as read from the input, before mode validation and before the
        /// terminal type is mapped to the enum.
        /// </summary>
        private sealed class TerminalNetworkAttributesParseResult
        {
            internal string IdConnectionRaw { get; init; } = string.Empty;
            internal bool HasConnectionId { get; init; }
            internal Guid IdConnection { get; init; }
            internal string TerminalTypeStr { get; init; } = string.Empty;
            internal string PaymentIp { get; init; } = string.Empty;
            internal int PaymentPort { get; init; }
        }

        private bool TryReadTerminalNetworkAttributes(XElement eData, out TerminalNetworkAttributesParseResult result)
        {
            result = new TerminalNetworkAttributesParseResult();

            var idConnectionStr = GetAttributeValue(eData, "connectionID");
            // A connection counts only when it parses as a GUID and is not the all-zero GUID;
            // IdConnectionRaw keeps the text either way.
            var hasConnectionId = Guid.TryParse(idConnectionStr, out var idConnection) && idConnection != Guid.Empty;
            var terminalTypeStr = GetAttributeValue(eData, "terminal");
            var paymentIp = GetAttributeValue(eData, "ip");

            // A missing or non-numeric port is the only read failure, and it does not call
            // FailParse; the payment or POS caller does that.
            if (!int.TryParse(GetAttributeValue(eData, "port"), out var paymentPort))
            {
                return false;
            }

            result = new TerminalNetworkAttributesParseResult
            {
                IdConnectionRaw = idConnectionStr,
                HasConnectionId = hasConnectionId,
                IdConnection = idConnection,
                TerminalTypeStr = terminalTypeStr,
                PaymentIp = paymentIp,
                PaymentPort = paymentPort
            };

            return true;
        }

        /// <summary>
        /// Payment mode additionally requires a connection ID; every mode needs a non-empty IP and
        /// a port above zero.
        /// </summary>
        private static bool TryValidateTerminalNetworkForMode(ModeFlag mode, TerminalNetworkAttributesParseResult attributes)
        {
            if (mode == ModeFlag.ProcessPayment && !attributes.HasConnectionId)
            {
                return false;
            }

            if (string.IsNullOrEmpty(attributes.PaymentIp))
            {
                return false;
            }

            return attributes.PaymentPort > 0;
        }

        /// <summary>
        /// Validated network values, including the mapped TerminalType, shared by the payment and
        /// POS results.
        /// </summary>
        private sealed class TerminalNetworkParseResult
        {
            internal string IdConnectionRaw { get; init; } = string.Empty;
            internal bool HasConnectionId { get; init; }
            internal Guid IdConnection { get; init; }
            internal string TerminalTypeStr { get; init; } = string.Empty;
            internal TerminalType TerminalType { get; init; }
            internal string PaymentIp { get; init; } = string.Empty;
            internal int PaymentPort { get; init; }
        }

        /// <summary>
        /// Immutable snapshot of a validated payment request, copied into PaymentProcessInfo.
        /// </summary>
        private sealed class PaymentRequestParseResult
        {
            internal Guid IdRequest { get; init; }
            internal Guid IdConnection { get; init; }
            internal bool HasConnectionId { get; init; }
            internal string ProfileName { get; init; } = string.Empty;
            internal string PaymentTypeStr { get; init; } = string.Empty;
            internal PaymentType PaymentType { get; init; }
            internal string TerminalTypeStr { get; init; } = string.Empty;
            internal TerminalType TerminalType { get; init; }
            internal string PaymentIp { get; init; } = string.Empty;
            internal int PaymentPort { get; init; }
        }

        /// <summary>
        /// Immutable snapshot of a validated POS request; InvoiceIdParsed decides whether InvoiceId
        /// is used.
        /// </summary>
        private sealed class PosRequestParseResult
        {
            internal Guid RequestId { get; init; }
            internal string ProfileName { get; init; } = string.Empty;
            internal string ProcessTypeStr { get; init; } = string.Empty;
            internal string IdConnectionRaw { get; init; } = string.Empty;
            internal bool HasConnectionId { get; init; }
            internal string TerminalTypeStr { get; init; } = string.Empty;
            internal TerminalType TerminalType { get; init; }
            internal string PaymentIp { get; init; } = string.Empty;
            internal int PaymentPort { get; init; }
            internal bool InvoiceIdParsed { get; init; }
            internal Guid InvoiceId { get; init; }
        }

        /// <summary>
        /// Fields common to payment and POS requests: type text, profile, request GUID and network
        /// values.
        /// </summary>
        private sealed class TerminalRequestIdentityParseResult
        {
            internal string TypeValue { get; init; } = string.Empty;
            internal string ProfileName { get; init; } = string.Empty;
            internal Guid RequestId { get; init; }
            internal TerminalNetworkParseResult TerminalNetwork { get; init; } = new();
        }

        /// <summary>
        /// Kind of a payment transaction profile, taken from its "name"; Unknown profiles are
        /// skipped.
        /// </summary>
        private enum PaymentProfileKind
        {
            Unknown,
            Request,
            Response,
        }

        /// <summary>
        /// Runs the shared identity and network checks, then requires a payment type that maps to
        /// something other than None.
        /// </summary>
        private bool TryParsePaymentRequestCore(XElement eData, ModeFlag mode, out PaymentRequestParseResult request)
        {
            request = new PaymentRequestParseResult();

            if (!TryParseTerminalRequestIdentity(eData, mode, out var identity))
            {
                return false;
            }

            return TryBuildPaymentRequestResult(identity, out request);
        }

        /// <summary>
        /// Runs the shared checks; the POS result itself cannot fail, because invoiceID is
        /// optional.
        /// </summary>
        private bool TryParsePosRequestCore(XElement eData, ModeFlag mode, out PosRequestParseResult request)
        {
            request = new PosRequestParseResult();

            if (!TryParseTerminalRequestIdentity(eData, mode, out var identity))
            {
                return false;
            }

            return TryBuildPosRequestResult(eData, identity, out request);
        }

        private bool TryParseTerminalRequestIdentity(XElement eData, ModeFlag mode, out TerminalRequestIdentityParseResult result)
        {
            result = new TerminalRequestIdentityParseResult();
            // The checks short-circuit in order, so a missing type is the only FailParse logged
            // even when profile and id are missing as well.
            if (!TryGetRequiredAttribute(eData, "type", out var typeValue) ||
                !TryGetRequiredAttribute(eData, "profile", out var profileName) ||
                !TryParseRequiredRequestId(eData, out var requestId))
            {
                return false;
            }

            if (!TryParseTerminalNetworkCore(eData, mode, out var terminalNetwork))
            {
                return false;
            }

            result = new TerminalRequestIdentityParseResult
            {
                TypeValue = typeValue,
                ProfileName = profileName,
                RequestId = requestId,
                TerminalNetwork = terminalNetwork
            };

            return true;
        }

        private bool TryBuildPaymentRequestResult(TerminalRequestIdentityParseResult identity, out PaymentRequestParseResult result)
        {
            result = new PaymentRequestParseResult();
            // The type text is mapped by the form's payment helper, and a None result rejects the
            // request without FailParse; the payment ParseData adds that.
            var paymentType = LegacyMainForm.PaymentFunc.GetPaymentType(identity.TypeValue);
            if (paymentType == PaymentType.None)
            {
                return false;
            }

            result = new PaymentRequestParseResult
            {
                ProfileName = identity.ProfileName,
                PaymentTypeStr = identity.TypeValue,
                IdRequest = identity.RequestId,
                IdConnection = identity.TerminalNetwork.IdConnection,
                HasConnectionId = identity.TerminalNetwork.HasConnectionId,
                PaymentType = paymentType,
                TerminalTypeStr = identity.TerminalNetwork.TerminalTypeStr,
                TerminalType = identity.TerminalNetwork.TerminalType,
                PaymentIp = identity.TerminalNetwork.PaymentIp,
                PaymentPort = identity.TerminalNetwork.PaymentPort,
            };

            return true;
        }

        private bool TryBuildPosRequestResult(XElement eData, TerminalRequestIdentityParseResult identity, out PosRequestParseResult result)
        {
            result = new PosRequestParseResult();
            var invoiceIdParsed = Guid.TryParse(GetAttributeValue(eData, "invoiceID"), out var invoiceId);

            result = new PosRequestParseResult
            {
                ProfileName = identity.ProfileName,
                ProcessTypeStr = identity.TypeValue,
                RequestId = identity.RequestId,
                IdConnectionRaw = identity.TerminalNetwork.IdConnectionRaw,
                HasConnectionId = identity.TerminalNetwork.HasConnectionId,
                TerminalTypeStr = identity.TerminalNetwork.TerminalTypeStr,
                TerminalType = identity.TerminalNetwork.TerminalType,
                PaymentIp = identity.TerminalNetwork.PaymentIp,
                PaymentPort = identity.TerminalNetwork.PaymentPort,
                InvoiceIdParsed = invoiceIdParsed,
                InvoiceId = invoiceId,
            };

            return true;
        }

        /// <summary>
        /// The "id" attribute must be present and a non-empty GUID. Only a missing id goes through
        /// FailParse here; a malformed one just returns false.
        /// </summary>
        private bool TryParseRequiredRequestId(XElement eData, out Guid requestId)
        {
            requestId = Guid.Empty;

            if (!TryGetRequiredAttribute(eData, "id", out var requestIdStr))
            {
                return false;
            }

            if (!Guid.TryParse(requestIdStr, out requestId) || requestId == Guid.Empty)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads, then validates for the mode, and finally maps the terminal type text to the enum;
        /// an unrecognized type becomes Unknown rather than failing.
        /// </summary>
        private bool TryParseTerminalNetworkCore(XElement eData, ModeFlag mode, out TerminalNetworkParseResult result)
        {
            if (!TryReadTerminalNetworkAttributes(eData, out var attributes))
            {
                result = new TerminalNetworkParseResult();
                return false;
            }

            if (!TryValidateTerminalNetworkForMode(mode, attributes))
            {
                result = new TerminalNetworkParseResult();
                return false;
            }

            result = new TerminalNetworkParseResult
            {
                IdConnectionRaw = attributes.IdConnectionRaw,
                HasConnectionId = attributes.HasConnectionId,
                IdConnection = attributes.IdConnection,
                TerminalTypeStr = attributes.TerminalTypeStr,
                TerminalType = GetTerminalType(attributes.TerminalTypeStr),
                PaymentIp = attributes.PaymentIp,
                PaymentPort = attributes.PaymentPort,
            };

            return true;
        }

        /// <summary>
        /// Empty counts as missing, and both set ErrorDataParse through FailParse with value "".
        /// </summary>
        private bool TryGetRequiredAttribute(XElement element, string attributeName, out string value)
        {
            value = element.Attribute(attributeName)?.Value ?? string.Empty;
            if (string.IsNullOrEmpty(value))
            {
                return FailParse();
            }

            return true;
        }

        /// <summary>
        /// Optional GUID: absent or empty gives Guid.Empty and true, valid text parses, and
        /// anything else fails through FailParse.
        /// </summary>
        private bool TryParseGuidAttribute(XElement element, string attributeName, out Guid value)
        {
            value = Guid.Empty;
            var rawValue = GetAttributeValue(element, attributeName);
            if (string.IsNullOrEmpty(rawValue))
            {
                return true;
            }

            if (Guid.TryParse(rawValue, out value))
            {
                return true;
            }

            return FailParse();
        }

        /// <summary>
        /// Looks the root up directly on XmlDoc and fails through FailParse when it is absent; the
        /// attribute tells the compiler root is non-null after a true result.
        /// </summary>
        private bool TryGetRootElement(XmlData xmlData, string rootElementName, [NotNullWhen(true)] out XElement? root)
        {
            var xmlRoot = xmlData?.XmlDoc?.Element(rootElementName);
            if (xmlRoot != null)
            {
                root = xmlRoot;
                return true;
            }

            root = null;
            return FailParse();
        }

        private static string GetAttributeValue(XElement element, string attributeName)
            => element.Attribute(attributeName)?.Value ?? string.Empty;

        private void WriteParseCompletionStatus(bool itemFound)
            => LegacyMainForm.WriteLogItemStatus(itemFound ? LogFlag.Success : LogFlag.Error);

        private static bool RequiresTerminalConnectionMode(ModeFlag mode)
        {
            // Payment and terminal modes are the ones where a parsed connection ID is copied onto
            // the process object.
            return mode == ModeFlag.ProcessPayment || mode == ModeFlag.Terminal;
        }

        /// <summary>
        /// Central failure path for parsing: it sets ErrorDataParse, logs an error status and
        /// returns false so callers can write "return FailParse();".
        /// </summary>
        private bool FailParse()
        {
            LegacyMainForm.ReturnValue = ReturnValueFlag.ErrorDataParse;
            LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
            return false;
        }

        /// <summary>
        /// Same outcome as FailParse, with the exception also logged as fatal; used by every
        /// ParseData catch block.
        /// </summary>
        private bool HandleParseException(Exception e)
        {
            LegacyMainForm.ReturnValue = ReturnValueFlag.ErrorDataParse;
            LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Fatal(e);
            return false;
        }

        /// <summary>
        /// Static class-named logger shared by all instances and used by the error and info logging
        /// throughout this class.
        /// </summary>
        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }
}
