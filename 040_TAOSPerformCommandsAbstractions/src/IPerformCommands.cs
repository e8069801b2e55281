using System.Threading.Tasks;

namespace TA.OS.PerformCommands.Abstractions;

/// <summary>
/// Entry point that processes every pending chain for the organisation given in the arguments.
/// </summary>
public interface IPerformCommands
{
    /// <summary>
    /// Запускает обработку входящих цепочек пакетов на подписание с ЭП организации и расшифровку.
    /// </summary>
    /// <param name="performCommandsArgs">Аргументы для обработки цепочек.</param>
    Task LaunchPerformCommands(IPerformCommandsArgs performCommandsArgs);
}
