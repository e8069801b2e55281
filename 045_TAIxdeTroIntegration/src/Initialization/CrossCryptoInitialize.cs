using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Integration.Initialization;

/// <summary>
/// Выполняет первоначальную инициализацию крипто-библиотеки
/// </summary>
public class CrossCryptoInitialize : ICrossCryptoInit
{
    /// <summary>
    /// Инициалиирует новый экземпляр <see cref="CrossCryptoInitialize"/>
    /// </summary>
    public CrossCryptoInitialize(ICryptoLoggerAdapter logger)
    {
        // ForceInitializeCryptoApi is always false for this implementation.
        Logger = logger;
    }

    public ICryptoLoggerAdapter Logger { get; }
    
    /// <inheritdoc />
    public bool ForceInitializeCryptoApi => false;
}
