using System.IO;
using System.Threading;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.InternalInterfaces
{
	/// <summary>
	/// PKCS#7 decryption. It also reports the recipient certificate that was used, which the
	/// encryption trial relies on.
	/// </summary>
	internal interface IDecryptPkcsHelper
	{
		/// <summary>
		/// Дешифрование данных PKCS#7.
		/// </summary>
		/// <param name="encrData">Данные на вход</param>
		/// <param name="decrData">Дешифрованнные данные</param>
		/// <param name="cancellationToken">Объект отмены задачи</param>
		/// <param name="decryptCertificateInfo">Сертификат, которым производилась дешифрация сообщения</param>
		/// <param name="useCertificateParam">Необходимый строгий параметр для поиска сертификата. Если = null поиск сертификата в хранилищах CURRENT_USER и LOCAL_MACHINE.</param>
		/// <exception cref="CancellationException">Операция отменена пользователем.</exception>
		/// <exception cref="CertificateNotFoundException">Сертификат не найден в хранилище.</exception>
		/// <exception cref="CantFoundAlgoritmForDecryptException">Не удалось найти ключи для дешифрации Crypto-Pro, используются алгоритмы ГОСТ 28147.</exception>
		/// <exception cref="CantOpenCryptMsgHandleException">Проблема при открытии handle сообщения CryptMsg.</exception>
		/// <exception cref="CreateSignatureException">Ошибка при подписи сообщения.</exception>
		/// <exception cref="CreateSignatureOutDataException">Не удалось создать выходные данные после подписи.</exception>
		/// <exception cref="IxdeTroException">Во время подписи сообщения произошла внутренняя ошибка.</exception>
		void Decrypt(
		  Stream encrData,
		  Stream decrData,
		  out IRecipientInfo decryptCertificateInfo,
		  CancellationToken cancellationToken = default,
		  ICertFindParam useCertificateParam = null);
	}
}
