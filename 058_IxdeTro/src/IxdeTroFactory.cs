using Microsoft.Extensions.DependencyInjection;
using NativeLibs.Interfaces;
using NativeLibs;
using IxdeTro.DI;
using IxdeTro.Interface.Base;

namespace IxdeTro;

/// <summary>
///     Фабрика для создания сущности <seealso cref="IIxdeTro" />
/// </summary>
public static class IxdeTroFactory
{
    /// <summary>
    /// Process-wide state. It stays null until Initialize runs and returns to null after
    /// DeInitialize.
    /// </summary>
    private static IVellaTecLibInit _crossCryptoInit;

    /// <summary>
    ///     Предварительная инициализация библиотеки
    /// </summary>
    /// <param name="crossCryptoInit"></param>
    public static void Initialize(ICrossCryptoInit crossCryptoInit = null)
    {
        // Only the first call takes effect, and later arguments are ignored until DeInitialize
        // clears the field.
        if (_crossCryptoInit == null) _crossCryptoInit = new VellaTecNativeLibInit(crossCryptoInit);
    }

    /// <summary>
    ///     Создание сущности <seealso cref="IIxdeTro" /> для работы с криптопровайдерами
    /// </summary>
    /// <param name="crossCryptoSettings">Параметры для пользвательской настройки библиотеки</param>
    /// <param name="tokenLogon">Параметры для входа в криптопровайдера</param>
    /// <param name="logger">Адаптер для логгирования</param>
    /// <returns></returns>
    public static IIxdeTro Create(ICrossCryptoSettings crossCryptoSettings,
        ICrossCryptoTokenLogon tokenLogon = null,
        ICrossCryptoContainerNameEnquirer containerNameEnquirer = null, ICryptoLoggerAdapter logger = null)
    {
        // Each call builds its own service collection and provider, so singletons are not shared
        // between returned instances.
        var provider = VellaTecProviderExtention
            .AddIxdeTro(new ServiceCollection(), crossCryptoSettings, tokenLogon, containerNameEnquirer, logger).BuildServiceProvider();
        return provider.GetService<IIxdeTro>();
    }

    /// <summary>
    ///     Выполняет деинициализации библиотеки
    /// </summary>
    public static void DeInitialize()
    {
        // Does nothing if Initialize never ran or was already undone. Clearing the field lets
        // Initialize run again.
        _crossCryptoInit?.Dispose();
        _crossCryptoInit = null;
    }
}
