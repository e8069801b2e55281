/*
 * Maps provider categories to native provider types and names and to key algorithm ids. It also
 * extracts a container name from a combined "x||y" string, exports a provider's public key info,
 * and copies one provider parameter between two providers. The native wrappers first query a size,
 * then fetch into a buffer of that size, and on failure log and throw an IxdeTroException carrying
 * the native last error. The lookups differ on unknown categories: the provider translation
 * returns (0, null), while both algorithm lookups throw.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.SignHashHelper;

namespace IxdeTro.Helper.ReenroleManager
{
    internal static class ReenrollManagerHelper
    {
        /// <summary>
        /// Returns the native provider type number and provider name for the category, and both
        /// 2001 variants give the same pair. Unknown categories give (0, null) rather than an
        /// exception, so callers see a null Name.
        /// </summary>
        public static (int Type, string Name) TranslateCryptoProviderCategory(this CspType localCspType)
        {
            switch (localCspType)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                    return (75, "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider");
                case CspType.CryptoPro_GostR3410_2012_256:
                    return (80, "Crypto-Pro GOST R 34.10-2012 Cryptographic Service Provider");
                case CspType.CryptoPro_GostR3410_2012_512:
                    return (81, "Crypto-Pro GOST R 34.10-2012 Strong Cryptographic Service Provider");
                case CspType.VipNet_GostR3410_2001:
                    return (2, "Infotecs Cryptographic Service Provider");
                case CspType.VipNet_GostR3410_2012_256:
                    return (77, "Infotecs GOST 2012/512 Cryptographic Service Provider");
                case CspType.VipNet_GostR3410_2012_512:
                    return (78, "Infotecs GOST 2012/1024 Cryptographic Service Provider");
                default:
                    return (0, null);
            }
        }

        public static string ParseContainerName(string containerName)
        {
            // имя контейнера и его описание
            if (containerName.Length > 2 && containerName.Contains("||"))
            {
                // The length guard skips the bare "||". With "abc||def" the result is "def",
                // "||def" gives "def" because empty parts are removed, "abc||" gives "abc", and
                // "a||b||c" gives "b".
                var parts = containerName.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                containerName = parts.Length > 1 ? parts[1] : parts[0];
            }
            return containerName;
        }

        /// <summary>
        /// Exports public key info for the key-exchange key. The first call measures the size, the
        /// second fills a block allocated from heapBlocks, and the structure is read from the start
        /// of that block. The block belongs to heapBlocks, so that retainer governs how long the
        /// exported bytes stay allocated.
        /// </summary>
        public static CERT_PUBLIC_KEY_INFO GetPublicKeyInfo(this IElraVo cryptoNativeApi,
            SafeCryptProvHandle provider, HeapBlockRetainer heapBlocks,
            ICryptoLoggerAdapter logger)
        {
            const string csErrorMessage = "Не удалось получить открытый ключ";
            var length = 0;
            if (!cryptoNativeApi.CryptExportPublicKeyInfo(provider.DangerousGetHandle(),
                CryptKeySpec.AT_KEYEXCHANGE, CommonConst.MyEncodingType, IntPtr.Zero, ref length))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiGetPublicKeyFail,
                            csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }

            var firstPtr = heapBlocks.Alloc(length);

            if (!cryptoNativeApi.CryptExportPublicKeyInfo(provider.DangerousGetHandle(), CryptKeySpec.AT_KEYEXCHANGE,
                CommonConst.MyEncodingType, firstPtr, ref length))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiGetPublicKeyFail,
                            csErrorMessage, cryptoNativeApi.GetLastError), logger);
            }
            return Marshal.PtrToStructure<CERT_PUBLIC_KEY_INFO>(firstPtr);
        }

        /// <summary>
        /// Groups categories by key size across both provider families. Unknown categories are
        /// logged and thrown instead of returning a default.
        /// </summary>
        public static int KeyAlgorithmByCryptoProviderCategory(CspType localCspType, ICryptoLoggerAdapter logger)
        {
            switch (localCspType)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                case CspType.VipNet_GostR3410_2001:
                    return 43557;

                case CspType.CryptoPro_GostR3410_2012_256:
                case CspType.VipNet_GostR3410_2012_256:
                    return 43591;

                case CspType.CryptoPro_GostR3410_2012_512:
                case CspType.VipNet_GostR3410_2012_512:
                    return 43587;

                default:
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiInvalidCertificateSign, "Не определен алгоритм ключевой пары"), logger);
            }
        }

        /// <summary>
        /// The 2012 categories of both key sizes share one value here, unlike the key algorithm
        /// lookup above. Unknown categories throw in the same way.
        /// </summary>
        public static int ExchangeKeyAlgorithmByCryptoProviderCategory(CspType localCspType, ICryptoLoggerAdapter logger)
        {
            switch (localCspType)
            {
                case CspType.CryptoPro_GostR3410_2001:
                case CspType.CryptoPro_GostR3410_2001_ProFile:
                case CspType.VipNet_GostR3410_2001:
                    return 26143;

                case CspType.CryptoPro_GostR3410_2012_256:
                case CspType.CryptoPro_GostR3410_2012_512:
                case CspType.VipNet_GostR3410_2012_256:
                case CspType.VipNet_GostR3410_2012_512:
                    return 26145;

                default:
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiInvalidCertificateSign, "Не определен алгоритм эфемерного ключа"), logger);
            }
        }

        /// <summary>
        /// Copies one provider parameter from hProvSender to hProvResponder. It queries the length
        /// with a null pointer, reads into a byte array of that length, then sets it on the
        /// responder with flags 0. Each step throws its own error code and message. A failed read
        /// returns before the set, so the responder is left untouched.
        /// </summary>
        public static void CopyProvParam(this IElraVo cryptoNativeApi, SafeCryptProvHandle hProvSender,
            SafeCryptProvHandle hProvResponder, CryptProvParam provParam, ICryptoLoggerAdapter logger)
        {
            // определяем размер буфера
            var cbData = 0;
            if (!cryptoNativeApi.CryptGetProvParam(hProvSender, provParam, IntPtr.Zero, ref cbData, 0))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiGetProvParamFail,
                    "Ошибка вычисления размера буфера", cryptoNativeApi.GetLastError), logger);
            }

            // получаем параметр
            var pbData = new byte[cbData];
            if (!cryptoNativeApi.CryptGetProvParam(hProvSender, provParam, pbData, ref cbData, 0))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiGetProvParamFail,
                    "Ошибка при копировании параметров контейнера", cryptoNativeApi.GetLastError), logger);
            }

            // выставляем параметр
            if (!cryptoNativeApi.CryptSetProvParam(hProvResponder, provParam, pbData, 0))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptCsiSetProvParamFail,
                    "Ошибка при установке параметров контейнера", cryptoNativeApi.GetLastError), logger);
            }
        }
    }
}
