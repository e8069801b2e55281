/*
 * Encrypts a plain XML document for a single certificate by calling IEncryptHelper.EncryptWithType
 * with XmlDocType.Xml, after validating the streams and the certificate. Errors follow the same
 * pattern as the other encryptors: cancellation and library exceptions pass through, and others
 * are wrapped with CantEncryptDataBadEncodingData.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Helper.StreamHelper;

namespace IxdeTro.CryptoProviders.CryptOperations
{
	internal class IxdeTroEncryptXml : IIxdeTroEncryptXml
	{
		private readonly IEncryptHelper _encryptHelper;
		private readonly ICryptoLoggerAdapter _logger;

		public IxdeTroEncryptXml(
		  IEncryptHelper encryptHelper,
		  ICryptoLoggerAdapter logger)
		{
			_encryptHelper = encryptHelper;
			_logger = logger;
		}

		public void Encrypt(
		  Stream sourceData,
		  Stream encrData,
		  X509Certificate2Tx cert,
		  CancellationToken cancellationToken = default)
		{
			_logger.LogInformation("Шифрование данных");
			_logger.LogInformation("Отпечаток сертификата: " + cert.Thumbprint);
			if (!sourceData.CheckStreamForWorkWithLength())
				throw new TxArgumentException(nameof(sourceData)).LogException(_logger);
			if (!encrData.CheckStreamForWork(true))
				throw new TxArgumentException(nameof(encrData)).LogException(_logger);
			cert.CheckCertificate(nameof(cert), _logger);
			try
			{
				// The single certificate is passed as both recipient and sender, because this
				// entry point takes no separate sender.
				_encryptHelper.EncryptWithType(sourceData, encrData, cert, cert, XmlDocType.Xml, cancellationToken);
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
					"Ошибка при шифровании xml данных [" + ex.Message + "]", 0).LogException(_logger);
			}
		}
	}
}
