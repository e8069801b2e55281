/*
 * Helpers used while building certificate requests. They split and parse distinguished-name
 * strings into key/value pairs, and map a provider category to hash and signature OIDs and to a
 * provider label. They also build key container names from a transliterated cn, an optional inn
 * and the current time, and turn hex thumbprints into bytes. Subject alternative names are encoded
 * through a native encode call that first asks for the needed size and then fills a buffer. The
 * native structures are built in memory taken from the caller's HeapBlockRetainer, and every
 * method is static and keeps no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.SignHashHelper;
// ReSharper disable InconsistentNaming, BitwiseOperatorOnEnumWithoutFlags

namespace IxdeTro.Helper.ReenroleManager
{
    internal static partial class CertRequestHelper
    {
        /// <summary>
        /// Walks the string once, reading a key up to each '=' and a value up to the next unquoted
        /// ','. Keys are not trimmed, but whitespace after a separator is skipped. Pairs keep input
        /// order and duplicates. With bSkipQM true, enclosing quotes and escaping backslashes are
        /// removed. Example: CN="Ivan, Ltd", O=Org yields (CN, Ivan, Ltd) and (O, Org).
        /// </summary>
        internal static List<(string Key, string Value)> SplitDN(string strDN, bool bSkipQM = true)
        {
            var dn = new List<(string Key, string Value)>();

            var i = 0;
            while (i < strDN.Length)
            {
                var index = strDN.IndexOf('=', i);
                if (index == -1)
                {
                    // With no further '=', any remaining text is ignored.
                    break;
                }

                var key = strDN.Substring(i, index - i);
                i = index + 1;
                var builder = new StringBuilder();
                var useQuotes = false;
                // A value that opens with a quote switches to quoted mode, where commas belong to
                // the value.
                if (i < strDN.Length && strDN[i] == '"')
                {
                    if (!bSkipQM)
                    {
                        builder.Append(strDN[i]);
                    }
                    i++;
                    useQuotes = true;
                }

                // A key at the very end with no value, or with only an opening quote, ends parsing
                // without adding a pair.
                if (i >= strDN.Length)
                {
                    break;
                }

                while (i < strDN.Length)
                {
                    switch (strDN[i])
                    {
                        case '"':
                            if (useQuotes)
                            {
                                if (!bSkipQM)
                                    builder.Append(strDN[i]);

                                // Inside quotes, a doubled quote stands for one literal quote and
                                // keeps quoted mode on, while a single quote closes it. With
                                // bSkipQM false, both quote characters are also kept.
                                if (i + 1 < strDN.Length && strDN[i + 1] == '"')
                                {
                                    builder.Append('"');
                                    i++;
                                }
                                else
                                {
                                    useQuotes = false;
                                }
                            }
                            else
                            {
                                builder.Append(strDN[i]);
                            }

                            i++;
                            break;
                        case '\\':
                            if (!bSkipQM)
                                builder.Append(strDN[i]);

                            i++;
                            // A backslash at the very end of the input discards the whole value
                            // built so far, so that pair is not added.
                            if (i >= strDN.Length)
                            {
                                builder.Clear();
                                break;
                            }

                            if (useQuotes)
                            {
                                // Inside quotes with bSkipQM true, the backslash is kept unless it
                                // escapes a backslash or a quote, so only those two are unescaped.
                                if (bSkipQM && strDN[i] != '\\' && strDN[i] != '"')
                                {
                                    builder.Append('\\');
                                }

                                builder.Append(strDN[i]);
                                i++;
                                break;
                            }

                            // Outside quotes, the character after a backslash is taken literally,
                            // so an escaped comma does not end the value.
                            builder.Append(strDN[i]);
                            i++;
                            break;
                        default:
                            // An unquoted comma is not consumed here; the check after the switch
                            // consumes it and ends the value, which keeps the loop moving forward.
                            if (useQuotes || strDN[i] != ',')
                            {
                                builder.Append(strDN[i]);
                                i++;
                            }
                            break;
                    }

                    if (!useQuotes && i < strDN.Length && strDN[i] == ',')
                    {
                        i++;
                        break;
                    }
                }

                // Empty values are dropped, e.g. "CN=,O=x" yields only (O, x).
                if (builder.Length > 0)
                {
                    dn.Add((key, builder.ToString()));
                }

                // Skipping spaces after the separator keeps the next key from starting with a
                // blank, e.g. in "O=a, CN=b".
                while (i < strDN.Length && char.IsWhiteSpace(strDN[i]))
                {
                    i++;
                }
            }
            return dn;
        }

        /// <summary>
        /// Both provider families of the same key size share one hash OID. An unknown category
        /// gives an empty string rather than an error.
        /// </summary>
        internal static string HashMethodByCryptoProviderCategory(CspType provider_category)
        {
            switch (provider_category)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                case CspType.VipNet_GostR3410_2001:
                    return "1.2.643.2.2.9"; //GOST3411
                case CspType.CryptoPro_GostR3410_2012_256:
                case CspType.VipNet_GostR3410_2012_256:
                    return "1.2.643.7.1.1.2.2"; //2012_256
                case CspType.CryptoPro_GostR3410_2012_512:
                case CspType.VipNet_GostR3410_2012_512:
                    return "1.2.643.7.1.1.2.3"; //2012_512
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same grouping as the hash mapping but yields the signature algorithm OID, with
        /// an empty string for unknown categories.
        /// </summary>
        internal static string SignatureAlgorithmByCryptoProviderCategory(CspType providerCategory)
        {
            switch (providerCategory)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                case CspType.VipNet_GostR3410_2001:
                    return "1.2.643.2.2.3"; //2001
                case CspType.CryptoPro_GostR3410_2012_256:
                case CspType.VipNet_GostR3410_2012_256:
                    return "1.2.643.7.1.1.3.2"; //2012_256
                case CspType.CryptoPro_GostR3410_2012_512:
                case CspType.VipNet_GostR3410_2012_512:
                    return "1.2.643.7.1.1.3.3"; //2012_512
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Groups by provider family rather than by key size and returns a fixed label for that
        /// family. Unknown categories give an empty string.
        /// </summary>
        internal static string SubjectSignProviderByCryptoProviderCategory(CspType providerCategory)
        {
            switch (providerCategory)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                case CspType.CryptoPro_GostR3410_2012_256:
                case CspType.CryptoPro_GostR3410_2012_512:
                    return "СКЗИ КриптоПро CSP";
                case CspType.VipNet_GostR3410_2001:
                case CspType.VipNet_GostR3410_2012_256:
                case CspType.VipNet_GostR3410_2012_512:
                    return "СКЗИ VipNet CSP";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The inn part is included only when its transliteration has exactly 10 or 12 characters.
        /// Transliteration keeps digits and drops punctuation, so "1234-567890" becomes
        /// "1234567890", which has 10 characters and is included. Any other length, including
        /// empty, leaves the inn out. The local time is appended as dd.MM.yyyy_HH.mm.ss.
        /// </summary>
        internal static string GenContainerNameByCnAndINN(string cn, string inn)
        {
            string containerName;
            var result = Transliterate(inn);
            if (result.Length == 10 || result.Length == 12)
            {
                containerName = $"{Transliterate(cn)}_{result}_{DateTime.Now:dd.MM.yyyy_HH.mm.ss}";
            }
            else
            {
                containerName = $"{Transliterate(cn)}_{DateTime.Now:dd.MM.yyyy_HH.mm.ss}";
            }

            return containerName;
        }

        /// <summary>
        /// Lowercases the text, then emits the table spelling of each character; unmapped
        /// characters such as spaces and punctuation are dropped. The first max(1, spaces − 1)
        /// words are kept whole and each later word contributes only its first character. Example:
        /// two spaces give cnt = 1, so word one stays whole and words two and three become
        /// initials. Text with no spaces is kept whole.
        /// </summary>
        internal static string Transliterate(string text)
        {
            text = text.ToLower();
            // cnt counts how many more spaces may pass before words shrink to initials. The floor
            // of 1 keeps the first word whole even with zero or one space.
            var cnt = text.Count(ch => ch == ' ') - 1;
            if (cnt < 1)
            {
                cnt = 1;
            }
            var tMap = GetTransMap();
            var builder = new StringBuilder();
            var bFirst = true;

            foreach (var ch in text)
            {
                // Once cnt reaches 0, bFirst lets through only the first character after each
                // space. A word starting with an unmapped character therefore contributes nothing,
                // because bFirst is cleared anyway.
                if (cnt > 0 || bFirst)
                {
                    if (tMap.TryGetValue(ch, out string value))
                        builder.Append(value);
                }
                if (ch == ' ')
                {
                    if (cnt > 0)
                    {
                        cnt--;
                    }
                    else
                    {
                        bFirst = true;
                    }
                }
                else if (cnt == 0)
                {
                    bFirst = false;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a new map on every call: the listed characters to their Latin spellings, then
        /// lowercase a–z and 0–9 to themselves. Uppercase Latin letters are not mapped, which works
        /// because Transliterate lowercases its input first.
        /// </summary>
        internal static Dictionary<char, string> GetTransMap()
        {
            var tMap = new Dictionary<char, string>
            {
                [(char)0x430] = "a",
                [(char)0x431] = "b",
                [(char)0x432] = "v",
                [(char)0x433] = "g",
                [(char)0x434] = "d",
                [(char)0x435] = "e",
                [(char)0x451] = "e",
                [(char)0x436] = "zh",
                [(char)0x437] = "z",
                [(char)0x438] = "i",
                [(char)0x439] = "y",
                [(char)0x43A] = "k",
                [(char)0x43B] = "l",
                [(char)0x43C] = "m",
                [(char)0x43D] = "n",
                [(char)0x43E] = "o",
                [(char)0x43F] = "p",
                [(char)0x440] = "r",
                [(char)0x441] = "s",
                [(char)0x442] = "t",
                [(char)0x443] = "u",
                [(char)0x444] = "f",
                [(char)0x445] = "kh",
                [(char)0x446] = "tc",
                [(char)0x447] = "ch",
                [(char)0x448] = "sh",
                [(char)0x449] = "shch",
                [(char)0x44B] = "y",
                [(char)0x44D] = "e",
                [(char)0x44E] = "iu",
                [(char)0x44F] = "ia"
            };
            for (var ch = 'a'; ch <= 'z'; ch++)
            {
                tMap[ch] = new string(ch, 1);
            }
            for (var ch = '0'; ch <= '9'; ch++)
            {
                tMap[ch] = new string(ch, 1);
            }
            return tMap;
        }
        
        /// <summary>
        /// Each key runs from the previous split point to the next '='. Its value ends at the last
        /// comma before the following '=', so "O=A, B, CN=x" gives O → "A, B" and CN → "x". Keys
        /// and values are trimmed, and a later duplicate key overwrites an earlier one. A string
        /// with no '=', or one starting with '=', gives an empty map.
        /// </summary>
        internal static Dictionary<string, string> ParseDn(string strDN)
        {
            var dn = new Dictionary<string, string>();

            var i = 0;
            var index = strDN.IndexOf('=', i);
            while (index > 0)
            {
                var key = strDN.Substring(i, index - i);
                var nextIndex = strDN.IndexOf('=', index + 1);
                string value;
                if (nextIndex < 0)
                {
                    value = strDN.Substring(index + 1);
                }
                else
                {
                    i = nextIndex;
                    // Scans back from the next '=' to the nearest comma; after the increment, i
                    // sits one past that comma, at the start of the next key.
                    while (--i > index && strDN[i] != ',') { }

                    i++;
                    // The extra − 1 leaves out the comma itself. For "CN=Ivan, O=Org", index = 2
                    // and i = 8, so the value is Substring(3, 4) = "Ivan".
                    value = strDN.Substring(index + 1, i - (index + 1) - 1);
                }
                key = key.Trim();
                value = value.Trim();
                // Doubled quotes are swapped for a placeholder, lone quotes are removed, and the
                // placeholder then becomes one quote. So "A ""B""" becomes A "B".
                dn[key] = value
                    .Replace(@"""""", "%^&(#)")
                    .Replace("\"", "")
                    .Replace("%^&(#)", @"""");

                // i already points at the start of the next key, so only index needs to move.
                index = nextIndex;
            }
            return dn;
        }

        /// <summary>
        /// Tries the keys in argument order and returns the first match, so callers can list
        /// preferred names before fallbacks. It returns "" when nothing matches or no keys are
        /// given.
        /// </summary>
        internal static string GetDnField(IDictionary<string, string> mapDn, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (mapDn.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            return "";
        }

        /// <summary>
        /// Exact string comparison against three public-key OIDs; any other value, including null,
        /// throws.
        /// </summary>
        internal static uint HashAlgorithmByPublicKeyOid(string pszObjId)
        {
            if (pszObjId == "1.2.643.2.2.19")
            {
                return 32798u;
            }
            if (pszObjId == "1.2.643.7.1.1.1.1")
            {
                return 32801u;
            }
            if (pszObjId == "1.2.643.7.1.1.1.2")
            {
                return 32802u;
            }
            throw new IxdeTroException(ErrorCodes.CryptCsiInvalidCertificateSign, "Hash algorithm not found");
        }

        /// <summary>
        /// Reads two hex digits per byte, high nibble first, in either letter case; e.g. "0aFF"
        /// gives {0x0A, 0xFF}. An empty string gives an empty array. An odd length, or any non-hex
        /// character such as a space, throws the thumbprint format error.
        /// </summary>
        internal static byte[] FillFromHex(string sHexValue)
        {
            var length = sHexValue.Length;
            const string csError = "Не удалось преобразовать отпечаток сертификата в массив данных.";

            int Hex2Int(char ch)
            {
                if (ch >= '0' && ch <= '9')
                {
                    return ch - '0';
                }

                if (ch >= 'a' && ch <= 'f')
                {
                    return ch - 'a' + 10;
                }

                if (ch >= 'A' && ch <= 'F')
                {
                    return ch - 'A' + 10;
                }
                throw new IxdeTroException(ErrorCodes.CryptCsiThumbprintFormatError, csError);
            }
            if (length % 2 != 0)
            {
                throw new IxdeTroException(ErrorCodes.CryptCsiThumbprintFormatError, csError);
            }
            var bytes = new byte[length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                var hi = Hex2Int(sHexValue[i * 2]);
                var low = Hex2Int(sHexValue[i * 2 + 1]);
                // For the pair 'F','F': (15 << 4) | 15 = 255.
                bytes[i] = (byte)((hi << 4) | low);
            }
            return bytes;
        }
        /// <summary>
        /// Builds a native array of entries and the info structure around it, all in heapBlocks
        /// memory, then encodes them with structure type 12 through the helper below. Only "DNS"
        /// keys are accepted; any other key throws after earlier entries have already been written.
        /// The entries point to strings in heapBlocks, and encoding runs before return while that
        /// memory is still allocated.
        /// </summary>
        internal static unsafe byte[] GetAltNameInfoBuf(this IElraVo cryptoNativeApi, IList<KeyValuePair<string, string>> altNames, HeapBlockRetainer heapBlocks, ICryptoLoggerAdapter logger)
        {
            // Выделяем память под CERT_ALT_NAME_ENTRY[altname.Length]
            var prgAltEntry = heapBlocks.Alloc(Marshal.SizeOf(typeof(CERT_ALT_NAME_ENTRY)) * (altNames.Count));

            // Проходим по списку альтернативных имен
            // Заполняем массив CERT_ALT_NAME_ENTRY
            var rgAltEntry = (CERT_ALT_NAME_ENTRY*)prgAltEntry;
            foreach (var altName in altNames)
            {
                if (altName.Key != "DNS")
                    throw LoggerHelper.LogException(new TxArgumentException("Допустимы только значения типа  DNS"), logger);

                // Sets the entry's choice value and fills the DNS-name member of its union, then
                // advances the pointer by one entry.
                rgAltEntry->dwAltNameChoice = 3;
                rgAltEntry->Value.pwszDNSName = heapBlocks.AllocWideString(altName.Value);
                rgAltEntry++;
            }

            // структура содержит массив CERT_ALT_NAME_ENTRY и их количество
            var certAltNameEntry = new CERT_ALT_NAME_INFO
            {
                cAltEntry = altNames.Count,
                rgAltEntry = prgAltEntry
            };
            // The structure is placed in heapBlocks memory so that a pointer can be passed to the
            // encoder. cAltEntry equals the number of entries written above.
            var pvStructInfo = heapBlocks.AllocStruct(certAltNameEntry);

            // Выполняем кодирование расширения Альтернативное имя субъекта
            return cryptoNativeApi.CryptEncodeObject(CommonConst.MyEncodingType,
                12, pvStructInfo,
                "Не удалось закодировать объект Дополнительное имя субъекта сертификата", logger);

        }
        /// <summary>
        /// Calls the native encoder twice. The first call, with a null buffer, reports the needed
        /// length in cbEncoded, and the second writes into an array of that length. Either failure
        /// is logged and thrown with the native last error. This overload takes the structure type
        /// as a number.
        /// </summary>
        internal static byte[] CryptEncodeObject(this IElraVo cryptoNativeApi, int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, string csErrorMessage, ICryptoLoggerAdapter logger)
        {
            var cbEncoded = 0;
            if (!cryptoNativeApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, null, ref cbEncoded))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiCryptEncodeObjectFail,
                csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }
            var pbEncoded = new byte[cbEncoded];
            if (!cryptoNativeApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref cbEncoded))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiCryptEncodeObjectFail,
                csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }
            return pbEncoded;
        }

        /// <summary>
        /// Works like the numeric overload, with the same size query, fill and error handling, but
        /// takes the structure type as a string.
        /// </summary>
        internal static byte[] CryptEncodeObject(this IElraVo cryptoNativeApi, int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, string csErrorMessage, ICryptoLoggerAdapter logger)
        {
            var cbEncoded = 0;
            if (!cryptoNativeApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, null, ref cbEncoded))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiCryptEncodeObjectFail,
                csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }
            var pbEncoded = new byte[cbEncoded];
            if (!cryptoNativeApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref cbEncoded))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiCryptEncodeObjectFail,
                csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }
            return pbEncoded;
        }
    }
}
