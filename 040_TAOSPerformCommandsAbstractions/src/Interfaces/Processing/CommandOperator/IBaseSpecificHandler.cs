namespace TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator;

/// <summary>
/// Базовый интерфейс для обработчиков сообщений с узкой спецификой.
/// </summary>
public interface IBaseSpecificHandler
  {
    /// <summary>
    /// Выполняет получение типа обработчика.
    /// </summary>
    string HandlerType { get; }
}
