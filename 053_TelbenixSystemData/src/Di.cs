/*
 * Registers the system-data services in a DI container and picks the platform-specific collector,
 * antivirus and crypto-provider implementations from the operating system detected at runtime.
 * AddTxSystemData is the entry point. It calls AddWindowsService or AddUnixService, then adds the
 * shared singletons that the platform collectors resolve in their constructors. On macOS it throws
 * before any shared service is added.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using Telbenix.SystemData.Service.Internal;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.Models;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Support;
using System.Text;
using Helpers.Exceptions;
using Helpers.Interfaces.Exceptions;

namespace Telbenix.SystemData
{
    /// <summary>
    /// Регистрация сервисов
    /// </summary>
    public static class Di
    {
        /// <summary>
        /// Регистрация сервиса для сбора информации о программах, библиотеках и прочем
        /// </summary>
        /// <param name="serviceCollection">Коллекция сервисов</param>
        /// <returns></returns>
        public static IServiceCollection AddTxSystemData(this IServiceCollection serviceCollection)
        {
            // для енкодинга
            // https://github.com/dotnet/core/issues/3672
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            
            // The Windows and Linux checks are separate ifs rather than an else chain. The
            // detected platform decides which IDataCollector, IAntivirusCollector and
            // ICryptoProInfoAdapter the container later resolves.
            if (OsTypeHelper.IsWindows())
                serviceCollection.AddWindowsService();

            if (OsTypeHelper.IsLinux())
                serviceCollection.AddUnixService();

            if (OsTypeHelper.IsOSX())
                throw new NotImplementedException(
                    $@"Система не поддерживается на текущий момент.");

            // The base DataCollector constructor calls GetRequiredService for ICallWrapper and
            // ICrossCryptoAdapter, and LazyWithLifeTime.Generate resolves IDataCollectorSettings.
            // Resolving the collector therefore throws InvalidOperationException if these
            // registrations are absent.
            return serviceCollection
                .AddSingleton<IProcessRunner, ProcessRunner>()
                .AddSingleton<ICrossCryptoAdapter, CrossCryptoAdapter>()
                .AddSingleton<IDataCollectorSettings, DataCollectorSettings>()
                .AddSingleton<ICallWrapper, CallWrapper>()
                ;
        }

        /// <summary>
        /// Регистрация всех Windows зависимостей
        /// </summary>
        /// <param name="serviceCollection">Коллекция сервисов</param>
        private static void AddWindowsService(this IServiceCollection serviceCollection)
        {
            // All three are singletons, so one collector instance, and with it its cached data,
            // lives as long as the container.
            serviceCollection
                .AddSingleton<IDataCollector, Service.Windows.DataCollector>();

            serviceCollection
                .AddSingleton<IAntivirusCollector, Service.Windows.AntivirusCollector>();
            
            serviceCollection.AddSingleton<ICryptoProInfoAdapter, Service.Windows.CryptoProInfoAdapter>();
        }

        /// <summary>
        /// Регистрация всех Unix зависимостей
        /// </summary>
        /// <param name="serviceCollection">Коллекция сервисов</param>
        private static void AddUnixService(this IServiceCollection serviceCollection)
        {
            // This mirrors the Windows registrations with the Unix implementations of the same
            // three interfaces.
            serviceCollection
                .AddSingleton<IDataCollector, Service.Unix.DataCollector>();
            serviceCollection
                .AddSingleton<IAntivirusCollector, Service.Unix.AntivirusCollector>();
            
            serviceCollection.AddSingleton<ICryptoProInfoAdapter, Service.Unix.CryptoProInfoAdapter>();
        }
    }
}
