using System;
using System.Threading.Tasks;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing;

/// <summary>
/// Signs one package with its own certificates and sends the result at once.
/// </summary>
public interface ISignPackageProcessor
{
    /// <summary>
    /// Выполняет обработку пакета на подпись для метода подписания множества образов и немедленной отправки результата подписания пакета.
    /// </summary>
    /// <param name="package">Пакет на подпись.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов на подпись.</param>
    /// <param name="sessionId">Идентификатор сессии.</param>
    /// <param name="commandArgs">Аргументы для выполнения запроса.</param>
    /// <returns>Подписанный пакет.</returns>
    Task<SignPackageOut> ProcessPackage(SignPackage package, Guid packageChainId, string sessionId, IPerformCommandsArgs commandArgs);
}
