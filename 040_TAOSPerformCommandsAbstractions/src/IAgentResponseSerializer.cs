using TA.OS.PerformCommands.Abstractions.Interfaces.Models;

namespace TA.OS.PerformCommands.Abstractions;

/// <summary>
/// Wraps a response object as an ICommandObject. The caller owns the result and must dispose it.
/// </summary>
public interface IAgentResponseSerializer
{
    /// <summary>
    /// Выполняет сериализацию переданного объекта.
    /// </summary>
    /// <param name="response">Сериализуемый объект.</param>
    /// <returns>Объект доступа к сериализованному объекту.</returns>
    ICommandObject SerializeResponse(object response);
}
