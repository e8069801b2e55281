/*
 * Fills the dependency-injection container with the startup, window, daemon and update services as
 * singletons, then adds one ICommandModeHandler registration per mode flag. Most handlers wrap a
 * static ModeHandlerActions call in a DelegateModeHandler. Four are DaemonPollingCommandHandler
 * instances built from three strings and two services taken from the container. Nothing is
 * resolved while registering. Each factory runs the first time its handler is requested, and the
 * resulting singleton is kept for the container's lifetime.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;
using QuataVik.Services.Startup;

namespace QuataVik.Services;

internal static class StartupRegistration
{
    /// <summary>
    /// Returns the same collection so calls can be chained, and adds the mode handlers last. The
    /// order of these singleton registrations does not affect constructor injection, because the
    /// container resolves dependencies by type only when an instance is first requested.
    /// </summary>
    internal static IServiceCollection AddStartupServices(this IServiceCollection services)
    {
        services.AddSingleton<IAppModeResolver, AppModeResolver>();
        services.AddSingleton<IActivationService, ActivationService>();
        services.AddSingleton<IAutomationHookService, AutomationHookService>();
        services.AddSingleton<IAppLifecycleCoordinator, AppLifecycleCoordinator>();
        services.AddSingleton<IActivationContext, ActivationContext>();
        services.AddSingleton<ICommandInvocationGuard, CommandInvocationGuard>();
        services.AddSingleton<IAgentSetupRestartSignal, AgentSetupRestartSignal>();
        services.AddSingleton<IStartupCoordinator, StartupCoordinator>();
        services.AddSingleton<IVisibilityPolicy, VisibilityPolicy>();
        services.AddSingleton<IWindowModePolicy, WindowModePolicy>();
        services.AddSingleton<IMainWindowFactory, MainWindowFactory>();
        services.AddSingleton<IWindowPresenter, WindowPresenter>();
        services.AddSingleton<ILegacyCommandRunner, LegacyCommandRunner>();
        services.AddSingleton<IDaemonHostService, DaemonHostService>();
        // Registered under its concrete type rather than an interface. The polling handler
        // factories below fetch it with GetRequiredService<DaemonCommandProcessor>(), so they all
        // share this one instance.
        services.AddSingleton<DaemonCommandProcessor>();
        services.AddSingleton<IDaemonRealtimeClient, DaemonRealtimeClient>();
        services.AddSingleton<IDaemonBackgroundSupervisor, DaemonBackgroundSupervisor>();
        services.AddSingleton<IDaemonInitializer, DaemonInitializer>();
        services.AddSingleton<IWatchersBootstrapper, WatchersBootstrapper>();
        services.AddSingleton<IUpdateOrchestrator, UpdateOrchestrator>();
        services.AddSingleton<IStartupModeStage, StartupModeStage>();
        services.AddSingleton<IStartupPostActivationStage, StartupPostActivationStage>();
        services.AddSingleton<ICommandExecutionContext, CommandExecutionContext>();
        services.AddSingleton<ICommandModeDispatcher, CommandModeDispatcher>();
        return services.AddCommandModeHandlers();
    }

    /// <summary>
    /// Each handler is a separate ICommandModeHandler registration. With the standard container,
    /// resolving IEnumerable&lt;ICommandModeHandler&gt; yields all of them in this order. Resolving
    /// a single ICommandModeHandler yields only the last one, the RunDryRun handler.
    /// </summary>
    private static IServiceCollection AddCommandModeHandlers(this IServiceCollection services)
    {
        // These factories ignore the service provider and pair a ModeFlag with a lambda that takes
        // the main form and a second argument. Handlers that have no use for that argument discard
        // it with _.
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.Disabled,
            (mainForm, _) => ModeHandlerActions.HandleDisabledAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.Init,
            (mainForm, _) => ModeHandlerActions.HandleInitAsync(mainForm)));
        // Check and Test share one action. They are the only delegate handlers that forward the
        // second lambda argument, passing it to HandleCheckOrTestAsync.
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.Check,
            (mainForm, token) => ModeHandlerActions.HandleCheckOrTestAsync(mainForm, token)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.Test,
            (mainForm, token) => ModeHandlerActions.HandleCheckOrTestAsync(mainForm, token)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.Terminal,
            (mainForm, _) => ModeHandlerActions.HandleTerminalAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessRvg,
            (mainForm, _) => ModeHandlerActions.HandleProcessRvgAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessSign,
            (mainForm, _) => ModeHandlerActions.HandleProcessSignAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessPrescription,
            (mainForm, _) => ModeHandlerActions.HandleProcessPrescriptionAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessPrescriptionNew,
            (mainForm, _) => ModeHandlerActions.HandleProcessPrescriptionNewAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessEpoukaz,
            (mainForm, _) => ModeHandlerActions.HandleProcessEpoukazAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessGetCurrentConfiguration,
            (mainForm, _) => ModeHandlerActions.HandleProcessGetCurrentConfigurationAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessAgentSetup,
            (mainForm, _) => ModeHandlerActions.HandleProcessAgentSetupAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessS3Setup,
            (mainForm, _) => ModeHandlerActions.HandleProcessS3SetupAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessPayment,
            (mainForm, _) => ModeHandlerActions.HandleProcessPaymentAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessFiskalPro,
            (mainForm, _) => ModeHandlerActions.HandleProcessFiskalProAsync(mainForm)));
        services.AddSingleton<ICommandModeHandler>(_ => new DelegateModeHandler(
            ModeFlag.ProcessCSSZePodani,
            (mainForm, _) => ModeHandlerActions.HandleProcessCsszAsync(mainForm)));
        // Daemon-backed handlers need container services, so their factories use the provider. If
        // either service is not registered, GetRequiredService throws InvalidOperationException,
        // and it does so only when the handler is first resolved, not here. Each of these handlers
        // gets a ModeFlag, three strings and the shared DaemonCommandProcessor.
        services.AddSingleton<ICommandModeHandler>(sp => new DaemonPollingCommandHandler(
            ModeFlag.ProcessGetPairingPreview,
            "GetPairingPreview",
            "Propojka/PropojkaRequest/CompleteGetPairingPreview",
            "Preview",
            sp.GetRequiredService<DaemonCommandProcessor>(),
            sp.GetRequiredService<ILegacyDeviceBootstrapService>()));
        services.AddSingleton<ICommandModeHandler>(sp => new DaemonPollingCommandHandler(
            ModeFlag.ProcessGetWatcherStatus,
            "GetWatcherStatus",
            "Propojka/PropojkaRequest/CompleteGetWatcherStatus",
            "Status",
            sp.GetRequiredService<DaemonCommandProcessor>(),
            sp.GetRequiredService<ILegacyDeviceBootstrapService>()));
        services.AddSingleton<ICommandModeHandler>(sp => new DaemonPollingCommandHandler(
            ModeFlag.ProcessProbeFile,
            "ProbeFile",
            "Propojka/PropojkaRequest/CompleteProbeFile",
            "Envelope",
            sp.GetRequiredService<DaemonCommandProcessor>(),
            sp.GetRequiredService<ILegacyDeviceBootstrapService>()));
        services.AddSingleton<ICommandModeHandler>(sp => new DaemonPollingCommandHandler(
            ModeFlag.ProcessRunDryRun,
            "RunDryRun",
            "Propojka/PropojkaRequest/CompleteRunDryRun",
            "Result",
            sp.GetRequiredService<DaemonCommandProcessor>(),
            sp.GetRequiredService<ILegacyDeviceBootstrapService>()));
        // Handed back to AddStartupServices, which returns it to its own caller.
        return services;
    }
}
