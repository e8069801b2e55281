using System;

namespace TA.SW.Abstractions.Exceptions.System;

/// <summary>
/// Исключение для описания ошибок при перезагрузке системы
/// </summary>
public class RebootException : Exception
{
    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="message">Текст сообщения об ошибке</param>
    public RebootException(string message) : base(message)
    {
    }
    
    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="ex">Внутреннее исключение</param>
    public RebootException(Exception ex) : base(
        "Возникла ошибка при попытке перезагрузить систему",
        ex)
    {
    }
}
