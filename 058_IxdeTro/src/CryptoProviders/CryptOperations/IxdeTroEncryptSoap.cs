/*
 * Encrypts SOAP documents for a recipient on behalf of a sender through
 * IEncryptHelper.EncryptWithType. The two public methods differ only in the XmlDocType they pass,
 * Soap or Soap20. Both share one private routine that logs thumbprints, validates both streams and
 * both certificates, and maps errors. Cancellation and library exceptions propagate, and anything
 * else becomes a logged IxdeTroException with CantEncryptDataBadEncodingData.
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
using IxdeTro.InternalInterfaces.Enums;
using IxdeTro.Helper.StreamHelper;

namespace IxdeTro.CryptoProviders.CryptOperations
{
	internal class IxdeTroEncryptSoap : IIxdeTroEncryptSoap
	{
		private readonly IEncryptHelper _encryptHelper;
		private readonly ICryptoLoggerAdapter _logger;

		public IxdeTroEncryptSoap(
		  IEncryptHelper encryptHelper,
		  ICryptoLoggerAdapter logger)
		{
			_encryptHelper = encryptHelper;
			_logger = logger;
		}

		/// <summary>
		/// Passes recipient before sender, in the helper's own parameter order, which is the
		/// reverse of the order the thumbprints are logged in.
		/// </summary>
		private void EncryptWithType(
		  Stream sourceData,
		  Stream encrData,
		  X509Certificate2Tx recipient,
		  X509Certificate2Tx sender,
		  XmlDocType xmlDocType,
		  CancellationToken cancellationToken = default)
		{
			_logger.LogInformation("Шифрование данных");
			_logger.LogInformation("Отпечатки сертификатов: " + sender.Thumbprint + ", " + recipient.Thumbprint);
			if (!sourceData.CheckStreamForWorkWithLength())
				throw new TxArgumentException(nameof(sourceData)).LogException(_logger);
			if (!encrData.CheckStreamForWork(true))
				throw new TxArgumentException(nameof(encrData)).LogException(_logger);
			recipient.CheckCertificate(nameof(recipient), _logger);
			sender.CheckCertificate(nameof(sender), _logger);
			try
			{
				// Stream positions and output format are left entirely to the helper; this routine
				// adds no framing of its own.
				_encryptHelper.EncryptWithType(sourceData, encrData, recipient, sender, xmlDocType, cancellationToken);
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
					"Ошибка при шифровании xml soap данных [" + ex.Message + "]", 0).LogException(_logger);
			}
		}

		/// <summary>
		/// Plain SOAP variant: the helper receives XmlDocType.Soap.
		/// </summary>
		public void Encrypt(
		  Stream sourceData,
		  Stream encrData,
		  X509Certificate2Tx recipient,
		  X509Certificate2Tx sender,
		  CancellationToken cancellationToken = default)
		{
			this.EncryptWithType(sourceData, encrData, recipient, sender, XmlDocType.Soap, cancellationToken);
		}

		/// <summary>
		/// Identical to Encrypt except that the helper receives XmlDocType.Soap20.
		/// </summary>
		public void EncryptEln20(
		  Stream sourceData,
		  Stream encrData,
		  X509Certificate2Tx recipient,
		  X509Certificate2Tx sender,
		  CancellationToken cancellationToken = default)
		{
			this.EncryptWithType(sourceData, encrData, recipient, sender, XmlDocType.Soap20, cancellationToken);
		}
	}
}
