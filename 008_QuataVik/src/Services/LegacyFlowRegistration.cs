/*
 * Registers the legacy flow layer: socket transport for the payment and Fiskal terminals, process
 * executors, per-domain flow handlers, and the orchestrators, parsers and pipelines for startup,
 * mode changes and shutdown. Apart from the two orchestrators built by factory lambdas, every type
 * is mapped directly and constructed by the container. All registrations are singletons, so one
 * instance of each is shared across the provider.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Infrastructure.PlatformServices;
using QuataVik.Legacy.Fiskal;
using QuataVik.Legacy.Payment;
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Legacy.Domain;
using QuataVik.Services.Legacy.Flows;
using QuataVik.Services.Legacy.Processes;
using QuataVik.Services.Session;
using QuataVik.Services.Runtime;

namespace QuataVik.Services;

internal static class LegacyFlowRegistration
{
    internal static IServiceCollection AddLegacyFlowServices(this IServiceCollection services)
    {
        // Terminal Transport Orchestrators
        services.AddSingleton<LegacySocketTransportAdapter>();
        // The adapter and runner are singletons, so both orchestrators below receive the same two
        // instances and share whatever state they hold.
        services.AddSingleton<LegacySocketTransportRunner>();
        // Built with a factory because the logger comes from FastLog.For rather than from the
        // container. The lambda runs on first resolution, not at registration.
        services.AddSingleton<LegacyPaymentTerminalTransportOrchestrator>(sp =>
            new LegacyPaymentTerminalTransportOrchestrator(
                sp.GetRequiredService<LegacySocketTransportAdapter>(),
                sp.GetRequiredService<LegacySocketTransportRunner>(),
                FastLog.For<LegacyPaymentTerminalTransportOrchestrator>()));
        // Same construction as the payment orchestrator, with the logger obtained for
        // LegacyFiskalTerminalTransportOrchestrator.
        services.AddSingleton<LegacyFiskalTerminalTransportOrchestrator>(sp =>
            new LegacyFiskalTerminalTransportOrchestrator(
                sp.GetRequiredService<LegacySocketTransportAdapter>(),
                sp.GetRequiredService<LegacySocketTransportRunner>(),
                FastLog.For<LegacyFiskalTerminalTransportOrchestrator>()));

        services.AddSingleton<ILegacySignProcessExecutor, LegacySignProcessExecutor>();
        services.AddSingleton<ILegacyPrescriptionProcessExecutor, LegacyPrescriptionProcessExecutor>();
        services.AddSingleton<ILegacyEpoukazProcessExecutor, LegacyEpoukazProcessExecutor>();

        services.AddSingleton<ILegacyProfileFlowPipeline, LegacyProfileFlowPipeline>();
        services.AddSingleton<ILegacySignFlowHandler, LegacySignFlowHandler>();
        services.AddSingleton<ILegacyPrescriptionFlowHandler, LegacyPrescriptionFlowHandler>();
        services.AddSingleton<ILegacyEpoukazFlowHandler, LegacyEpoukazFlowHandler>();
        services.AddSingleton<ILegacyPaymentFlowHandler, LegacyPaymentFlowHandler>();
        services.AddSingleton<ILegacyPosFlowHandler, LegacyPosFlowHandler>();
        services.AddSingleton<ILegacyCsszFlowHandler, LegacyCsszFlowHandler>();
        // Registered only under its concrete type, so it must be requested as LegacyFlowHandlers
        // itself.
        services.AddSingleton<LegacyFlowHandlers>();
        services.AddSingleton<ILegacyShutdownOrchestrator, LegacyShutdownOrchestrator>();
        services.AddSingleton<ILegacyAppOrchestrator, LegacyAppOrchestrator>();
        services.AddSingleton<ILegacyModeOrchestrator, LegacyModeOrchestrator>();
        services.AddSingleton<ILegacySessionStartupOrchestrator, LegacySessionStartupOrchestrator>();
        services.AddSingleton<ILegacyCommandArgumentParser, LegacyCommandArgumentParser>();
        services.AddSingleton<ILegacyDataEnvelopeParser, LegacyDataEnvelopeParser>();
        services.AddSingleton<ILegacyCommandLineService, LegacyCommandLineService>();
        services.AddSingleton<ILegacyProcessStartupPipeline, LegacyProcessStartupPipeline>();
        services.AddSingleton<ILegacyDataParserService, LegacyDataParserService>();

        // Returns the collection so the call can be chained with the other registration
        // extensions.
        return services;
    }
}
