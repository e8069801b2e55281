using System;
using System.Threading.Tasks;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing;

/// <summary>
/// Decrypts one package with the chain's certificate thumbprint and session.
/// </summary>
public interface IDecryptPackageProcessor
{
    /// <summary>
    /// Выполняет обработку пакета на расшифрование информации содержащейся в пакете.
    /// </summary>
    /// <param name="package">Пакет на расшифрование.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов на расшифрования.</param>
    /// <param name="sessionId">Идентификатор сессии.</param>
    /// <param name="certThumbprint">Отпечаток сертификата для расшифрования.</param>
    /// <param name="commandArgs">Аргументы для выполнения запроса.</param>
    /// <returns>Пакет с расшифрованной информацией.</returns>
    Task<DecryptPackageOut> ProcessPackage(
        DecryptPackage package,
        Guid packageChainId,
        string sessionId,
        string certThumbprint,
        IPerformCommandsArgs commandArgs);
}
