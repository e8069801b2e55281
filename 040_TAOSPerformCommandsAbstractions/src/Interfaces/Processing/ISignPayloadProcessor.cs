using System;
using System.Threading.Tasks;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing;

/// <summary>
/// Signs a chain and returns the server's per-package statuses.
/// </summary>
public interface ISignPayloadProcessor
{
    /// <summary>
    /// Выполняет обработку цепочки пакетов на подпись для метода подписания множества образов и немедленной отправки результата подписания пакета.
    /// </summary>
    /// <param name="signPayload">Цепочка пакетов на подписание.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов на подпись.</param>
    /// <param name="performCommandsArgs">Аргументы для выполнения запроса.</param>
    Task<PackageSignResultDTO> ProcessPayload(SignInputDTO signPayload, Guid packageChainId, IPerformCommandsArgs performCommandsArgs);
}
