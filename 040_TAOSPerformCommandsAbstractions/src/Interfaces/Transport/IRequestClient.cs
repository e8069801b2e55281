using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Transport;

/// <summary>
/// Интерфейс клиента выполнения запросов.
/// </summary>
public interface IRequestClient: IDisposable
{
    /// <summary>
    /// Выполняет отправку ошибки в API.
    /// </summary>
    /// <param name="errorMsg">Модель с описанием ошибки.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    Task SendError(PerformErrorDTO errorMsg, IPerformCommandsArgs performCommandsArgs);


    /// <summary>
    /// Выполняет запрос с добавлением заголовка авторизации, контентом переданным фабрикой и повтором запроса в случае неуспешного статуса код ответа.
    /// </summary>
    /// <param name="path">Конечная точка.</param>
    /// <param name="requestContent">Контент запроса.</param>
    /// <param name="performCommandsArgs">Аргументы запроса.</param>
    /// <param name="method">Метод запроса.</param>
    /// <returns>Ответ от сервера.</returns>
    Task<HttpResponseMessage> PerformRequestWithAuthAndRetry(
        string path,
        HttpContent requestContent,
        IPerformCommandsArgs performCommandsArgs,
        HttpMethod method);

    /// <summary>
    /// Запрашивает цепочки пакетов из ожидающих обработку.
    /// </summary>
    /// <param name="performCommandsArgs">Аргументы запроса.</param>
    /// <returns>Цепочки пакетов.</returns>
    /// <exception cref="ArgumentNullException">performCommandsArgs является null.</exception>
    Task<PackageChainDTO> GetPendingPackageChains(IPerformCommandsArgs performCommandsArgs);

    /// <summary>
    /// Запрашивает входные данные для декодирования цепочки пакетов.
    /// </summary>
    /// <param name="performCommandsArgs">Аргументы запроса.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <returns>Payload с цепочкой пакетов для декодирования.</returns>
    /// <exception cref="ArgumentNullException">performCommandsArgs является null.</exception>
    Task<DecryptInputDTO> GetDecryptInput(IPerformCommandsArgs performCommandsArgs, Guid packageChainId);

    /// <summary>
    /// Запрашивает входные данные для подписания цепочки пакетов.
    /// </summary>
    /// <param name="performCommandsArgs">Аргументы запроса.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <returns>Payload с цепочкой пакетов для подписания.</returns>
    /// <exception cref="ArgumentNullException">performCommandsArgs является null.</exception>
    Task<SignInputDTO> GetSignInput(IPerformCommandsArgs performCommandsArgs, Guid packageChainId, string packageId = null);

    /// <summary>
    /// Выполняет загрузку файла в API.
    /// </summary>
    /// <param name="content">Содержимое файла.</param>
    /// <param name="sessionId">Идентификатор сессии.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    /// <returns>Идентификатор файла.</returns>
    /// <exception cref="ArgumentException">sessionId является null, пустым или состоит только из пробелов.</exception>
    /// <exception cref="ArgumentNullException">content или performCommandsArgs является null.</exception>
    Task<string> UploadFile(Stream content, string sessionId, IPerformCommandsArgs performCommandsArgs);

    /// <summary>
    /// Выполняет загрузку файла из API.
    /// </summary>
    /// <param name="imageFileId">Идентификатор, полученный ранее методом получения цепочки пакетов.</param>
    /// <param name="sessionId">Идентификатор сессии.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    /// <returns>Содержимое файла.</returns>
    /// <exception cref="ArgumentException">sessionId является null, пустым или состоит только из пробелов.</exception>
    /// <exception cref="ArgumentNullException">imageFileId или performCommandsArgs является null.</exception>
    Task<Stream> DownloadFile(string imageFileId, string sessionId, IPerformCommandsArgs performCommandsArgs);

    /// <summary>
    /// Выполняет отправку выходных данных подписания цепочки пакетов через метод SignPayload.
    /// </summary>
    /// <param name="payloadProcessingResult">Выходные данные подписания цепочки пакетов.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    /// <exception cref="ArgumentNullException">payloadProcessingResult или performCommandsArgs является null.</exception>
    Task<PackageSignResultDTO> SendSignPayloadResult(SignOutputDTO payloadProcessingResult, IPerformCommandsArgs performCommandsArgs);

    /// <summary>
    /// Выполняет отправку выходных данных расшифрования цепочки пакетов через метод SendDecryptionPayloadResult.
    /// </summary>
    /// <param name="payloadProcessingResult">Выходные данные расшифрования цепочки пакетов.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    /// <exception cref="ArgumentNullException">payloadProcessingResult или performCommandsArgs является null.</exception>
    Task SendDecryptionPayloadResult(DecryptOutputDTO payloadProcessingResult, IPerformCommandsArgs performCommandsArgs);
}
