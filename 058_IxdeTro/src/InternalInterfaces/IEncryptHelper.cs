using System.IO;
using System.Threading;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.InternalInterfaces
{
	/// <summary>
	/// Certificate-based encryption for raw data and for XML documents. The XmlDocType argument
	/// selects plain XML, SOAP or SOAP 2.0 output. The raw variant returns the parameters the
	/// caller needs to keep alongside the ciphertext.
	/// </summary>
	internal interface IEncryptHelper
	{
		/// <summary>
		/// Шифрует поток данных с применением алгоритма ГОСТ 28147.
		/// </summary>
		/// <param name="sourceOf">Шифруемый поток данных</param>
		/// <param name="destination">Зашифрованный поток данных</param>
		/// <param name="senderCertInfo">Данные сертификата источника</param>
		/// <param name="recipientCertData">Данные сертификата получателя</param>
		/// <exception cref="CancellationException">Операция отменена пользователем.</exception>
		/// <exception cref="CreateDataException">Ошибка создания данных.</exception>
		/// <exception cref="CertInHashAndClientCertHashNotEqualException">Отпечаток сертификата отправителя не равен отпечатку сертификата в шифрованном сообщении.</exception>
		/// <exception cref="CertificateNotFoundException">Не найдено сертификатов для подписи.</exception>
		/// <exception cref="ContainerExportKeyException">Ошибка экспорта ключа в контейнере.</exception>
		/// <exception cref="CryptEncryptMessageException">Внутренняя ошибка шифрования.</exception>
		/// <exception cref="CryptoProviderNotFoundException">Криптопровайдер не найден.</exception>
		/// <exception cref="EmbededCertNotFoundException">Ошибка получения встроенного сертификата для xml подписей.</exception>
		/// <exception cref="GetPublicKeyHashException">Не удалось получить хэш публичного ключа.</exception>
		/// <exception cref="IxdeTroException">Внутренняя ошибка.</exception>
		/// <exception cref="TxArgumentException">Неверный аргумент метода.</exception>
		RawEncryptorParams EncryptData(
		  Stream sourceOf,
		  Stream destination,
		  X509Certificate2Tx senderCertInfo,
		  X509Certificate2Tx recipientCertData,
		  CancellationToken cancellationToken = default);

		/// <summary>
		/// Шифрует XML данные с применением алгоритма ГОСТ 28147.
		/// </summary>
		/// <param name="sourceOf">Шифруемый поток данных</param>
		/// <param name="destination">Зашифрованный поток данных</param>
		/// <param name="recipientCertData">Данные сертификата получателя</param>
		/// <exception cref="CancellationException">Операция отменена пользователем.</exception>
		/// <exception cref="CreateDataException">Ошибка создания данных.</exception>
		/// <exception cref="CertInHashAndClientCertHashNotEqualException">Отпечаток сертификата отправителя не равен отпечатку сертификата в шифрованном сообщении.</exception>
		/// <exception cref="CertificateNotFoundException">Не найдено сертификатов для подписи.</exception>
		/// <exception cref="ContainerExportKeyException">Ошибка экспорта ключа в контейнере.</exception>
		/// <exception cref="CryptEncryptMessageException">Внутренняя ошибка шифрования.</exception>
		/// <exception cref="CryptoProviderNotFoundException">Криптопровайдер не найден.</exception>
		/// <exception cref="EmbededCertNotFoundException">Ошибка получения встроенного сертификата для xml подписей.</exception>
		/// <exception cref="GetPublicKeyHashException">Не удалось получить хэш публичного ключа.</exception>
		/// <exception cref="IxdeTroException">Внутренняя ошибка.</exception>
		/// <exception cref="TxArgumentException">Неверный аргумент метода.</exception>
		void EncryptWithType(
		  Stream sourceOf,
		  Stream destination,
		  X509Certificate2Tx recipientCertData,
		  X509Certificate2Tx senderCertInfo,
		  XmlDocType xmlDocType,
		  CancellationToken cancellationToken = default);
	}

}
