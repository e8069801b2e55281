/*
 * Registers the processor's services in a dependency injection container. Deploy scans the
 * executing assembly for concrete classes that implement IProcessHandlerBase. It registers each
 * one as a scoped IProcessHandlerBase built through ActivatorUtilities, so a consumer that asks
 * for IEnumerable<IProcessHandlerBase> receives one instance of every handler type. It then
 * registers the crypto wrapper through a factory, the statistics handler, the support,
 * configuration and delay services, and finally passes the same collection to three Deploy methods
 * from other assemblies.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Processor.DelayService;
using Processor.Interfaces;
using Processor.Interfaces.DelayService;
using Processor.Interfaces.Logging;
using Processor.Interfaces.Support;
using Processor.Logging;
using Processor.Support;
using System;
using System.Linq;
using System.Reflection;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Wrapper;
using Transport.Interfaces;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using StatInfo.Interfaces.Services;
using Processor.Support.Services.ProcessorStatHandler;

namespace Processor;

public static class ProcessorInfrastructure
{
    public static void Deploy(IServiceCollection services)
    {
        var handlerTypes = Assembly.GetExecutingAssembly()
            .GetTypes()
            .Where(t => typeof(IProcessHandlerBase).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);

        foreach (var handlerType in handlerTypes)
        {
            // Every handler is registered under the same service type. Resolving a single
            // IProcessHandlerBase yields only the last one, while resolving the enumerable yields
            // all of them. Each foreach iteration has its own handlerType variable, so each
            // factory creates its own type.
            services.AddScoped(typeof(IProcessHandlerBase), (serviceProvider) => ActivatorUtilities.CreateInstance(serviceProvider, handlerType));
        }

        services

            .AddScoped<IIxdeTro>(MakeCrossCrypto)
            .AddStat()
            .AddScoped<IProcessorSupport, ProcessorSupport>()
            .AddScoped<IProcessor, Processor>()
            .AddScoped<IDoclinerStatus, DoclinerStatus>()
            .AddScoped<ICertificateLicenseInfo, CertificateLicenseInfo>()
            .AddScoped<IPasswordHandler, ClientPasswordHandler>()
            .AddSingleton<IConfig, Config>()
            .AddSingleton<IDelayServiceConfiguration, DelayServiceConfiguration>()
            .AddSingleton<IDelayService, DelayService.DelayService>()
            .AddSingleton<ICpLicenseExpiresService, CpLicenseExpiresService>()
            .AddTransient<IRequestLogProvider, RequestLogProvider>();

        Telbenix.Optimization.Infrastructure.Deploy(services);
        Telbenix.Optimization.Base64Converter.Infrastructure.Deploy(services);
        Telbenix.Optimization.JsonToStreamOperations.Infrastructure.Deploy(services);
    }

    /// <summary>
    /// Factory for the scoped IIxdeTro. Only a missing callback stops creation; a null settings or
    /// logger adapter is passed to the wrapper as is.
    /// </summary>
    private static IIxdeTro MakeCrossCrypto(IServiceProvider provider)
    {
        var callback = provider.GetService<ICrossCryptoCallback>();
        var settings = provider.GetService<ICrossCryptoSettings>();

        if (callback == null)
            throw new Exception("Ошибка при получении внутренней зависимости. callback пустой.");

        var cryptoLoggerAdapter = provider.GetService<ICryptoLoggerAdapter>();

        return IxdeTroFactoryWrapper.Create(settings, callback, cryptoLoggerAdapter);
    }

    /// <summary>
    /// Written as an extension so it fits into the fluent chain in Deploy. Transient registration
    /// gives each resolution a new handler, and each new handler starts its own stopwatch.
    /// </summary>
    private static IServiceCollection AddStat(this IServiceCollection serviceProvider)
    {
        return serviceProvider
            .AddTransient<IProcessorStatHandler, ProcessorStatHandler>();
    }
}
