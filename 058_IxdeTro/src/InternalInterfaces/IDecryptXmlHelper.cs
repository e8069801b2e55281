using System.Collections.Generic;
using System.IO;
using System.Threading;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.InternalInterfaces
{
	/// <summary>
	/// Decrypts XML content using an encrypted session key. The key can be decrypted with one of
	/// several candidate certificates or with one specific certificate. In the single-certificate
	/// overload, a null certificate raises CertificateNotFoundException.
	/// </summary>
	internal interface IDecryptXmlHelper
	{
		/// <summary>
		/// Дешифровка XML данных.
		/// </summary>
		/// <param name="bEncryptedKey">Байты дешифруемого ключа</param>
		/// <param name="encryptedData">Зашифроованные данные</param>
		/// <param name="destination">Дешифрованные данные</param>
		/// <param name="certEncrypts">Сертификаты, для дешифрации ключей</param>
		/// <param name="cancellationToken">Объект отмены задачи</param>
		/// <exception cref="CancellationException">Операция отменена пользователем.</exception>
		/// <exception cref="CreateSignatureException">Ошибка при подписи сообщения.</exception>
		/// <exception cref="CreateSignatureOutDataException"> Не удалось создать выходные данные после подписи.</exception>
		/// <exception cref="IxdeTroException"> Во время подписи сообщения произошла внутренняя ошибка.</exception>
		/// <exception cref="CantGetEnumeratorOfCertDataException"> Не удалось получить IEnumerator данных из массива сертификатов.</exception>
		/// <exception cref="CryptoProviderNotFoundException">Ошибка получения контекста криптопровайдера.</exception>
		/// <exception cref="PrivateKeyForDecryptionNotFoundException">Приватный ключ для дешифрации сообщения не найден.</exception>
		/// <exception cref="PublicKeyInStreamNotFoundException">Не найдено публичного ключа в зашифрованном сообщении.</exception>
		void DecryptXml(
		  byte[] bEncryptedKey,
		  Stream encryptedData,
		  Stream destination,
		  IEnumerable<X509Certificate2Tx> certEncrypts,
		  CancellationToken cancellationToken = default);

		/// <summary>
		/// Дешифровка XML данных.
		/// </summary>
		/// <param name="bEncryptedKey">Байты дешифруемого ключа</param>
		/// <param name="encryptedData">Зашифроованные данные</param>
		/// <param name="destination">Дешифрованные данные</param>
		/// <param name="cancellationToken">Объект отмены задачи</param>
		/// <param name="certToDecrypt">Сертификат, для дешифрации ключей</param>
		/// <exception cref="CancellationException">Операция отменена пользователем.</exception>
		/// <exception cref="CreateSignatureException">Ошибка при подписи сообщения.</exception>
		/// <exception cref="CreateSignatureOutDataException"> Не удалось создать выходные данные после подписи.</exception>
		/// <exception cref="IxdeTroException"> Во время подписи сообщения произошла внутренняя ошибка.</exception>
		/// <exception cref="CertificateNotFoundException">Сертификат для дешифровки передан как null.</exception>
		/// <exception cref="CryptoProviderNotFoundException">Ошибка получения контекста криптопровайдера.</exception>
		/// <exception cref="CantLoadBufferToNativePtrException">Не удалось загрузить данные в указатель внутренней структуры.</exception>
		void DecryptXml(
		  byte[] bEncryptedKey,
		  Stream encryptedData,
		  Stream destination,
		  X509Certificate2Tx certToDecrypt,
		  CancellationToken cancellationToken = default);
	}
}
