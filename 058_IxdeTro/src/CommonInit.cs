/*
 * Registers one shared ElraVoCryptoPro instance under four service types, along with a memory
 * cache, the internal dependencies and a logger. When no logger is passed, a new LoggerAdapter is
 * used.
 */
using Microsoft.Extensions.DependencyInjection;
using NativeLibs;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.Init;
using IxdeTro.DepInjSupport;
using IxdeTro.Interface.Base;
using IxdeTro.Helper;

namespace IxdeTro;

internal static class CommonInit
{
    internal static IServiceCollection AddCommonDepIng(this IServiceCollection services,
        ICryptoLoggerAdapter logger)
    {
        // The same object serves handle initialization, crypto initialization, IElraVo and the
        // native destroy API, so all of them see one native state.
        var instance = new ElraVoCryptoPro();
        services.AddSingleton<IHandleInit>(new HandleInit(instance))
            .AddSingleton<ICryptoInit>(new CryptoInit(instance))
            .AddSingleton((IElraVo)instance)
            .AddSingleton((ITxNativeDestroyApi)instance)
            .AddMemoryCache()
            .AddInternalDep()
            .AddSingleton(logger ?? new LoggerAdapter());
        return services;
    }
}
