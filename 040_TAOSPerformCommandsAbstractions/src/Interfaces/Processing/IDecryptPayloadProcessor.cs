using System;
using System.Threading.Tasks;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing;

/// <summary>
/// Decrypts a whole chain. The packageChainId is passed separately from the payload.
/// </summary>
public interface IDecryptPayloadProcessor
{
    /// <summary>
    /// Выполняет обработку цепочки пакетов для расшифрования.
    /// </summary>
    /// <param name="decryptionPayload">Цепочка пакетов на расшифрование.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    Task ProcessPayload(DecryptInputDTO decryptionPayload, Guid packageChainId, IPerformCommandsArgs performCommandsArgs);
}
