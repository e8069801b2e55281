using System;
using System.Threading;
using System.Threading.Tasks;

namespace TA.OS.PerformCommands.Abstractions;

/// <summary>
/// Per-run context shared by every request. GetToken(true) asks for a new token, for example after
/// an authorization failure.
/// </summary>
public interface IPerformCommandsArgs
{
    /// <summary>
    /// Возвращает идентификатор предприятия абонента ОС.
    /// </summary>
    Guid OsAbonentId { get; }

    /// <summary>
    /// Возвращает идентификатор организации.
    /// </summary>
    Guid OrgId { get; }

    /// <summary>
    /// Возвращает токен отмены.
    /// </summary>
    CancellationToken CancellationToken { get; }

    /// <summary>
    /// Запрашивает токен аутентификации для выполнения запроса.
    /// </summary>
    /// <param name="refreshRequired">Требуется обновить токен?.</param>
    /// <returns>Токен авторизации.</returns>
    Task<string> GetToken(bool refreshRequired);
}
