/*
 * Builds a lookup from handler type to handler, keyed by the lower-cased HandlerType. When two
 * handlers map to the same key, it logs a critical message and then throws
 * InvalidOperationException.
 */
namespace TA.OS.PerformCommands.Processing.CommandOperator;

using Abstractions.Interfaces.Processing.CommandOperator;
using Microsoft.Extensions.Logging;

public static class InitSupport
{
    public static Dictionary<string, T> Init<T>(this IEnumerable<T> commandHandlers, ILogger logger) where T : IBaseSpecificHandler
    {
        var result = new Dictionary<string, T>();
        foreach (var handler in commandHandlers)
        {
            // Keys are lower-cased with the current culture, so "Sign" and "sign" collide. An
            // empty input yields an empty dictionary.
            if (result.ContainsKey(handler.HandlerType.ToLower()))
            {
                var msg = $"Дублирование описания обработчика команды с типом [{handler.HandlerType}]";
                logger.LogCritical(msg);
                throw new InvalidOperationException(msg);
            }
            logger.LogTrace($"Добавляем обработчик PerformCommands с типом [{handler.HandlerType}]");
            result.Add(handler.HandlerType.ToLower(), handler);
        }
        return result;
    }
}
