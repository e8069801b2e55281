/*
 * Builds, for a given MainForm, one instance of each legacy helper object and bundles them into an
 * immutable holder. The factory receives its services once through its primary constructor and
 * passes subsets of them, together with the form, into each helper's constructor. Every helper
 * except the shared GetCurrentConfigurationService is created anew on each Create call. Payment
 * and fiskal helpers get their transport orchestrators through override objects, and NetFunc is
 * built by CreateNetFunc so both entry points wire it the same way.
 */
using QuataVik.NewExtLogic;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Transport;

namespace QuataVik.Legacy;

/// <summary>
/// Holder for one form's helper objects; each get-only property is assigned once from its
/// constructor parameter with no null check, so whatever the factory passes in is exposed unchanged
/// for the holder's lifetime.
/// </summary>
internal sealed class LegacyMainFormObjectSet(
    ExFunc exFunc,
    IoFunc ioFunc,
    CertFunc certFunc,
    Sign.SignFunc signFunc,
    PrescriptionFunc prescriptionFunc,
    EpoukazFunc epoukazFunc,
    EpoukazNewService epoukazNewService,
    GetCurrentConfigurationService getCurrentConfigurationService,
    EreceptNewService ereceptNewService,
    NetFunc netFunc,
    Payment.PaymentFunc paymentFunc,
    Fiskal.FiskalProFunc fiskalProFunc,
    CSSZePodaniFunc cssZePodaniFunc,
    InfoDlg infoDlg)
{
    public ExFunc ExFunc { get; } = exFunc;
    public IoFunc IoFunc { get; } = ioFunc;
    public CertFunc CertFunc { get; } = certFunc;
    public Sign.SignFunc SignFunc { get; } = signFunc;
    public PrescriptionFunc PrescriptionFunc { get; } = prescriptionFunc;
    public EpoukazFunc EpoukazFunc { get; } = epoukazFunc;
    public EpoukazNewService EpoukazNewService { get; } = epoukazNewService;
    public GetCurrentConfigurationService GetCurrentConfigurationService { get; } = getCurrentConfigurationService;
    public EreceptNewService EreceptNewService { get; } = ereceptNewService;
    public NetFunc NetFunc { get; } = netFunc;
    public Payment.PaymentFunc PaymentFunc { get; } = paymentFunc;
    public Fiskal.FiskalProFunc FiskalProFunc { get; } = fiskalProFunc;
    public CSSZePodaniFunc CssZePodaniFunc { get; } = cssZePodaniFunc;
    public InfoDlg InfoDlg { get; } = infoDlg;
}

internal sealed class LegacyMainFormObjectFactory(
    IAppConfig appConfig,
    IApiCoreHelper apiCoreHelper,
    ILegacyAuthApiClient authApiClient,
    ILegacyWindowInterop windowInterop,
    ILegacyRegistryReader registryReader,
    ILegacyIniFileInterop iniFileInterop,
    MainFormTransportDependencies transportDependencies,
    ILegacyApiRequestContentFactory legacyApiRequestContentFactory,
    ILegacyApiRouteResolver legacyApiRouteResolver,
    ILegacyHttpClientFactory legacyHttpClientFactory,
    ILegacyApiRetryPolicy legacyApiRetryPolicy,
    ILegacyApiErrorMapper legacyApiErrorMapper,
    ILegacyAuthorizationHeaderApplier legacyAuthorizationHeaderApplier,
    IActivePropojkaRequestCoordinator activePropojkaRequestCoordinator,
    GetCurrentConfigurationService getCurrentConfigurationService) : ILegacyMainFormObjectFactory
{
    /// <summary>
    /// These injected services live as long as the factory and are handed to every object set it
    /// creates, so all forms built by one factory share the same instances.
    /// </summary>
    private readonly IAppConfig _appConfig = appConfig;
    private readonly IApiCoreHelper _apiCoreHelper = apiCoreHelper;
    private readonly ILegacyAuthApiClient _authApiClient = authApiClient;
    private readonly ILegacyWindowInterop _windowInterop = windowInterop;
    private readonly ILegacyRegistryReader _registryReader = registryReader;
    private readonly ILegacyIniFileInterop _iniFileInterop = iniFileInterop;
    private readonly MainFormTransportDependencies _transportDependencies = transportDependencies;
    private readonly ILegacyApiRequestContentFactory _legacyApiRequestContentFactory = legacyApiRequestContentFactory;
    private readonly ILegacyApiRouteResolver _legacyApiRouteResolver = legacyApiRouteResolver;
    private readonly ILegacyHttpClientFactory _legacyHttpClientFactory = legacyHttpClientFactory;
    private readonly ILegacyApiRetryPolicy _legacyApiRetryPolicy = legacyApiRetryPolicy;
    private readonly ILegacyApiErrorMapper _legacyApiErrorMapper = legacyApiErrorMapper;
    private readonly ILegacyAuthorizationHeaderApplier _legacyAuthorizationHeaderApplier = legacyAuthorizationHeaderApplier;
    private readonly IActivePropojkaRequestCoordinator _activePropojkaRequestCoordinator = activePropojkaRequestCoordinator;
    private readonly GetCurrentConfigurationService _getCurrentConfigurationService = getCurrentConfigurationService;

    /// <summary>
    /// Each call returns a fresh, independent set bound to the given form; calling it twice for one
    /// form yields two sets whose helpers differ, while the configuration service is the same
    /// object in both. The form is not checked for null before being passed along.
    /// </summary>
    public LegacyMainFormObjectSet Create(MainForm mainForm)
    {
        var exFunc = new ExFunc(mainForm, _windowInterop);
        var ioFunc = new IoFunc(mainForm, _registryReader, _iniFileInterop);
        var certFunc = new CertFunc(mainForm);
        var signFunc = new Sign.SignFunc(mainForm);
        var prescriptionFunc = new PrescriptionFunc(mainForm);
        var epoukazFunc = new EpoukazFunc(mainForm);
        // Both newer services get the same config and API helper; only the e-poukaz service also
        // receives the request coordinator.
        var ereceptNewService = new EreceptNewService(mainForm, _appConfig, _apiCoreHelper);
        var epoukazNewService = new EpoukazNewService(
            mainForm,
            _appConfig,
            _apiCoreHelper,
            _activePropojkaRequestCoordinator);
        // Delegating here keeps the eight-argument NetFunc wiring in one method, so Create and
        // direct CreateNetFunc callers cannot drift apart.
        var netFunc = CreateNetFunc(mainForm);
        // Only TransportOrchestrator is set in the override initializer; any other override
        // members keep their defaults.
        var paymentFunc = new Payment.PaymentFunc(
            mainForm,
            new Payment.LegacyPaymentOverrides
            {
                TransportOrchestrator = _transportDependencies.PaymentTerminalTransportOrchestrator
            });
        // Same pattern as payment, but with the fiskal terminal orchestrator taken from the same
        // transport dependencies.
        var fiskalProFunc = new Fiskal.FiskalProFunc(
            mainForm,
            new Fiskal.LegacyFiskalOverrides
            {
                TransportOrchestrator = _transportDependencies.FiskalTerminalTransportOrchestrator
            });
        var cssZePodaniFunc = new CSSZePodaniFunc(mainForm);
        var infoDlg = new InfoDlg(mainForm);

        // Arguments follow the holder's parameter order, which differs from creation order: the
        // e-poukaz service and the configuration service come before the e-recept service.
        return new LegacyMainFormObjectSet(
            exFunc,
            ioFunc,
            certFunc,
            signFunc,
            prescriptionFunc,
            epoukazFunc,
            epoukazNewService,
            _getCurrentConfigurationService,
            ereceptNewService,
            netFunc,
            paymentFunc,
            fiskalProFunc,
            cssZePodaniFunc,
            infoDlg);
    }

    /// <summary>
    /// Public so a caller can obtain a NetFunc alone without building the whole set; each call
    /// constructs a new instance over the shared HTTP, retry, route, error and authorization
    /// services.
    /// </summary>
    public NetFunc CreateNetFunc(MainForm mainForm)
    {
        return new NetFunc(
            mainForm,
            _authApiClient,
            _legacyApiRequestContentFactory,
            _legacyApiRouteResolver,
            _legacyHttpClientFactory,
            _legacyApiRetryPolicy,
            _legacyApiErrorMapper,
            _legacyAuthorizationHeaderApplier);
    }
}
