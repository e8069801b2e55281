using System;
namespace TA.OS.PerformCommands.Abstractions.Exceptions;

/// <summary>
/// Исключение, зафиксированное при ошибке операций с сертификатами при исполнении цепочки пакетов.
/// </summary>
public class CryptoOperationException : PerformCommandException
{
    /// <summary>
    /// Создает экземпляр исключения.
    /// </summary>
    /// <param name="message">Сообщение об ошибке.</param>
    /// <param name="packageChainId">Идентификатор цепочки.</param>
    /// <param name="packageId">Идентификатор пакета.</param>
    /// <param name="innerException">Исключение, полученное при ошибке операций с криптоконтейнером.</param>
    public CryptoOperationException(
        string message,
        Guid packageChainId,
        Guid packageId,
        Exception innerException)
        : base(packageChainId, packageId, innerException)
    {
    }
}
