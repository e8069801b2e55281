/*
 * Queries a cryptographic service provider through the native crypto API for its name, version and
 * licence data. Each public method opens a verify-context provider handle with
 * CreateCryptProviderHandle and disposes it on exit. Provider parameters are read with a two-call
 * pattern: a size query first, then a read into a buffer of that size. Failures become
 * IxdeTroException instances that are logged through the injected logger, via the LoggerHelper
 * extension, before being thrown.
 */
using System;
using System.Runtime.InteropServices;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Support;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;
using IxdeTro.Model.Internal;

namespace IxdeTro.Helper
{
	internal class ServiceHelper : IServiceHelper
	{
		private readonly IElraVo _cryptoNativeApi;
		private readonly ICryptoLoggerAdapter _logger;
		private readonly IVellaTecTokenLogon _tokenLogon;

		public ServiceHelper(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon,
			ICryptoLoggerAdapter logger)
		{
			_cryptoNativeApi = cryptoNativeApi;
			_tokenLogon = tokenLogon;
			_logger = logger;
		}

		public ICspVersion GetCspVersion(CspType cspType = CspType.Default)
		{
			try
			{
				using (var hashProvider = CreateCryptProviderHandle(cspType))
				{
					int dcDataLen = 0;
					// Called with a null buffer, this call only fills dcDataLen with the size the
					// provider name needs.
					if (!_cryptoNativeApi.CryptGetProvParam(hashProvider, 4, null, ref dcDataLen, 0))
					{
						throw new IxdeTroException(ErrorCodes.Error,
								"Не удалось получить имя криптопровайдера", _cryptoNativeApi.GetLastError)
							.LogException(_logger);
					}

					// The capacity is taken from the size reported above, so the second call can
					// write the whole name.
					var providerName = new System.Text.StringBuilder(dcDataLen);

					if (!_cryptoNativeApi.CryptGetProvParam(hashProvider, 4, providerName, ref dcDataLen, 0))
					{
						throw new IxdeTroException(ErrorCodes.Error,
								"Не удалось получить имя криптопровайдера", _cryptoNativeApi.GetLastError)
							.LogException(_logger);
					}

					// Эта информация есть и в расширенной структуре, но в структуре это значение может быть
					// не заполнено... 
					var ver = CryptGetProvParamSupport(hashProvider, (uint)CryptProvParam.PP_VERSION, 0u);

					uint cryptoProVer = 0;
					var versionExSize = (uint)Marshal.SizeOf(typeof(PROV_PP_VERSION_EX));
					var exData = new byte[(int)versionExSize];

					// The extended structure is optional: if this call fails, BuildVer stays 0 and
					// the method still returns.
					if (_cryptoNativeApi.CryptGetProvParam(hashProvider, 138u, exData,
						    ref versionExSize, 0u))
					{
						unsafe
						{
							fixed (byte* pdata = exData)
							{
								// The buffer is pinned so its address can be passed to
								// PtrToStructure, and only the build field is kept.
								cryptoProVer = ((PROV_PP_VERSION_EX)Marshal.PtrToStructure((IntPtr)pdata,
									typeof(PROV_PP_VERSION_EX))).PKZI_Build;
							}
						}
					}

					// Major and minor versions come from the low two bytes of the four-byte
					// PP_VERSION value; for example, 0x0405 gives major 4 and minor 5.
					return new CspVersion
					{
						ProvName = providerName.ToString(),
						MajorVer = BitConverter.ToUInt32(ver, 0) >> 8 & 0xff,
						MinorVer = BitConverter.ToUInt32(ver, 0) & 0xff,
						BuildVer = cryptoProVer,
					};
				}
			}
			catch (Exception e)
			{
				// Every failure in the block is wrapped here with its message appended and then
				// logged, including an IxdeTroException that was already thrown and logged above.
				throw new IxdeTroException(e, ErrorCodes.Error,
						"Ошибка при получении информации о крипто провайдере [" + e.Message + "]")
					.LogException(_logger);
			}
		}


		public ILicenseValidationResult ValidateLicense(CspType cspType = CspType.Default)
		{
			try
			{
				_logger.LogTrace($"Выполняем валидацию лицензии для крипто провайдера типа [{cspType}]");

				using (var hashProvider = CreateCryptProviderHandle(cspType))
				{
					var dcDataLen = 0;

					// A failed size query is reported as a negative licence result with a warning
					// instead of an exception; only thrown exceptions, such as a missing provider,
					// reach the catch.
					if (!_cryptoNativeApi.CryptGetProvParam(
						    hashProvider,
						    158,
						    null,
						    ref dcDataLen, 0))
					{
						//Ошибка - лицензия никак не проверена:
						_logger.LogWarning("Результат валидации лицензии КП отрицательный!");
						return new LicenseValidationResult(false);
					}

					var data = new System.Text.StringBuilder(dcDataLen);

					if (!_cryptoNativeApi.CryptGetProvParam(hashProvider, 158,
						    data, ref dcDataLen,
						    0))
					{
						//Ошибка - лицензия никак не проверена:
						return new LicenseValidationResult(false);
					}

					return new LicenseValidationResult(true, data.ToString());
				}
			}
			catch (Exception e)
			{
				throw new IxdeTroException(e, ErrorCodes.Error, $"Ошибка при получении информации о лицензии крипто провайдера с типом [{cspType}] [{e.Message}]")
					.LogException(_logger);
			}
		}


		private SafeCryptProvHandle CreateCryptProviderHandle(CspType cspType)
		{
			_logger.LogTrace($"Получаем дескриптор криптопровайдера для типа [{cspType}]");

			// The default type keeps category 75 with no provider name; other types are translated
			// to a category and a name by ReenrollManagerHelper.
			int category = 75;
			string name = null;
			if (cspType != CspType.Default)
			{
				(category, name) = ReenrollManagerHelper.TranslateCryptoProviderCategory(cspType);
			}

			var hashProvider = new SafeCryptProvHandle();
			// CRYPT_VERIFYCONTEXT opens the provider without a key container, which is enough for
			// reading provider parameters.
			if (!_cryptoNativeApi.CryptAcquireContext(ref hashProvider, null, name,
				    category,
				    CryptAcquireContextFlags.CRYPT_VERIFYCONTEXT,
				    _tokenLogon))
			{
				throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError)
					.LogException(_logger);
			}

			return hashProvider;
		}

		private byte[] CryptGetProvParamSupport(SafeCryptProvHandle hProv, uint dwParam, uint dwFlags)
		{
			// The fixed four-byte buffer suits parameters that return a single 32-bit value, such
			// as PP_VERSION; a longer value makes the call fail and throw.
			uint pdDataLen = 4;
			var pbData = new byte[pdDataLen];

			if (!_cryptoNativeApi.CryptGetProvParam(
				    hProv,
				    dwParam,
				    pbData,
				    ref pdDataLen,
				    dwFlags))
			{
				throw new IxdeTroException(ErrorCodes.Error,
						$"Не удалось получить параметр криптопровайдера ({dwParam})", _cryptoNativeApi.GetLastError)
					.LogException(_logger);
			}

			return pbData;
		}
	}
}
