using System;
namespace TA.OS.PerformCommands.Abstractions.Exceptions;

/// <summary>
/// Исключение, зафиксированное при ошибке исполнения цепочки пакетов.
/// </summary>
public class PerformCommandException: Exception
{
    /// <summary>
    /// Создает экземпляр исключения.
    /// </summary>
    /// <param name="processingCommandName">Наименование исполняемой команды.</param>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <param name="packageId">Идентификатор пакета.</param>
    /// <param name="mainException">Полученное исключение.</param>
    public PerformCommandException(
        string processingCommandName,
        Guid packageChainId,
        Guid packageId,
        Exception mainException)
        : base($"Ошибка при обработке команды [{processingCommandName}]", mainException)
    {
        // MainException holds the same object as InnerException, so handlers can read either.
        PackageId = packageId;
        MainException = mainException;
        PackageChainId = packageChainId;
    }

    /// <summary>
    /// Создает экземпляр исключения.
    /// </summary>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <param name="packageId">Идентификатор пакета.</param>
    /// <param name="mainException">Полученное исключение.</param>
    public PerformCommandException(Guid packageChainId, Guid packageId, Exception mainException)
        : base($"Ошибка при обработке цепочки с id [{packageChainId}]", mainException)
    {
        // This message names the chain instead of the command. PackageId is always set here.
        PackageId = packageId;
        MainException = mainException;
        PackageChainId = packageChainId;
    }

    /// <summary>
    /// Создает экземпляр исключения.
    /// </summary>
    /// <param name="packageChainId">Идентификатор цепочки пакетов.</param>
    /// <param name="mainException">Полученное исключение.</param>
    public PerformCommandException(Guid packageChainId, Exception mainException)
        : base($"Ошибка при обработке цепочки с id [{packageChainId}]", mainException)
    {
        // PackageId stays null in this constructor, so a null PackageId marks a chain-level
        // failure rather than a package-level one.
        MainException = mainException;
        PackageChainId = packageChainId;
    }

    /// <summary>
    /// Возвращает идентификатор цепочки пакетов.
    /// </summary>
    public Guid PackageChainId { get; }

    /// <summary>
    /// Возвращает идентификатор пакета.
    /// </summary>
    public Guid? PackageId { get; }

    /// <summary>
    /// Возвращает полученное исключение.
    /// </summary>
    public Exception MainException { get; }
}
