namespace TA.OS.PerformCommands.Abstractions.Config;

/// <summary>
/// Switches that choose between rethrowing an error and reporting it and going on, plus logging and
/// buffering limits.
/// </summary>
public interface IPerformCommandsConfig
{
    /// <summary>
    /// Возвращает, следует ли выбрасывать исключение при наличии ошибки на сервере.
    /// </summary>
    bool ReTrowServerError { get; }

    /// <summary>
    /// Возвращает, следует ли выбрасывать исключение при наличии ошибки при операциях с криптоконтейнером.
    /// </summary>
    bool ReThrowCryptoError { get; }

    /// <summary>
    /// Возвращает, следует ли логгировать тело всех ответов API.
    /// </summary>
    bool LogAllApiBody { get; }

    /// <summary>
    /// Возвращает максимальную длину тела ответа, при котором тело ответа сохраняется в память.
    /// </summary>
    long MaxInMemoryContentLength { get; }
}
