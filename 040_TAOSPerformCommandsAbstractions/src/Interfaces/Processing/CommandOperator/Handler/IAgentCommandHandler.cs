using System;
using System.Threading.Tasks;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator.Handler;

/// <summary>
/// Интерфейс обработчика команды для обработки пакетов во время работы агента.
/// </summary>
public interface IAgentCommandHandler: IBaseSpecificHandler
{
    /// <summary>
    /// Выполняет обработку командного сообщения.
    /// </summary>
    /// <param name="commandName">Наименование команды.</param>
    /// <param name="message">Входящее командное сообщение.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <param name="packageId">Идентификатор пакета.</param>
    /// <param name="operateLikeBase64">Обрабатывать ли изображение как входящий base64 вместо пути к файлу.</param>
    Task<Interfaces.Models.ICommandObject> ExecuteCommand(string commandName, object message, Guid packageChainId, Guid packageId, bool operateLikeBase64);
}
