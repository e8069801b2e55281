/*
 * Bundles the services a main form needs into four groups plus one object factory, so a single
 * MainFormDependencies value can be passed around instead of about three dozen separate
 * parameters. Each class only stores what its constructor receives and exposes it through get-only
 * properties. None of them calls into the services or checks the arguments. Consumers reach a
 * service in two steps, such as Core.LegacyBridge or
 * Transport.PaymentTerminalTransportOrchestrator. The four group objects must be built first,
 * because the aggregate takes them as constructor arguments.
 */
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Domain;
using QuataVik.Services.Startup;
using QuataVik.Legacy.Fiskal;
using QuataVik.Legacy.Payment;

namespace QuataVik.Legacy;

/// <summary>
/// Контейнер зависимостей MainForm: сервисы сгруппированы в
/// отдельные вложенные группы для core, API, flow и transport логики.
/// </summary>
internal sealed class MainFormCoreDependencies
{
    /// <summary>
    /// Takes fifteen parameters and copies each to the matching property. No argument is checked,
    /// so a null is stored as given and only fails later, when a caller dereferences that property.
    /// </summary>
    public MainFormCoreDependencies(
        ILegacyBridge legacyBridge,
        IAppDiagnostics appDiagnostics,
        IActivationContext activationContext,
        IAppSettings appSettings,
        ILegacyOptions legacyOptions,
        ILegacySessionRuntimeState legacySessionRuntimeState,
        IUiVisibilityService uiVisibilityService,
        ILegacyDeviceBootstrapService deviceBootstrapService,
        ILegacyScheduler legacyScheduler,
        ILegacyExFuncAdapter legacyExFuncAdapter,
        ILegacyRuntimeState legacyRuntimeState,
        ILegacyDeviceExecutionPreparationService deviceExecutionPreparationService,
        ICommandExecutionContext commandContext,
        IProcessRunner processRunner,
        IAgentSetupRestartSignal agentSetupRestartSignal)
    {
        // The assignments are independent of one another, so their order carries no meaning beyond
        // following the parameter list.
        LegacyBridge = legacyBridge;
        AppDiagnostics = appDiagnostics;
        ActivationContext = activationContext;
        AppSettings = appSettings;
        LegacyOptions = legacyOptions;
        LegacySessionRuntimeState = legacySessionRuntimeState;
        UiVisibilityService = uiVisibilityService;
        DeviceBootstrapService = deviceBootstrapService;
        LegacyScheduler = legacyScheduler;
        LegacyExFuncAdapter = legacyExFuncAdapter;
        LegacyRuntimeState = legacyRuntimeState;
        DeviceExecutionPreparationService = deviceExecutionPreparationService;
        CommandContext = commandContext;
        ProcessRunner = processRunner;
        AgentSetupRestartSignal = agentSetupRestartSignal;
    }

    /// <summary>
    /// Get-only auto-properties can be set only in the constructor, so each reference is fixed for
    /// the object's lifetime. The object behind a reference may still change its own state.
    /// </summary>
    public ILegacyBridge LegacyBridge { get; }
    public IAppDiagnostics AppDiagnostics { get; }
    public IActivationContext ActivationContext { get; }
    public IAppSettings AppSettings { get; }
    public ILegacyOptions LegacyOptions { get; }
    public ILegacySessionRuntimeState LegacySessionRuntimeState { get; }
    public IUiVisibilityService UiVisibilityService { get; }
    public ILegacyDeviceBootstrapService DeviceBootstrapService { get; }
    public ILegacyScheduler LegacyScheduler { get; }
    public ILegacyExFuncAdapter LegacyExFuncAdapter { get; }
    public ILegacyRuntimeState LegacyRuntimeState { get; }
    public ILegacyDeviceExecutionPreparationService DeviceExecutionPreparationService { get; }
    public ICommandExecutionContext CommandContext { get; }
    public IProcessRunner ProcessRunner { get; }
    public IAgentSetupRestartSignal AgentSetupRestartSignal { get; }
}

/// <summary>
/// Holds the six API service interfaces as references only. Like the other groups, it runs no logic
/// of its own.
/// </summary>
internal sealed class MainFormApiDependencies
{
    /// <summary>
    /// Every parameter has a different interface type, so passing two arguments in swapped
    /// positions does not compile.
    /// </summary>
    public MainFormApiDependencies(
        ILegacyPaymentApiService paymentApiService,
        ILegacyPosApiService posApiService,
        ILegacyCsszApiService csszApiService,
        ILegacyPrescriptionApiService prescriptionApiService,
        ILegacyEpoukazApiService epoukazApiService,
        ILegacySignApiService signApiService)
    {
        PaymentApiService = paymentApiService;
        PosApiService = posApiService;
        CsszApiService = csszApiService;
        PrescriptionApiService = prescriptionApiService;
        EpoukazApiService = epoukazApiService;
        SignApiService = signApiService;
    }

    public ILegacyPaymentApiService PaymentApiService { get; }
    public ILegacyPosApiService PosApiService { get; }
    public ILegacyCsszApiService CsszApiService { get; }
    public ILegacyPrescriptionApiService PrescriptionApiService { get; }
    public ILegacyEpoukazApiService EpoukazApiService { get; }
    public ILegacySignApiService SignApiService { get; }
}

internal sealed class MainFormFlowDependencies
{
    /// <summary>
    /// Takes twelve dependencies. FlowHandlers is typed as the concrete LegacyFlowHandlers class
    /// rather than an interface, so whoever builds this group must supply an instance of that
    /// class.
    /// </summary>
    public MainFormFlowDependencies(
        ILegacySignProcessExecutor signProcessExecutor,
        ILegacyPrescriptionProcessExecutor prescriptionProcessExecutor,
        ILegacyEpoukazProcessExecutor epoukazProcessExecutor,
        LegacyFlowHandlers flowHandlers,
        ILegacyShutdownOrchestrator shutdownOrchestrator,
        ILegacyAppOrchestrator appOrchestrator,
        ILegacyModeOrchestrator modeOrchestrator,
        ILegacySessionStartupOrchestrator sessionStartupOrchestrator,
        ILegacyCommandLineService commandLineService,
        ILegacyProcessStartupPipeline processStartupPipeline,
        ILegacyDataParserService dataParserService,
        ILegacyLocalizationService localizationService)
    {
        SignProcessExecutor = signProcessExecutor;
        PrescriptionProcessExecutor = prescriptionProcessExecutor;
        EpoukazProcessExecutor = epoukazProcessExecutor;
        FlowHandlers = flowHandlers;
        ShutdownOrchestrator = shutdownOrchestrator;
        AppOrchestrator = appOrchestrator;
        ModeOrchestrator = modeOrchestrator;
        SessionStartupOrchestrator = sessionStartupOrchestrator;
        CommandLineService = commandLineService;
        ProcessStartupPipeline = processStartupPipeline;
        DataParserService = dataParserService;
        LocalizationService = localizationService;
    }

    public ILegacySignProcessExecutor SignProcessExecutor { get; }
    public ILegacyPrescriptionProcessExecutor PrescriptionProcessExecutor { get; }
    public ILegacyEpoukazProcessExecutor EpoukazProcessExecutor { get; }
    /// <summary>
    /// This is the only member of the flow group that is not exposed through an interface type.
    /// </summary>
    public LegacyFlowHandlers FlowHandlers { get; }
    public ILegacyShutdownOrchestrator ShutdownOrchestrator { get; }
    public ILegacyAppOrchestrator AppOrchestrator { get; }
    public ILegacyModeOrchestrator ModeOrchestrator { get; }
    public ILegacySessionStartupOrchestrator SessionStartupOrchestrator { get; }
    public ILegacyCommandLineService CommandLineService { get; }
    public ILegacyProcessStartupPipeline ProcessStartupPipeline { get; }
    public ILegacyDataParserService DataParserService { get; }
    public ILegacyLocalizationService LocalizationService { get; }
}

/// <summary>
/// Both transport members are concrete orchestrator classes rather than interfaces. This group
/// therefore cannot be filled with alternative implementations behind an interface.
/// </summary>
internal sealed class MainFormTransportDependencies
{
    public MainFormTransportDependencies(
        LegacyPaymentTerminalTransportOrchestrator paymentTerminalTransportOrchestrator,
        LegacyFiskalTerminalTransportOrchestrator fiskalTerminalTransportOrchestrator)
    {
        PaymentTerminalTransportOrchestrator = paymentTerminalTransportOrchestrator;
        FiskalTerminalTransportOrchestrator = fiskalTerminalTransportOrchestrator;
    }

    public LegacyPaymentTerminalTransportOrchestrator PaymentTerminalTransportOrchestrator { get; }
    public LegacyFiskalTerminalTransportOrchestrator FiskalTerminalTransportOrchestrator { get; }
}

/// <summary>
/// The root object handed to the form. It composes the four groups and adds the object factory,
/// which sits outside every group.
/// </summary>
internal sealed class MainFormDependencies
{
    /// <summary>
    /// Expects groups that are already built. Passing the same group instance to two
    /// MainFormDependencies objects makes both share the same service references.
    /// </summary>
    public MainFormDependencies(
        MainFormCoreDependencies core,
        MainFormApiDependencies api,
        MainFormFlowDependencies flow,
        MainFormTransportDependencies transport,
        ILegacyMainFormObjectFactory mainFormObjectFactory)
    {
        Core = core;
        Api = api;
        Flow = flow;
        Transport = transport;
        MainFormObjectFactory = mainFormObjectFactory;
    }

    public MainFormCoreDependencies Core { get; }
    public MainFormApiDependencies Api { get; }
    public MainFormFlowDependencies Flow { get; }
    public MainFormTransportDependencies Transport { get; }
    /// <summary>
    /// The factory is exposed at the top level rather than inside Core, so it is read directly as
    /// MainFormObjectFactory.
    /// </summary>
    public ILegacyMainFormObjectFactory MainFormObjectFactory { get; }
}
