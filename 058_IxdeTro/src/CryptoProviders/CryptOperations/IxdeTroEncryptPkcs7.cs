/*
 * Encrypts a stream as a PKCS#7 message for one or more recipient certificates through a native
 * crypto provider. Encrypt validates the streams and the certificate list, opens a verify-only
 * provider context and can optionally probe whether the chosen GOST algorithm works with the
 * recipients' keys. It then hands the actual work to ICryptHelper.Encrypt. The provider handle
 * lives for a single call and is disposed by the using block. IxdeTroException subtypes pass
 * through unchanged; any other exception is wrapped with the CantEncryptDataBadEncodingData code
 * and logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Helper.StreamHelper;

namespace IxdeTro.CryptoProviders.CryptOperations
{
  internal class IxdeTroEncryptPkcs7 : IIxdeTroEncryptPkcs7
  {
    private readonly IElraVo _cryptoNativeApi;
    private readonly ICryptHelper _cryptHelper;
    private readonly IVellaTecTokenLogon _tokenLogon;

    private readonly ICryptoLoggerAdapter _logger;

    private readonly IDecryptPkcsHelper _decryptPkcsHelper;

    public IxdeTroEncryptPkcs7(
      IElraVo cryptoNativeApi,
      ICryptHelper cryptHelper,
      IVellaTecTokenLogon tokenLogon,
      ICryptoLoggerAdapter logger,
      IDecryptPkcsHelper decryptPkcsHelper
    )
    {
      _cryptoNativeApi = cryptoNativeApi;
      _cryptHelper = cryptHelper;
      _tokenLogon = tokenLogon;
      _logger = logger;
      _decryptPkcsHelper = decryptPkcsHelper;
    }

    public void Encrypt(
      Stream sourceData,
      Stream encrData,
      IEnumerable<X509Certificate2Tx> certificates,
      CancellationToken cancellationToken = default,
      CryptType cryptType = CryptType.Simple,
      CryptAlgorithm algorithm = CryptAlgorithm.Tx1,
      bool ignoreSupportCheck = true)
    {
      _logger.LogInformation("Шифрование данных");
      _logger.LogInformation("Отпечатки сертификатов: " + string.Join(", ", certificates.Select(s => s.Thumbprint)));
      if (!sourceData.CheckStreamForWorkWithLength())
        throw new TxArgumentException(nameof(sourceData)).LogException(_logger);
      if (!encrData.CheckStreamForWork(true))
        throw new TxArgumentException(nameof(encrData)).LogException(_logger);
      if (certificates == null)
        throw new TxArgumentException(nameof(certificates)).LogException(_logger);
      // Materialised once, so the sequence is enumerated a single time for the emptiness check,
      // the probe and the real encryption. An empty list is rejected.
      var certInfos = certificates.ToList();
      if (!certInfos.Any())
        throw new TxArgumentException(nameof(certificates)).LogException(_logger);
      try
      {
        cancellationToken.Check(_logger);
        var safeCryptProvHandle = new SafeCryptProvHandle();
        // Acquires a context without a key container (VERIFYCONTEXT) for provider type 75, using
        // the token logon. On failure, the native last error is carried into
        // CryptoProviderNotFoundException.
        if (!_cryptoNativeApi.CryptAcquireContext(ref safeCryptProvHandle, null, null, 75,
          CryptAcquireContextFlags.VERIFYCONTEXT, _tokenLogon))
          throw new CryptoProviderNotFoundException(_cryptoNativeApi.GetLastError).LogException(_logger);

        using (safeCryptProvHandle)
        {
            // The probe runs only when the caller passes false; with the default of true it is
            // skipped.
            if (!ignoreSupportCheck)
              CheckAlgorithmSupport(algorithm, safeCryptProvHandle, certInfos, cancellationToken);
            _cryptHelper.Encrypt(sourceData, encrData, safeCryptProvHandle, certInfos, cancellationToken, cryptType,
              algorithm);
        }

      }
      catch (IxdeTroException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new IxdeTroException(ex, ErrorCodes.CantEncryptDataBadEncodingData,
            "Ошибка при шифровании данных [" + ex.Message + "]", 0).LogException(_logger);
      }
    }

    /// <summary>
    /// Only GostCryptoPro2015 and Gost2012_256 are probed; any other algorithm falls through the
    /// switch and returns at once. The probe encrypts two bytes as Base64 for the same recipients
    /// and decrypts them back in memory.
    /// </summary>
    private void CheckAlgorithmSupport(CryptAlgorithm algorithm, SafeCryptProvHandle provider,
      IList<X509Certificate2Tx> certs, CancellationToken cancellationToken = default)
    {
      switch (algorithm)
      {
        case global::IxdeTro.Interface.Enums.CryptAlgorithm.GostCryptoPro2015:
        case global::IxdeTro.Interface.Enums.CryptAlgorithm.Gost2012_256:
        {
          IRecipientInfo info = null;
          try
          {
            var data = new MemoryStream(new byte[] { 0x1, 0x2 });
            var encrData = new MemoryStream();
            _cryptHelper.Encrypt(data, encrData, provider, certs, cancellationToken, CryptType.Base64, algorithm);
            encrData.Position = 0;
            var decrData = new MemoryStream();
            // Decrypt fills info with the recipient it used. It stays null if decryption fails
            // before a recipient is identified.
            _decryptPkcsHelper.Decrypt(encrData, decrData, out info, cancellationToken);
          }
          catch (CancellationException)
          {
            throw;
          }
          catch (IxdeTroException ex)
          {
            // Failure becomes KeyNotSupportedAlghorithmException only when a recipient was found
            // and the provider error is one of these three codes. Every other probe failure except
            // cancellation is ignored, and the real encryption still runs.
            if (info != null)
              if (ex.CryptoErrorCode == -2146893795
                || ex.CryptoErrorCode == -2146893804
                || ex.CryptoErrorCode == -2146435038)
                throw new KeyNotSupportedAlghorithmException(ex.CryptoErrorCode, info);
          }
          catch (Exception)
          {
            //ignored
          }

          break;
        }
      }
    }
  }
}
