/*
 * Validates the input and output streams and both certificates, then delegates raw encryption from
 * sender to receiver to IEncryptHelper.EncryptData and returns the parameters it produces.
 * Cancellation and library exceptions propagate unchanged. Any other exception is wrapped in an
 * IxdeTroException with the CantEncryptDataBadEncodingData code and logged.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Helper.StreamHelper;
namespace IxdeTro.CryptoProviders.CryptOperations
{
  internal class IxdeTroEncryptRaw : IIxdeTroEncryptRaw
  {
    private readonly IEncryptHelper _encryptHelper;
    private readonly ICryptoLoggerAdapter _logger;

    public IxdeTroEncryptRaw(IEncryptHelper encryptHelper, ICryptoLoggerAdapter logger)
    {
      _encryptHelper = encryptHelper;
      _logger = logger;
    }

    /// <summary>
    /// The returned RawEncryptorParams come straight from the helper; this method only logs,
    /// validates and maps exceptions.
    /// </summary>
    public RawEncryptorParams EncryptData(
      Stream sourceOf,
      Stream destination,
      X509Certificate2Tx sender,
      X509Certificate2Tx receiver,
      CancellationToken cancellationToken = default)
    {
      _logger.LogInformation("Шифрование данных");
      _logger.LogInformation("Отпечатки сертификатов: " + sender.Thumbprint + ", " + receiver.Thumbprint);
      // The source must be usable with a known length and the destination must be writable. Both
      // checks run before either certificate is checked.
      if (!sourceOf.CheckStreamForWorkWithLength())
        throw new TxArgumentException(nameof(sourceOf)).LogException(_logger);
      if (!destination.CheckStreamForWork(true))
        throw new TxArgumentException(nameof(destination)).LogException(_logger);
      // Sender is checked before receiver, so each failure names the parameter it came from.
      sender.CheckCertificate(nameof(sender), _logger);
      receiver.CheckCertificate(nameof(receiver), _logger);
      try
      {
        return _encryptHelper.EncryptData(sourceOf, destination, sender, receiver, cancellationToken);
      }
      catch (CancellationException)
      {
        throw;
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
  }
}
