namespace TA.OS.PerformCommands.Abstractions.Models;

/// <summary>
/// Numeric values matter only inside the program. JSON carries the names.
/// </summary>
public enum DecryptType
{
    /// <summary>
    /// Значение не указано.
    /// В этом случае используется тип из пакета на подпись.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Обработка как SOAP.
    /// </summary>
    SOAP = 1
}
