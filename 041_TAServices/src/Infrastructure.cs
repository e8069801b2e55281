/*
 * Registers the agent's services in a Microsoft.Extensions.DependencyInjection container, with one
 * public entry point per operating system. DeployWindows and DeployLinux both run DeployCommon,
 * which adds the shared data collectors and service bindings. DeployCommon returns the collection
 * so the platform's IApplicationStarter can be chained on. Windows also registers the terminal and
 * antivirus collectors. Collectors go into the ISpecificDataCollector set, which consumers such as
 * ServiceDataCollector receive as an enumerable.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using TA.Services.DataCollect;
using TA.Services.DataCollect.Crypto;
using TA.Services.DataCollect.Logs;
using TA.Services.DataCollect.System;
using TA.Services.DataCollect.Terminal;
using TA.Services.Http;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.LifeTimeControlling;
using TA.Services.Interfaces.LoggingProvider;
using TA.Services.Interfaces.Proxy;
using TA.Services.Interfaces.Queue;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.Services.Interfaces.Support;
using TA.Services.Interfaces.TokenOperations;
using TA.Services.Interfaces.TokenOperations.Configurations;
using TA.Services.Interfaces.TxCollect;
using TA.Services.LifeTimeControlling;
using TA.Services.LifeTimeControlling.Linux;
using TA.Services.LifeTimeControlling.Windows;
using TA.Services.LoggingProvider;
using TA.Services.Proxy;
using TA.Services.Queue;
using TA.Services.Support;
using TA.Services.TokenOperations;
using TA.Services.TokenOperations.Configurations;
using TA.Services.TxCollect;
using TA.Services.TxCollect.Models;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;

namespace TA.Services;

public static class Infrastructure
{
	/// <summary>
	/// One shared instance, created when the class is first touched. DeployCommon registers this
	/// same object, so code reading this property and code resolving IAgentLogProvider from the
	/// container use the same provider.
	/// </summary>
	public static IAgentLogProvider AgentLogProvider { get; } = new AgentLogProviderNLog();

	public static void DeployWindows(this IServiceCollection services)
	{
		// TryAddEnumerable adds each implementation to the ISpecificDataCollector set at most
		// once, so a repeated call does not duplicate a collector. TerminalLogsCollector is
		// registered only here, which is why ServiceDataCollector finds none on Linux.
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, TerminalLogsCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, TerminalAgentInfoCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, TerminalAgentAdminInfoCollector>());
		// Plain AddSingleton appends a new descriptor on each call instead of skipping duplicates.
		// Resolving a single ICommonTerminalCollector uses the last one added.
		services.AddSingleton<ICommonTerminalCollector, CommonTerminalCollector>();
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, AntivirusInfoCollector>());
		// The process runner the Windows collectors use is 053's IProcessRunner (registered by AddTxSystemData):
		// no part holds an IProcessRunAdapter of its own.
		services.DeployCommon().AddSingleton<IApplicationStarter, WindowsApplicationStarter>();
	}

	public static void DeployLinux(this IServiceCollection services)
	{
		services.DeployCommon().AddSingleton<IApplicationStarter, LinuxApplicationStarter>();
	}

	private static IServiceCollection DeployCommon(this IServiceCollection services)
	{
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, CryptoProvidersCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, CryptoStoragesCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, LogsCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, SystemInfoCollector>());
		services.TryAddEnumerable(ServiceDescriptor.Singleton<ISpecificDataCollector, BrowserCollector>());
		// Two bindings in this chain are scoped: ITokenDriverService and ITempDataStorageAdapter
		// give one instance per created scope instead of one for the whole container. All the
		// other bindings here are singletons.
		return services.AddSingleton<IRestartAgentService, RestartAgentService>()
			.AddSingleton<ITokenDriverValidator, TokenDriverValidator>()
			.AddScoped<ITokenDriverService, TokenDriverService>()
			.AddSingleton<IUiConnector, TaUiConnector>()
			.AddSingleton<IAgentLogProvider>(AgentLogProvider)
			// IDeduplicator/Deduplicator: no part names a member of it, so it is not written (README).
			.AddSingleton<IQueueHandlerConfig, QueueHandlerConfig>()
			.AddSingleton<IQueueHandlersProvider, QueueHandlersProvider>()
			.AddSingleton<IHttpClientCreator, HttpClientCreator>()
			.AddSingleton<IClientSessionCheckService, ClientSessionCheckService>()
			.AddSingleton<IInitialProxy, InitialProxy>()
			.AddScoped<ITempDataStorageAdapter, TempDataStorageAdapter>()
			.AddSingleton<IServiceProviderAdapter, ServiceProviderAdapter.ServiceProviderAdapter>()
			.AddSingleton<IServiceDataCollector, ServiceDataCollector>()
			.AddSingleton<ITxCollectorDesktopSettings, TxCollectorDesktopSettings>()
			.AddSingleton<IVersionsAssistant, VersionsAssistant>()
			.AddSingleton<IDataCollector, DataCollector>();
	}
}
