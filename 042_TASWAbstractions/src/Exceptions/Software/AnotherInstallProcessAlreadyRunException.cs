namespace TA.SW.Abstractions.Exceptions.Software;

/// <summary>
/// Исключение при запуске, когда уже выполняется другой процесс установки
/// </summary>
public class AnotherInstallProcessAlreadyRunException : global::System.Exception
{
    /// <summary>
    /// Конструктор исключения
    /// </summary>
    public AnotherInstallProcessAlreadyRunException() : base(message: "Запущен другой процесс установки!")
    {
    }
}
