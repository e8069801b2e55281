using System;

namespace TA.OS.PerformCommands.Abstractions.Interfaces.Models;

/// <summary>
/// Disposable view of a command result. Property lookup goes by name at runtime.
/// </summary>
public interface ICommandObject: IDisposable
{
    /// <summary>
    /// Выполняет получение значения свойства.
    /// </summary>
    /// <param name="propertyName">Наименование свойства.</param>
    /// <returns>Значение свойства.</returns>
    object GetPropertyValue(string propertyName);
}
