/*
 * Runs the companion window from launch to exit. It collects launch arguments, builds helper
 * objects that each receive this window, authenticates against the API core, and makes sure a
 * per-device id and client certificate exist. It then picks a processing path from the parsed mode
 * and loads that path's XML settings. Work runs on a pool thread and reaches the window, progress
 * bar and log through the Avalonia dispatcher. Shared state sits in the static param, _mainData
 * and the XML holders. Each path ends in ExitPrg, which runs the updater and then either hides the
 * window (daemon) or closes all windows with an exit code.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using MsBox.Avalonia;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuataVik.Helpers;
using QuataVik.Models;
using QuataVik.NewExtLogic;
using QuataVik.Properties;
using QuataVik.ViewModels;
using Color = System.Drawing.Color;
using FontFamily = Avalonia.Media.FontFamily;
using ListBox = Avalonia.Controls.ListBox;
using ListBoxItem = Avalonia.Controls.ListBoxItem;
namespace QuataVik.OldExtLogic;

/// <summary>
/// The window also coordinates the run. Each helper built in InitClasses is constructed with this
/// instance, and the public log, progress, dialog and exit methods below are the entry points those
/// helpers can use.
/// </summary>
public class MainForm : Window {
    #region Fields

    /// <summary>
    /// Font passed with the coloured log lines written during Init. InsertTextToLog takes it as an
    /// optional argument.
    /// </summary>
    private FontFamily _font = new FontFamily("Arial");
    /// <summary>
    /// Helper objects created together in InitClasses on the UI thread, each given this window.
    /// They stay null until Init reaches that step, so nothing that uses them may run earlier in
    /// startup.
    /// </summary>
    internal ExFunc ExFunc;
    internal IoFunc IoFunc;
    internal CertFunc CertFunc;
    internal SignFunc SignFunc;
    internal PrescriptionFunc PrescriptionFunc;
    internal EpoukazFunc EpoukazFunc;
    internal EpoukazNewService EpoukazNewService;
    internal NetFunc NetFunc;
    internal PaymentFunc PaymentFunc;
    internal FiskalProFunc FiskalProFunc;
    internal CSSZePodaniFunc csszepodaniFunc;
    /// <summary>
    /// Information dialog, localized near the end of Init and shown, closed or relabelled through
    /// StartInfoDlg, CloseInfoDlg and SetInfoDlgText.
    /// </summary>
    internal InfoDlg Dlg;
    /// <summary>
    /// Progress sink taken from the view model's UpdateProgress during Init and passed to the
    /// updater in ExitPrg. It stays null if the DataContext is not a MainViewModel.
    /// </summary>
    private IProgress<int> progress;

    /// <summary>
    /// Prefix for the per-service UI visibility switches. For example, service key "PaymentFunc"
    /// reads the boolean "Local:Ui:Show:PaymentFunc" from AppConfig.
    /// </summary>
    private const string UiConfigPrefix = "Local:Ui:Show:";
    /// <summary>
    /// Arguments used in place of the real command line whenever isUnitTestContext is set (see
    /// ExtractUrlSchemeOrArgs).
    /// </summary>
    public static string[] unitTestArgs;
    /// <summary>
    /// Filled from outside this class when a URL-scheme launch delivers arguments. It starts as an
    /// empty array, so the polling loop in ExtractUrlSchemeOrArgs keeps waiting until something
    /// assigns a non-empty array.
    /// </summary>
    public static string[] uriSchemeArgs = Array.Empty<string>();
    /// <summary>
    /// When true, argument reading uses unitTestArgs, UI visibility switching is skipped, and both
    /// ExitPrg overloads end by shutting down the Avalonia lifetime instead of running the updater
    /// and closing windows.
    /// </summary>
    public static bool isUnitTestContext = false;
    public static bool macOsSchemeTriggered = false;
    public static bool invokedFromDaemon = false;
    /// <summary>
    /// Progress bar driven only through InitProgressBar and the UpdateProgressBar overloads, always
    /// on the UI thread.
    /// </summary>
    private ProgressBar _pbMain = new ProgressBar();
    private Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Static run parameters shared by every method here: execution mode, return value, language,
    /// server, application path, and the LocalRes switch that chooses built-in resources or the
    /// language XML.
    /// </summary>
    internal static Param param = new Param();
    /// <summary>
    /// Parsed launch data. ProcessCommandLine, GetMainParameters and ParseData fill it by
    /// reference, and its BMode decides which processing path runs.
    /// </summary>
    private Data _mainData = new Data();
    /// <summary>
    /// Settings XML shared by all Settings* methods. Whichever one ran last provides the data that
    /// ParseData reads.
    /// </summary>
    private XmlData _xmlSet = new XmlData();
    /// <summary>
    /// Language XML loaded by LocalizeApplication. Strings come from it only once param.LocalRes
    /// has been set to false.
    /// </summary>
    private XmlData _xmlLng = new XmlData();
    /// <summary>
    /// Version XML holder, handed out by GetXmlObject for XmlFile.Version.
    /// </summary>
    private XmlData _xmlVer = new XmlData();
    /// <summary>
    /// Device description filled by ParseData in ProcessRvg and then consumed by ProcessData.
    /// </summary>
    private DeviceProcessInfo _devProcInfo = new DeviceProcessInfo();

    /// <summary>
    /// Thin wrapper over the static param, so every MainForm instance sees and changes the same
    /// mode.
    /// </summary>
    internal ModeFlag Mode {
        get { return param.ExecMode; }
        set { param.ExecMode = value; }
    }

    /// <summary>
    /// Stored in param.RetVal. ExitPrg converts it to Environment.ExitCode, so setting it before
    /// ExitPrg decides the process result.
    /// </summary>
    internal ReturnValueFlag ReturnValue {
        get { return param.RetVal; }
        set { param.RetVal = value; }
    }
    #endregion

    #region Constructor and Initialization

    /// <summary>
    /// Init is attached to Loaded and started without being awaited. The whole startup sequence
    /// therefore runs only after the window loads, and the handler returns at once.
    /// </summary>
    internal MainForm () {
        Loaded += ( s, e ) => Init(e);
        InitializeIfNeeded();
    }

    /// <summary>
    /// Startup sequence, run inside Task.Run so that network, registry and file work stay off the
    /// UI thread. Any window, view-model or progress-bar change is sent back through the
    /// dispatcher. Order matters: helpers must exist before the command line is parsed, arguments
    /// must be parsed before authentication, and the device id must exist before the certificate is
    /// loaded.
    /// </summary>
    private async Task Init ( Avalonia.Interactivity.RoutedEventArgs e ) {
        await Task.Run(async () => {
            try {
                InitializeIfNeeded();

                // Config switch "Local:Ui:Show:Startup" decides whether the window and its taskbar
                // entry appear during startup. Otherwise both are hidden until a mode or an error
                // reveals them.
                if (IsUiAlwaysEnabled("Startup")) {
                    SetWindowVisibility(this, showInTaskbar: true, showWindow: true);
                }
                else {
                    SetWindowVisibility(this, showInTaskbar: false, showWindow: false);
                }
                // View-model access has to happen on the UI thread. If the resource text is blank,
                // a built-in loading message is shown instead.
                await Dispatcher.UIThread.InvokeAsync(() => {
                    var vm = DataContext as MainViewModel;
                    vm.TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.LOADING_MESSAGE)
                    ? "Torterex companion app is loading..."
                    : Properties.Resources.LOADING_MESSAGE;
                    progress = vm?.UpdateProgress;
                });
                // On macOS the app lifetime can raise activation events. The handler registered
                // here only reads the event kind.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
                    if (Avalonia.Application.Current?.TryGetFeature(typeof(IActivatableLifetime)) is IActivatableLifetime lifetime) {
                        lifetime.Activated += ( s, eventArgs ) => {
                            _ = eventArgs.Kind;
                        };
                    }
                }

                // Arguments come from the command line, from test arguments, or from a URL-scheme
                // value that arrives shortly after launch. See ExtractUrlSchemeOrArgs for the wait
                // rules.
                var uriSchemeArgs = await ExtractUrlSchemeOrArgs();
                if (uriSchemeArgs?.Count == 0) {
                    // An empty argument list is only logged in red; startup carries on to
                    // command-line processing.
                    InsertTextToLog("ERROR! URL scheme args is null!", Color.Red, _font);
                }
                else {
                    try {
                        logger.Info("Init - uriSchemeArgs count: " + uriSchemeArgs.Count);
                    }
                    catch ( Exception error ) {
                        logger.Fatal(error);
                    }
                }

                // Init basic classes, variables, and controls
                if (!InitClasses()) {
                    // A failed basic setup step records a system error as the return value before
                    // exiting, so the process ends with that code.
                    ReturnValue = ReturnValueFlag.ErrorSystem;
                    await ExitPrg(true);
                    return;
                }
                if (!InitVariables()) {
                    ReturnValue = ReturnValueFlag.ErrorSystem;
                    await ExitPrg(true);
                    return;
                }
                if (!InitControls()) {
                    ReturnValue = ReturnValueFlag.ErrorSystem;
                    await ExitPrg(true);
                    return;
                }

                // Process command line and get main parameters
                if (!ExFunc.ProcessCommandLine(uriSchemeArgs.ToArray(), ref _mainData)) {
                    await ExitPrg(true);
                    return;
                }
                // Fills the main server and application language straight into the static param
                // fields through ref arguments.
                if (!ExFunc.GetMainParameters(ref _mainData, ref param.MainServer, ref param.AppLng)) {
                    await ExitPrg(true);
                    return;
                }

                await Dispatcher.UIThread.InvokeAsync(() =>
                MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard("PropojkaZapnutaMore", "nejakej text")
                );


                // A non-empty "Local:OverrideArguments" setting replaces the second argument in
                // the list. This happens after ProcessCommandLine has already read the list.
                var overrideArgs = AppConfig.Get<string>("Local:OverrideArguments");
                if (!string.IsNullOrEmpty(overrideArgs)) {
                    uriSchemeArgs[1] = overrideArgs;
                }
                try {
                    // Each local function returns the quoted value after a fixed key. For input
                    // containing idUser="42", ExtractIdUser gives 42. With no match,
                    // Groups[1].Value is an empty string.
                    string ExtractBearerToken ( string input ) => Regex.Match(input, "token=\"([^\"]*)\"").Groups[1].Value;
                    string ExtractIdUser ( string input ) => Regex.Match(input, "idUser=\"([^\"]*)\"").Groups[1].Value;
                    string ExtractApiCoreUrl ( string input ) => Regex.Match(input, "APICoreUrl=\"([^\"]*)\"").Groups[1].Value;
                    string token = string.Empty;
                    string idUser = string.Empty;
                    string apiCoreUrl = string.Empty;

                    // Arguments parsed into the API-core object take priority. Otherwise the three
                    // values are pulled by regex from the raw DataText, which is treated as empty
                    // when null.
                    if (_mainData.IsApiCore && _mainData.ApiCoreArgs != null) {
                        token = _mainData.ApiCoreArgs.Auth.Bt;
                        idUser = _mainData.ApiCoreArgs.IdUser;
                        apiCoreUrl = _mainData.ApiCoreArgs.Url;
                    }
                    else {
                        // Fallback for old format or if parsed object is missing
                        var dataText = _mainData.DataText ?? string.Empty;
                        token = ExtractBearerToken(dataText);
                        idUser = ExtractIdUser(dataText);
                        apiCoreUrl = ExtractApiCoreUrl(dataText);
                    }
                    // The "Local:UseLocalApicore" switch replaces the API-core URL with a fixed
                    // local endpoint, whatever the arguments said.
                    var useLocalApicore = AppConfig.Get<bool>("Local:UseLocalApicore");
                    if (useLocalApicore) {
                        apiCoreUrl = "https://localhost:44348/api/";
                    }
                    // InitAuth runs only when token, user id and URL are all non-empty. If any is
                    // missing, authentication is skipped silently.
                    if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(idUser) && !string.IsNullOrEmpty(apiCoreUrl)) {
                        await InitAuth(token, idUser, apiCoreUrl);
                    }
                }
                catch ( Exception ex ) {
                    // Any failure while extracting or authenticating is logged at info level, and
                    // startup continues without API-core authentication.
                    logger.Info("Failed to extract everything needed from args: " + ex.Message);
                }

                // Stays null if the registry read or write throws. The certificate and settings
                // step below is then skipped.
                Guid? ensuredDeviceId = null;
                try {
                    // A missing or non-GUID registry value creates a new id and stores it. Any
                    // existing client certificate is then deleted before the step below creates
                    // one for the new id.
                    if (!Guid.TryParse(RegistryHelper.Get(@"Software\Torterex\Propojka", "DeviceId"), out var deviceId)) {
                        deviceId = Guid.NewGuid();
                        RegistryHelper.Set(@"Software\Torterex\Propojka", "DeviceId", deviceId.ToString());
                        logger.Info("Created new DeviceId in registry.");
                        await ClientCertificateManager.DeleteClientCertificate();
                    }
                    else {
                        logger.Info("Loaded DeviceId from registry.");
                    }

                    // The same id is published in three places: the NLog global context (so log
                    // lines carry it) and two AppConfig keys.
                    NLog.GlobalDiagnosticsContext.Set("DeviceId", deviceId.ToString());
                    AppConfig.Set("Device:Id", deviceId.ToString());
                    AppConfig.Set("Local:DeviceId", deviceId.ToString());

                    ensuredDeviceId = deviceId;
                }
                catch ( Exception ex ) {
                    logger.Warn(ex, "Failed to load/create DeviceId.");
                }

                // Ensure certificate exists and load settings
                try {

                    if (ensuredDeviceId.HasValue) {
                        // Gets or creates the client certificate for this device id. Its public
                        // PEM goes into AppConfig under Device:publicCert, and both are passed on
                        // to load device settings.
                        var cert = await ClientCertificateManager.GetOrCreateClientCertificate(ensuredDeviceId.Value);
                        var pub = ClientCertificateManager.ExportPublicCertificatePem(cert);

                        // Store certificates in AppConfig for header injection
                        AppConfig.Set("Device:publicCert", pub);
                        logger.Info("Daemon: Client certificate ready.");

                        // Load and store device settings through ApiCoreHelper and log to AppConfig

                        await ApiCoreHelper.Instance.LoadAndStoreSettingsAsync(ensuredDeviceId.Value, pub, cert);
                        logger.Info("Settings loaded and stored.");


                    }
                }
                catch ( Exception ex ) {
                    logger.Error(ex, "Failed to load/store settings via ApiCoreHelper.");
                }

                // Serialize full AppConfig and log it (one-time log to file)
                try {
                    // Writes the full AppConfig contents to the log once as JSON. If serialization
                    // fails, only an info entry is written.
                    var all = AppConfig.SerializeToJsonDictionary();
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(all);
                    logger.Info("AppConfig contents: " + json);
                }
                catch ( Exception ex ) {
                    logger.Info(ex, "Failed to serialize AppConfig contents for logging.");
                }

                // Localize application and process start
                await LocalizeApplication();
                // Writes the startup log in a fixed order: the version line, then the
                // argument-read line and its success status, then the argument-parse line and its
                // success status. Each status attaches to the line just written.
                WriteLogItem(LogFlag.AppVersion);
                WriteLogItem(LogFlag.ArgRead);
                WriteLogItemStatus(LogFlag.Success);
                WriteLogItem(LogFlag.ArgParse);
                WriteLogItemStatus(LogFlag.Success);

                // Initialize dialog
                Dlg.LocalizeDialog();
                Dispatcher.UIThread.Invoke(() => {
                });
            }
            catch ( Exception error ) {
                // An exception in the startup block is logged only, and execution falls through to
                // mode dispatch. The early returns above instead leave the lambda before dispatch.
                logger.Error(error);
            }
            // Runs the mode-specific path after startup. It is outside the try, so it also runs
            // after a startup exception.
            await ProcessApplicationStart();
        });
        await Dispatcher.UIThread.InvokeAsync(async () => {
        });
    }

    /// <summary>
    /// Starts the API-core session and writes URL, user id and both tokens under the application's
    /// registry key for daemon mode. Launches that already carry bearer and refresh tokens use them
    /// directly. Other launches exchange the bearer token for a new pair through NetFunc.JsAuth.
    /// </summary>
    private async Task InitAuth ( string token, string idUser, string apiCoreUrl ) {

        // Obtain JWT via JsAuth if not already present (only 1x - once)
        if (_mainData.IsApiCore) {
            // In the API-core format the refresh token comes from the arguments too, so no network
            // call is made here.
            var apis = _mainData.ApiCoreArgs.Auth;
            logger.Info("Used auth from uri - new apicore way");
            GlobalDiagnosticsContext.Set("UserId", idUser);
            // Guid.Parse throws for a malformed idUser. That exception escapes to the catch in
            // Init around extraction.
            ApiCoreHelper.Initialize(Guid.Parse(idUser), apis.Bt, apis.Rt, apiCoreUrl);
            RegistryHelper.Set(@"Software\Torterex\Propojka", "ApiCoreUrl", apiCoreUrl);
            RegistryHelper.Set(@"Software\Torterex\Propojka", "idUser", idUser);
            RegistryHelper.Set(@"Software\Torterex\Propojka", "BearerToken", apis.Bt);
            RegistryHelper.Set(@"Software\Torterex\Propojka", "RefreshToken", apis.Rt);
            logger.Info("Informations stored to registry for daemon mode.");
            return;
        }

        JsonWebToken? obtained = null;
        try {
            // NetFunc is created on the UI thread only if it is still null. Normally InitClasses
            // has already built it.
            Dispatcher.UIThread.Invoke(() => {
                NetFunc ??= new NetFunc(this);
            });
            // Returns a success flag and the token. The session starts only when both say success;
            // otherwise the failure is only logged.
            var (ok, jwt) = await NetFunc.JsAuth("Bearer", token, Guid.Parse(idUser));
            GlobalDiagnosticsContext.Set("UserId", idUser);
            if (ok && jwt != null) {
                obtained = jwt;
                // Initializes ApiCoreHelper with the token pair returned by JsAuth rather than the
                // original bearer token.
                ApiCoreHelper.Initialize(Guid.Parse(idUser), jwt.BearerToken, jwt.RefreshToken, apiCoreUrl);
                logger.Info("JsAuth succeeded, token acquired.");
                RegistryHelper.Set(@"Software\Torterex\Propojka", "ApiCoreUrl", apiCoreUrl);
                RegistryHelper.Set(@"Software\Torterex\Propojka", "idUser", idUser);
                RegistryHelper.Set(@"Software\Torterex\Propojka", "BearerToken", jwt.BearerToken);
                RegistryHelper.Set(@"Software\Torterex\Propojka", "RefreshToken", jwt.RefreshToken);
                logger.Info("Informations stored to registry for daemon mode.");


            }
            else {
                logger.Info("JsAuth failed.");
            }

        }
        catch ( Exception ex ) {
            // Exceptions from JsAuth, including a bad user id, are logged at info level and not
            // rethrown, so startup continues unauthenticated.
            logger.Info("JsAuth failed: " + ex.Message);
        }
    }
    /// <summary>
    /// Starts from the distinct command-line arguments. In a unit test on Windows it returns the
    /// test arguments at once. When running as a daemon or on macOS it polls every 10 ms for up to
    /// 250 ms (25 rounds) for a non-empty static uriSchemeArgs, and uses that if one arrives. If
    /// none arrives, the command-line list is returned.
    /// </summary>
    private static async Task<List<string>> ExtractUrlSchemeOrArgs () {
        // Distinct drops repeated arguments before the list is built. For example, "a b a" becomes
        // "a b".
        var args = Environment.GetCommandLineArgs().Distinct();
        List<string> uriSchemeArgs = new List<string>(args);
        var maxWaitMs = 250; // wait up to 250 ms
        if (isUnitTestContext && RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
            uriSchemeArgs = unitTestArgs.ToList();
            return uriSchemeArgs;
        }
        // Outside daemon mode and on other platforms the loop body never runs, and the
        // command-line list is returned unchanged.
        while (maxWaitMs > 0 && (App.IsDaemon || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))) {
            if (isUnitTestContext) {
                uriSchemeArgs = unitTestArgs.ToList();
                break;
            }
            await Task.Delay(10); // small pause so macOS gives us the event
            maxWaitMs -= 10;
            // An empty array means nothing has arrived yet, so the loop waits another 10 ms.
            if (MainForm.uriSchemeArgs?.Length == 0) continue;
            uriSchemeArgs = MainForm.uriSchemeArgs!.ToList();
            break;
        }
        return uriSchemeArgs;
    }

    protected override void OnInitialized () {
        base.OnInitialized();
    }

    /// <summary>
    /// Builds every helper on the UI thread, because each takes this window. Returns true only if
    /// the checked helpers are non-null; EpoukazNewService and Dlg are not part of that check. A
    /// constructor exception is logged as fatal and reported as false.
    /// </summary>
    private bool InitClasses () {
        try {
            return Dispatcher.UIThread.Invoke(() => {
                ExFunc = new ExFunc(this);
                IoFunc = new IoFunc(this);
                CertFunc = new CertFunc(this);
                SignFunc = new SignFunc(this);
                PrescriptionFunc = new PrescriptionFunc(this);
                EpoukazFunc = new EpoukazFunc(this);
                EpoukazNewService = new(this);
                NetFunc = new NetFunc(this);
                PaymentFunc = new PaymentFunc(this);
                FiskalProFunc = new FiskalProFunc(this);
                csszepodaniFunc = new CSSZePodaniFunc(this);
                Dlg = new InfoDlg(this);
                return ((ExFunc != null) && (IoFunc != null) && (CertFunc != null) && (SignFunc != null) && (PrescriptionFunc != null) &&
                 (NetFunc != null) && (PaymentFunc != null) && (FiskalProFunc != null) && (csszepodaniFunc != null));
            });
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Resets the shared param to defaults before the command line is read. ExecMode starts as
    /// Error and RetVal as Ok. LocalRes starts true, so built-in resource strings are used until
    /// the language file loads. Success depends only on finding the application folder.
    /// </summary>
    private bool InitVariables () {
        try {
            param.MainPath = string.Empty;
            param.AppLng = string.Empty;
            param.MainServer = string.Empty;
            param.LocalRes = true;
            param.ExecMode = ModeFlag.Error;
            param.RetVal = ReturnValueFlag.Ok;
            param.AppLog = false;
            param.UpdAvailable = false;

            // GetApplicationFolder writes the folder straight into param.MainPath through the out
            // argument and returns whether it succeeded.
            return IoFunc.GetApplicationFolder(out param.MainPath);
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Title and progress bar are set on the UI thread. Only an exception makes this step fail.
    /// </summary>
    private bool InitControls () {
        try {
            Dispatcher.UIThread.Invoke(() => {
                Title = "Torterex Propojka";
                InitProgressBar();
            });
            return true;
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// LocalRes is set true first, so built-in strings stay in use if loading fails or throws. It
    /// is switched to false only after the language XML loads, and from then on every log and
    /// message lookup reads _xmlLng with the current language.
    /// </summary>
    private async Task<bool> LocalizeApplication () {
        try {
            param.LocalRes = true;
            if (!(await IoFunc.ProcessXmlFile(_xmlLng, XmlFile.Language))) {
                return false;
            }
            param.LocalRes = false;
            return true;
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Copies the parsed mode into param.ExecMode before applying service UI visibility, since
    /// visibility is chosen from that mode. Each branch runs a Settings method and then, where one
    /// exists, the matching Process method.
    /// </summary>
    private async Task ProcessApplicationStart () {
        try {

            IoFunc.WriteLogFile("mainData.bMode", _mainData.BMode.ToString());

            param.ExecMode = _mainData.BMode;
            ApplyServiceUiVisibility();

            // Disabled, Error and unknown modes only call ExitPrg with checkStatus true. Terminal
            // and ProcessPayment share the payment path.
            switch (_mainData.BMode) {
                case ModeFlag.Disabled: {
                    await ExitPrg(false, _mainData.BMode, true, param.AppLng);
                    break;
                }
                case ModeFlag.Error: {
                    await ExitPrg(false, _mainData.BMode, true, param.AppLng);
                    break;
                }
                // Check and Test show the window and load the settings of the RVG, sign,
                // prescription, e-poukaz, payment and ePodani paths in turn; the FiskalPro
                // settings are not loaded here. ExitPrg then shows the check result, or in Test
                // mode leaves the window open.
                case ModeFlag.Check:
                case ModeFlag.Test: {
                    await Dispatcher.UIThread.InvokeAsync(() => {
                        WindowState = WindowState.Normal;
                        IsVisible = true;
                        ShowInTaskbar = true;
                    });
                    await SettingsRvg();
                    await SettingsSign();
                    await SettingsPrescription();
                    await SettingsEpoukaz();
                    await SettingsPayment();
                    await SettingsCSSZePodani();
                    await ExitPrg(false, _mainData.BMode, true, param.AppLng);
                }
                break;
                case ModeFlag.Terminal: {
                    await SettingsPayment();
                    await ProcessPayment();
                    break;
                }
                case ModeFlag.ProcessRvg: {
                    await SettingsRvg();
                    await ProcessRvg();
                    break;
                }
                case ModeFlag.ProcessSign: {
                    await SettingsSign();
                    await ProcessSign();
                    break;
                }
                case ModeFlag.ProcessPrescription: {
                    await SettingsPrescription();
                    await ProcessPrescription();
                    break;
                }
                case ModeFlag.ProcessEpoukaz: {
                    await SettingsEpoukaz();
                    await ProcessEpoukaz();
                    break;
                }
                case ModeFlag.ProcessPayment: {
                    await SettingsPayment();
                    await ProcessPayment();
                    break;
                }
                case ModeFlag.ProcessFiskalPro: {
                    await SettingsFiskalPro();
                    await ProcessFiskalPro();
                    break;
                }
                case ModeFlag.ProcessCSSZePodani: {
                    await SettingsCSSZePodani();
                    await ProcessCSSZePodani();
                    break;
                }
                default: { await ExitPrg(false, _mainData.BMode, true, param.AppLng); break; }
            }
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }
    #endregion

    #region Settings and Processing

    /// <summary>
    /// Each Settings method loads one XML file into the shared _xmlSet. A load failure calls
    /// ExitPrg as an error exit, keeping the current mode and a false check status.
    /// </summary>
    internal async Task SettingsRvg () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Rvg))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsSign () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Sign))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsPrescription () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Prescription))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsEpoukaz () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Epoukaz))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsPayment () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Payment))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsFiskalPro () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.Pos))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    internal async Task SettingsCSSZePodani () {
        if (!(await IoFunc.ProcessXmlFile(_xmlSet, XmlFile.CSSZePodani))) {
            await ExitPrg(true, _mainData.BMode, false, param.AppLng);
        }
    }

    /// <summary>
    /// RVG path: parse into the shared _devProcInfo, carry out the device actions, wait 1.5 s so
    /// the log can be read, then exit normally. A parse or processing failure exits as an error
    /// instead.
    /// </summary>
    internal async Task ProcessRvg () {
        try {
            InitProgressBar();
            // ParseData is passed a different process-info type in each path and fills it by
            // reference from _mainData and _xmlSet.
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref _devProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessData(_devProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            await ExitPrg(false, _mainData.BMode, false, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Signing path. The private ProcessSign overload picks the action from the parsed profile
    /// type.
    /// </summary>
    internal async Task ProcessSign () {
        try {
            SignProcessInfo signProcInfo = new SignProcessInfo();
            InitProgressBar();
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref signProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessSign(signProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            await ExitPrg(false, _mainData.BMode, false, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Prescription path, built the same way as signing but with its own process-info type and
    /// helper.
    /// </summary>
    internal async Task ProcessPrescription () {
        try {
            PrescriptionProcessInfo prescriptionProcInfo = new PrescriptionProcessInfo();
            InitProgressBar();
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref prescriptionProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessPrescription(prescriptionProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            await ExitPrg(false, _mainData.BMode, false, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// E-poukaz requests in the API-core format go to EpoukazNewService with the parsed arguments
    /// and skip ParseData. Other requests take the older parse-and-process route. Both routes end
    /// with the same 1.5 s pause and normal exit.
    /// </summary>
    internal async Task ProcessEpoukaz () {
        try {
            if (_mainData.IsApiCore && _mainData.ApiCoreArgs != null) {
                logger.Info("ProcessEpoukaz: Routing to EpoukazNewService for ApiCore request.");
                InitProgressBar();
                if (!await EpoukazNewService.ProcessEpoukazAsync(_mainData.ApiCoreArgs)) {
                    await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                    return;
                }
            }
            else {
                EpoukazProcessInfo epoukazProcInfo = new EpoukazProcessInfo();
                InitProgressBar();
                if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref epoukazProcInfo)) {
                    await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                    return;
                }
                if (!(await ProcessEpoukaz(epoukazProcInfo))) {
                    await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                    return;
                }
            }

            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            await ExitPrg(false, _mainData.BMode, false, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Payment path. On success it returns after the 1.5 s pause without calling ExitPrg.
    /// </summary>
    internal async Task ProcessPayment () {
        try {
            PaymentProcessInfo paymentProcInfo = new PaymentProcessInfo();
            InitProgressBar();
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref paymentProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessPayment(paymentProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// FiskalPro path. Like payment, on success it returns after the pause without calling ExitPrg.
    /// </summary>
    internal async Task ProcessFiskalPro () {
        try {
            PosProcessInfo posProcInfo = new PosProcessInfo();
            InitProgressBar();
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref posProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessFiskalPro(posProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// ePodani path, built the same way as the signing path.
    /// </summary>
    internal async Task ProcessCSSZePodani () {
        try {
            CSSZePodaniProcessInfo csszepodaniProcInfo = new CSSZePodaniProcessInfo();
            InitProgressBar();
            if (!ExFunc.ParseData(ref _mainData, ref _xmlSet, ref csszepodaniProcInfo)) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            if (!(await ProcessCSSZePodani(csszepodaniProcInfo))) {
                await ExitPrg(true, _mainData.BMode, false, param.AppLng);
                return;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            await ExitPrg(false, _mainData.BMode, false, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }
    #endregion

    #region Exit and Logging

    /// <summary>
    /// Mode-aware exit. Check and Test first show the window on the UI thread. Test then returns
    /// without exiting, while Check shows a success or error popup and waits for it before the
    /// final exit. Other modes go straight to ExitPrg(bool). In unit tests the UI is skipped. Any
    /// exception is shown in an error popup, and the final exit does not run.
    /// </summary>
    internal async Task ExitPrg ( bool bErrorInitExit, ModeFlag mFlg, bool checkStatus, string lng, object data = null ) {
        try {
            if (isUnitTestContext) {
                await ExitPrg(bErrorInitExit);
                return;
            }

            await Dispatcher.UIThread.InvokeAsync(async () => {
                var vm = DataContext as MainViewModel;
                IoFunc.WriteLogFile("checkStatus", checkStatus.ToString());
                switch (mFlg) {
                    case ModeFlag.Check:
                    case ModeFlag.Test: {
                        IsVisible = true;
                        WindowState = WindowState.Normal;
                        Show();

                        if (mFlg == ModeFlag.Test) {
                            return;
                        }

                        // LocalRes picks the message source: built-in CHECK_SUCCESS or CHECK_ERROR
                        // while the language file is not loaded, otherwise the matching keys from
                        // _xmlLng in the given language. The same text is also copied to the view
                        // model's top message.
                        if (param.LocalRes) {
                            var message = checkStatus ? Properties.Resources.CHECK_SUCCESS : Properties.Resources.CHECK_ERROR;
                            var icon = checkStatus ? MsBox.Avalonia.Enums.Icon.Plus : MsBox.Avalonia.Enums.Icon.Error;
                            var msgBox = MessageBoxManager.GetMessageBoxStandard(
                                "Torterex Propojka",
                                message,
                                MsBox.Avalonia.Enums.ButtonEnum.Ok,
                                icon,
                                null,
                                WindowStartupLocation.CenterScreen);
                            vm.TopMessage = message;
                            await msgBox.ShowAsPopupAsync(this);
                        }
                        else {
                            var message = checkStatus
                            ? ExFunc.GetXmlLocalizedString(_xmlLng, "CHECK_SUCCESS", lng)
                            : ExFunc.GetXmlLocalizedString(_xmlLng, "CHECK_ERROR", lng);
                            var icon = checkStatus ? MsBox.Avalonia.Enums.Icon.Plus : MsBox.Avalonia.Enums.Icon.Error;
                            var msgBox = MessageBoxManager.GetMessageBoxStandard(
                                "Torterex Propojka",
                                message,
                                MsBox.Avalonia.Enums.ButtonEnum.Ok,
                                icon,
                                null,
                                WindowStartupLocation.CenterScreen);
                            vm.TopMessage = message;
                            await msgBox.ShowAsPopupAsync(this);
                        }
                    }
                    break;
                }
                await ExitPrg(bErrorInitExit);
            });
        }
        catch ( Exception ex ) {
            await MessageBoxManager.GetMessageBoxStandard("Torterex Propojka", ex.Message, MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, null, WindowStartupLocation.CenterScreen).ShowAsPopupAsync(this);
        }
    }
    /// <summary>
    /// The window helpers below post their work to the UI thread and return at once, so callers
    /// never wait for the change to happen.
    /// </summary>
    private static void ShowWindow ( Window w ) {
        Dispatcher.UIThread.Post(() => {
            if (!w.IsVisible) {
                w.Show();
            }

            if (w.WindowState == WindowState.Minimized) {
                w.WindowState = WindowState.Normal;
            }

            w.Activate(); // dej fokus na okno
        });
    }

    private static void HideWindow ( Window w ) {
        Dispatcher.UIThread.Post(() => {
            if (w.IsVisible) {
                w.Hide(); // schová bez destrukce
            }
        });
    }

    private static void CloseWindow ( Window w ) {
        Dispatcher.UIThread.Post(() => {
            if (w.IsVisible) {
                w.Close(); // zavře a uvolní
            }
        });
    }

    /// <summary>
    /// Final exit. In unit tests it sets the exit code from ReturnValue and shuts down the desktop
    /// lifetime. In daemon mode it runs the updater with "--daemon" and only hides the window, so
    /// the process keeps running. Otherwise it runs the updater, writes exit details to the log
    /// file, sets the exit code and closes all windows.
    /// </summary>
    internal async Task ExitPrg ( bool bErrorInitExit = false ) {
        try {
            if (isUnitTestContext) {
                IoFunc.WriteLogFile("ExitPrg-UnitTest", "1");
                // During unit tests, do not close windows or shutdown the app.
                Environment.ExitCode = Convert.ToInt32(ReturnValue);
                // Ask Avalonia to shutdown cleanly if available.
                try {
                    var appLifetime = Avalonia.Application.Current?.ApplicationLifetime;
                   IClassicDesktopStyleApplicationLifetime lifetime = appLifetime as IClassicDesktopStyleApplicationLifetime;
                    if (lifetime != null) {
                        await Dispatcher.UIThread.InvokeAsync(() => lifetime.Shutdown(Environment.ExitCode));
                    }
                }
                catch ( Exception ex ) {
                    logger.Warn(ex, "UnitTest shutdown failed");
                }
                return;
            }

            if (App.IsDaemon) {
                // The daemon branch returns before ExitCode is set, so ReturnValue does not reach
                // the exit code on this route.
                await Updater.CheckAndApplyAsync(new string[] { "--daemon" }, progress);
                Dispatcher.UIThread.Invoke(() => {
                    Hide();
                });
                return;
            }

            await Updater.CheckAndApplyAsync(null, progress);




            IoFunc.WriteLogFile("ExitPrg", "1");
            IoFunc.WriteLogFile("bErrorInitExit", bErrorInitExit.ToString());
            GC.Collect();
            // ExitCode always takes ReturnValue. The argument to CloseAllWindows is ReturnValue
            // only for error exits and 0 otherwise.
            Environment.ExitCode = Convert.ToInt32(ReturnValue);
            IoFunc.WriteLogFile("ExitCode", Environment.ExitCode.ToString());
            if (bErrorInitExit) {
                QuitHelper.CloseAllWindows(Convert.ToInt32(ReturnValue));
            }
            else {
                QuitHelper.CloseAllWindows(0);
            }
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Shorthand that logs in the current application language from param.AppLng.
    /// </summary>
    internal void WriteLogItem ( LogFlag logFlg, params object[] lParam ) {
        try {
            WriteLogItem(logFlg, param.AppLng, lParam);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Appends one log line for a step. Each flag has a built-in resource string and an XML key of
    /// the same name; LocalRes picks which is used. Download flags with two arguments use the
    /// "_SERVER" or "_FILE" format text, which takes lParam[0] and lParam[1]. Success, Error and
    /// None add nothing here, because statuses go through WriteLogItemStatus. Exceptions are
    /// absorbed, so logging never stops the caller.
    /// </summary>
    internal void WriteLogItem ( LogFlag logFlg, string lng, params object[] lParam ) {
        try {
            switch (logFlg) {
                case LogFlag.SystemError: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_ERROR_SYSTEM);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_ERROR_SYSTEM", lng));
                    }
                    break;
                }
                case LogFlag.AppVersion: {
                    var text = string.Empty;
                    // If the version cannot be read, "?" is shown in its place.
                    if (!(ExFunc.GetApplicationVersion(ref text))) {
                        text = "?";
                    }

                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_APP_VERSION + text, Color.Black, _font);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_APP_VERSION", lng) + text, Color.Black, _font);
                    }
                    break;
                }
                case LogFlag.ArgRead: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_ARG_READ);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_ARG_READ", lng));
                    }

                    break;
                }
                case LogFlag.ArgData: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_ARG_DATA);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_ARG_DATA", lng));
                    }
                    break;
                }
                case LogFlag.XmlrvgDownload: {
                    if (lParam.Length == 2) {
                        // Two arguments are read as current and total, and the bar moves to their
                        // percentage. For example, 3 of 4 gives (3/4)*100 = 75. A total of 0
                        // throws, and the catch at the bottom absorbs it, so no line is written.
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_RVG_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_RVG_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_RVG_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_RVG_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XmlrvgParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_RVG_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_RVG_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.XmlSignDownload: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_SIGN_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_SIGN_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_SIGN_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_SIGN_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XmlSignParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_SIGN_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_SIGN_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.XmlPrescriptionDownload: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_PRESCRIPTION_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PRESCRIPTION_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_PRESCRIPTION_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PRESCRIPTION_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XmlPrescriptionParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_PRESCRIPTION_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PRESCRIPTION_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.XmlPaymentDownload: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_PAYMENT_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PAYMENT_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_PAYMENT_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PAYMENT_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XmlPaymentParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_PAYMENT_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_PAYMENT_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.XMLCSSZePodaniDownload: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_CSSZ_EPODANI_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_CSSZ_EPODANI_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_CSSZ_EPODANI_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_CSSZ_EPODANI_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XMLCSSZePodaniParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_CSSZ_EPODANI_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_CSSZ_EPODANI_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.ArgParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_ARG_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_ARG_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.DataParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessFile: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_FILE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_FILE", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessClipboard: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_CLIPBOARD);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_CLIPBOARD", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessSearch: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_SEARCH);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_SEARCH", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessWebService: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_WEBSERVICE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_WEBSERVICE", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessExe: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_EXE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_EXE", lng));
                    }
                    break;
                }
                case LogFlag.DataProcessWinApi: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_DATA_PROCESS_WINAPI);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_DATA_PROCESS_WINAPI", lng));
                    }
                    break;
                }
                case LogFlag.SignInit: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_INIT);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_INIT", lng));
                    }
                    break;
                }
                case LogFlag.SignCertificate: {
                    // The certificate messages are written only when exactly one argument is
                    // given. Otherwise the flag adds nothing.
                    if (lParam.Length == 1) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE, lParam[0]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_CERTIFICATE", lng), lParam[0]));
                        }
                    }
                    break;
                }
                case LogFlag.SignCertificateNotify: {
                    if (lParam.Length == 1) {
                        if (param.LocalRes) {
                            // Certificate notices are passed red as their colour.
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE_NOTIFY, lParam[0]), System.Drawing.Color.Red);
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_CERTIFICATE_NOTIFY", lng), lParam[0]), System.Drawing.Color.Red);
                        }
                    }
                    break;
                }
                case LogFlag.SignCertificateInfo: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE_INFO);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_CERTIFICATE_INFO", lng));
                    }
                    break;
                }
                case LogFlag.SignIdList: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_ID_LIST);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_ID_LIST", lng));
                    }
                    break;
                }
                // Signing, prescription and e-poukaz downloads share the signing message texts.
                case LogFlag.SignDataDownload:
                case LogFlag.PrescriptionDataDownload:
                case LogFlag.EpoukazDataDownload: {
                    if (lParam.Length == 2) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_DATA_DOWNLOAD_FILE, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_DATA_DOWNLOAD_FILE", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_DATA_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_DATA_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                // Signature steps of all three signing-type paths share one pair of message texts.
                case LogFlag.SignSignature:
                case LogFlag.PrescriptionSignature:
                case LogFlag.EpoukazSignature: {
                    if (lParam.Length == 2) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_SIGNATURE_FILE, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_SIGNATURE_FILE", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_SIGNATURE);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_SIGNATURE", lng));
                        }
                    }
                    break;
                }
                case LogFlag.SignAlreadySigned: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_ALREADY_SIGNED, System.Drawing.Color.Orange);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_ALREADY_SIGNED", lng), System.Drawing.Color.Orange);
                    }
                    break;
                }
                case LogFlag.SignDataUpload:
                case LogFlag.PrescriptionDataUpload: {
                    if (lParam.Length == 2) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_DATA_UPLOAD_FILE, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_DATA_UPLOAD_FILE", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_DATA_UPLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_DATA_UPLOAD", lng));
                        }
                    }
                    break;
                }
                // A completed item in any signing-type path moves the progress bar by
                // current/total and passes the counted message green as its colour.
                case LogFlag.SignOk:
                case LogFlag.PrescriptionOk:
                case LogFlag.EpoukazOk: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_OK_FILE, lParam[0], lParam[1]), System.Drawing.Color.Green);
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_OK_FILE", lng), lParam[0], lParam[1]), System.Drawing.Color.Green);
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_OK);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_OK", lng));
                        }
                    }
                    break;
                }
                case LogFlag.SignOkAlready: {
                    if (lParam.Length == 2) {
                        UpdateProgressBar((int)((Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1])) * 100));
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_SIGN_OK_ALREADY_FILE, lParam[0], lParam[1]), System.Drawing.Color.Green);
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_OK_ALREADY_FILE", lng), lParam[0], lParam[1]), System.Drawing.Color.Green);
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_STATUS_SIGN_OK_ALREADY);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SIGN_OK_ALREADY", lng));
                        }
                    }
                    break;
                }
                case LogFlag.PaymentTerminalInit: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_INIT);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_INIT", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalConnect: {
                    // Both strings are looked up here, and the branch below looks the chosen one
                    // up again.
                    var resMsg = Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_CONNECT;
                    var xmlMsg = ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_CONNECT", lng);
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_CONNECT);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_CONNECT", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalDataPacket: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_DATA_PACKET);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_DATA_PACKET", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalSendData: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_SEND_DATA);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_SEND_DATA", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalDeviceId: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_DEVICE_ID);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_DEVICE_ID", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalRecvData: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_RECV_DATA);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_RECV_DATA", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalConfirmData: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_CONFIRM_DATA);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_CONFIRM_DATA", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalCompleted: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_COMPLETED);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_COMPLETED", lng));
                    }
                    break;
                }
                case LogFlag.PaymentTerminalError: {
                    if (lParam.Length == 1) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_ERROR, lParam[0]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_PAYMENT_TERMINAL_ERROR", lng), lParam[0]));
                        }
                    }
                    break;
                }
                case LogFlag.XmlVersionDownload: {
                    if (lParam.Length == 2) {
                        if (param.LocalRes) {
                            InsertTextToLog(string.Format(Properties.Resources.LOG_XML_VERSION_DOWNLOAD_SERVER, lParam[0], lParam[1]));
                        }
                        else {
                            InsertTextToLog(string.Format(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_VERSION_DOWNLOAD_SERVER", lng), lParam[0], lParam[1]));
                        }
                    }
                    else {
                        if (param.LocalRes) {
                            InsertTextToLog(Properties.Resources.LOG_XML_VERSION_DOWNLOAD);
                        }
                        else {
                            InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_VERSION_DOWNLOAD", lng));
                        }
                    }
                    break;
                }
                case LogFlag.XmlVersionParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_VERSION_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_VERSION_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.Authorize: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_AUTHORIZE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_AUTHORIZE", lng));
                    }
                    break;
                }
                // POS download and parse steps reuse the version-file message texts.
                case LogFlag.XmlposDownload: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_VERSION_DOWNLOAD);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_VERSION_DOWNLOAD", lng));
                    }
                    break;
                }
                case LogFlag.XmlposParse: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.LOG_XML_VERSION_PARSE);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_XML_VERSION_PARSE", lng));
                    }
                    break;
                }
                case LogFlag.PosSendDataStart: {
                    if (param.LocalRes) {
                        InsertTextToLog(Properties.Resources.POS_SENDING_STARTED);
                    }
                    else {
                        InsertTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "POS_SENDING_STARTED", lng));
                    }
                    break;
                }
                case LogFlag.None: {
                    break;
                }
                case LogFlag.Success: {
                    break;
                }
                case LogFlag.Error: {
                    break;
                }
                default:
                break;
            }
            Dispatcher.UIThread.Invoke(() => {
            });
        }
        catch ( Exception error ) {
            var msg = error.Message;
        }

    }

    /// <summary>
    /// Adds a new LogItem holding the text to the view model's log on the UI thread. The colour and
    /// font parameters are not used in building the item. If the DataContext is not a
    /// MainViewModel, nothing is added.
    /// </summary>
    internal void InsertTextToLog ( string text, System.Drawing.Color? foreColor = null, FontFamily customFont = null ) {
        try {
            Dispatcher.UIThread.Invoke(() => {
                var vm = DataContext as MainViewModel;
                vm?.Log.Items.Add(new LogItem { DisplayLeft = text });
            });
        }
        catch ( Exception error ) {
            var msg = error.Message;
        }

    }

    /// <summary>
    /// Writes a status into the right-end column of the newest log line. A status therefore belongs
    /// to whichever line was added last, so WriteLogItem must come before its WriteLogItemStatus.
    /// An empty log is left unchanged.
    /// </summary>
    internal void UpdateTextToLog ( string text ) {
        try {
            Dispatcher.UIThread.Invoke(() => {
                var vm = DataContext as MainViewModel;
                var last = vm?.Log.Items.LastOrDefault();
                if (last != null) last.DisplayRightEnd = text;
            });
        }
        catch ( Exception error ) {
            var msg = error.Message;
        }
    }

    /// <summary>
    /// Shorthand that writes the status in the current application language from param.AppLng.
    /// </summary>
    internal void WriteLogItemStatus ( LogFlag logFlg ) {
        try {
            WriteLogItemStatus(logFlg, param.AppLng);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Reads an item on the UI thread. An index out of range throws, and that is logged as fatal
    /// with null returned. An entry that is not a ListBoxItem also gives null.
    /// </summary>
    private ListBoxItem GetListViewItem ( ListBox lstview, int index ) {

        try {
            return Dispatcher.UIThread.Invoke(() => {
                return lstview.Items[index] as ListBoxItem;
            });
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return null;
        }
    }

    /// <summary>
    /// Sets the status of the newest log line from a resource or XML string. For Error, the window
    /// is first revealed if config had hidden it for the current service. Other flags are ignored.
    /// </summary>
    internal void WriteLogItemStatus ( LogFlag logFlg, string lng ) {

        try {
            switch (logFlg) {
                case LogFlag.Success: {
                    if (param.LocalRes) {
                        UpdateTextToLog(Properties.Resources.LOG_STATUS_SUCCESS);
                    }
                    else {
                        UpdateTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_SUCCESS", lng));
                    }
                    break;
                }
                case LogFlag.Error: {
                    RevealUiOnErrorIfSuppressed();
                    if (param.LocalRes) {
                        UpdateTextToLog(Properties.Resources.LOG_STATUS_ERROR);
                    }
                    else {
                        UpdateTextToLog(ExFunc.GetXmlLocalizedString(_xmlLng, "LOG_STATUS_ERROR", lng));
                    }
                    break;
                }
                case LogFlag.None: {
                    break;
                }
            }
        }
        catch ( Exception error ) {
            var msg = error.Message;
            var x = string.Empty;
        }
    }

    /// <summary>
    /// Chooses window visibility for the running service from config. Modes without a service key
    /// (for example Check, Test, ProcessRvg and ProcessCSSZePodani) leave the window as it is. A
    /// mapped service with its switch true is shown with a taskbar entry; otherwise the window is
    /// hidden.
    /// </summary>
    private void ApplyServiceUiVisibility () {
        if (isUnitTestContext) {
            return;
        }

        var serviceKey = GetUiServiceKey(param.ExecMode, _mainData.IsApiCore);
        if (serviceKey == null) {
            return;
        }

        if (IsUiAlwaysEnabled(serviceKey)) {
            SetWindowVisibility(this, showInTaskbar: true, showWindow: true);
            return;
        }

        SetWindowVisibility(this, showInTaskbar: false, showWindow: false);
    }

    /// <summary>
    /// Shows the window when an error happens in a service whose config switch hid it. If the
    /// switch already shows that service, or no service key applies, nothing changes.
    /// </summary>
    private void RevealUiOnErrorIfSuppressed () {
        if (isUnitTestContext) {
            return;
        }

        var serviceKey = GetUiServiceKey(param.ExecMode, _mainData.IsApiCore);
        if (serviceKey == null) {
            return;
        }

        if (IsUiAlwaysEnabled(serviceKey)) {
            return;
        }

        SetWindowVisibility(this, showInTaskbar: true, showWindow: true);
    }

    /// <summary>
    /// The change is posted to the UI thread, so it happens after the caller returns. Showing also
    /// restores a minimized window and activates it. Hiding only affects a visible window, and the
    /// taskbar flag is set either way.
    /// </summary>
    private static void SetWindowVisibility ( Window w, bool showInTaskbar, bool showWindow ) {
        Dispatcher.UIThread.Post(() => {
            w.ShowInTaskbar = showInTaskbar;
            if (showWindow) {
                if (!w.IsVisible) {
                    w.Show();
                } 
                if (w.WindowState == WindowState.Minimized) {
                    w.WindowState = WindowState.Normal;
                }
                w.Activate();
                return;
            }

            if (w.IsVisible) {
                w.Hide();
            }
        });
    }

    /// <summary>
    /// Maps a mode to the config name of its service. ProcessEpoukaz maps to "EpoukazNewService"
    /// for API-core requests and "EpoukazFunc" otherwise. Every other mode gives null.
    /// </summary>
    private static string? GetUiServiceKey ( ModeFlag mode, bool isApiCoreEpoukaz ) {
        return mode switch {
            ModeFlag.Terminal => "PaymentFunc",
            ModeFlag.ProcessPayment => "PaymentFunc",
            ModeFlag.ProcessSign => "SignFunc",
            ModeFlag.ProcessFiskalPro => "FiskalProFunc",
            ModeFlag.ProcessPrescription => "PrescriptionFunc",
            ModeFlag.ProcessEpoukaz => isApiCoreEpoukaz ? "EpoukazNewService" : "EpoukazFunc",
            _ => null
        };
    }

    /// <summary>
    /// Reads the boolean switch for the service under the UI prefix, for example
    /// "Local:Ui:Show:SignFunc".
    /// </summary>
    private static bool IsUiAlwaysEnabled ( string serviceKey ) {
        return AppConfig.Get<bool>($"{UiConfigPrefix}{serviceKey}");
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs the same mode dispatch that Init runs as its final step.
    /// </summary>
    private async Task MainForm_Shown ( object sender, EventArgs e ) {
        await ProcessApplicationStart();
    }
    #endregion

    #region Data Processing Methods

    /// <summary>
    /// Carries out each device action whose status bit is set, in a fixed order: write data file,
    /// copy to clipboard, search top text, search all text, call web service, start process, call
    /// the Windows API. Each action logs a line, writes a 1 or 0 to the log file, and records a
    /// status. A failed action does not stop the next one, so the result is true unless an
    /// exception occurs. An exception sets ErrorDataProcess.
    /// </summary>
    private async Task<bool> ProcessData ( DeviceProcessInfo pDevInfo ) {
        try {
            List<string> lstExePath = new List<string>();
            List<string> lstDataPath = new List<string>();
            // The executable and data-folder lists are built first, because the later actions,
            // such as RunProcess, read them.
            ExFunc.GetProcessExeList(ref pDevInfo, ref lstExePath);
            pDevInfo.ExePathList = lstExePath;
            ExFunc.GetDataPathList(ref pDevInfo, ref lstDataPath);
            pDevInfo.DataFolderList = lstDataPath;
            if (pDevInfo.CheckStatus((int)DeviceStatus.DataStore)) {
                WriteLogItem(LogFlag.DataProcessFile);
                if (IoFunc.WriteDataFile(ref pDevInfo)) {
                    IoFunc.WriteLogFile("WriteFile", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("WriteFile", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.DataClipboardCopy)) {
                WriteLogItem(LogFlag.DataProcessClipboard);
                if (IoFunc.CopyDataToClipboard(ref pDevInfo)) {
                    IoFunc.WriteLogFile("CopyToClipboard", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("CopyToClipboard", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.DataTopTextSearch)) {
                WriteLogItem(LogFlag.DataProcessSearch);
                if (IoFunc.Search(ref pDevInfo, true)) {
                    IoFunc.WriteLogFile("SearchTop", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("SearchTop", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.DataAllTextSearch)) {
                WriteLogItem(LogFlag.DataProcessSearch);
                if (IoFunc.Search(ref pDevInfo, false)) {
                    IoFunc.WriteLogFile("SearchAll", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("SearchAll", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.WebserviceCall)) {
                WriteLogItem(LogFlag.DataProcessWebService);
                if (await IoFunc.CallWebService(pDevInfo)) {
                    IoFunc.WriteLogFile("CallWebservice", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("CallWebservice", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.ExecuteProcess)) {
                WriteLogItem(LogFlag.DataProcessExe);
                if (RunProcess(ref pDevInfo)) {
                    IoFunc.WriteLogFile("RunProcess", "1");
                    IoFunc.WriteLogFile("EXE", pDevInfo.ExePath);
                    IoFunc.WriteLogFile("ARGS", pDevInfo.GetParametersList());
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("RunProcess", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            if (pDevInfo.CheckStatus((int)DeviceStatus.WindowsDllCall)) {
                WriteLogItem(LogFlag.DataProcessWinApi);
                if (IoFunc.CallWinApi(ref pDevInfo)) {
                    IoFunc.WriteLogFile("CallWinAPI", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else {
                    IoFunc.WriteLogFile("CallWinAPI", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }
            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// With application logging on, the window is shown first. The profile type picks the action:
    /// Sign and Contract both go to SignFunc.ProcessSign, CertificateInfo shows certificate
    /// details, and None does nothing and returns true. An exception sets ErrorDataProcess and
    /// marks the last log line as an error.
    /// </summary>
    private async Task<bool> ProcessSign ( SignProcessInfo signProcInfo ) {
        try {
            if (param.AppLog) {
                Dispatcher.UIThread.Invoke(() => {
                    WindowState = Avalonia.Controls.WindowState.Normal;
                    IsVisible = true;
                    ShowInTaskbar = true;
                });
            }
            switch (signProcInfo.Status) {
                case SignProfileType.None: {
                    break;
                }
                case SignProfileType.Sign: {
                    return await SignFunc.ProcessSign(signProcInfo);
                }
                case SignProfileType.CertificateInfo: {
                    return await SignFunc.ViewCertificateInfo(signProcInfo);
                }
                case SignProfileType.Contract: {
                    return await SignFunc.ProcessSign(signProcInfo);
                }
            }
            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Same dispatch as signing, for prescriptions: Sign processes, CertificateInfo shows
    /// certificate details, None returns true.
    /// </summary>
    private async Task<bool> ProcessPrescription ( PrescriptionProcessInfo prescriptionProcInfo ) {
        try {
            if (param.AppLog) {
                Dispatcher.UIThread.Invoke(() => {
                    WindowState = Avalonia.Controls.WindowState.Normal;
                    IsVisible = true;
                    ShowInTaskbar = true;
                });
            }
            switch (prescriptionProcInfo.Status) {
                case PrescriptionProfileType.None: {
                    break;
                }
                case PrescriptionProfileType.Sign: {
                    return await PrescriptionFunc.ProcessPrescription(prescriptionProcInfo);
                }
                case PrescriptionProfileType.CertificateInfo: {
                    return await PrescriptionFunc.ViewCertificateInfo(prescriptionProcInfo);
                }
            }
            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Same dispatch for the older e-poukaz route. API-core requests never reach this method.
    /// </summary>
    private async Task<bool> ProcessEpoukaz ( EpoukazProcessInfo epoukazProcInfo ) {
        try {
            if (param.AppLog) {
                Dispatcher.UIThread.Invoke(() => {
                    WindowState = Avalonia.Controls.WindowState.Normal;
                    IsVisible = true;
                    ShowInTaskbar = true;
                });
            }
            switch (epoukazProcInfo.Status) {
                case EpoukazProfileType.None: {
                    break;
                }
                case EpoukazProfileType.Sign: {
                    return await EpoukazFunc.ProcessEpoukaz(epoukazProcInfo);
                }
                case EpoukazProfileType.CertificateInfo: {
                    return await EpoukazFunc.ViewCertificateInfo(epoukazProcInfo);
                }
            }
            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Reports the "EXT_INIT" status to the server first. Only if that update succeeds is the
    /// payment work awaited through PaymentFunc.StartThread.
    /// </summary>
    private async Task<bool> ProcessPayment ( PaymentProcessInfo paymentProcInfo ) {
        try {
            if (param.AppLog) {
                Dispatcher.UIThread.Invoke(() => {
                    WindowState = Avalonia.Controls.WindowState.Normal;
                    IsVisible = true;
                    ShowInTaskbar = true;
                });
            }
            UpdatePaymentTerminalRequest request = new UpdatePaymentTerminalRequest();
            UpdatePaymentTerminalResponse response = new UpdatePaymentTerminalResponse();
            request.StatusCode = "EXT_INIT";

            if (!await NetFunc.UpdateRequest(paymentProcInfo, request, response)) {
                return false;
            }

            await PaymentFunc.StartThread(paymentProcInfo);

            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Same pattern as payment but with POS request types, and without showing the window when
    /// application logging is on.
    /// </summary>
    private async Task<bool> ProcessFiskalPro ( PosProcessInfo posProcessInfo ) {
        try {
            UpdatePosRequest updatePosRequest = new UpdatePosRequest();
            UpdatePosResponse updatePosResponse = new UpdatePosResponse();
            updatePosRequest.StatusCode = "EXT_INIT";
            if (!await NetFunc.UpdateRequest(posProcessInfo, updatePosRequest, updatePosResponse)) {
                return false;
            }

            await FiskalProFunc.StartThread(posProcessInfo);

            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Sends "EXT_INIT" tagged with the request id before doing anything. Only after that update
    /// succeeds does the profile type pick between processing and certificate display; None returns
    /// true.
    /// </summary>
    private async Task<bool> ProcessCSSZePodani ( CSSZePodaniProcessInfo csszepodaniProcInfo ) {
        try {
            if (param.AppLog) {
                Dispatcher.UIThread.Invoke(() => {
                    WindowState = Avalonia.Controls.WindowState.Normal;
                    IsVisible = true;
                    ShowInTaskbar = true;
                });
            }
            UpdateCSSZePodaniRequest request = new UpdateCSSZePodaniRequest();
            request.idRequest = csszepodaniProcInfo.Id;
            request.statusCode = "EXT_INIT";

            if (!await NetFunc.UpdateRequest(csszepodaniProcInfo, request)) {
                return false;
            }


            switch (csszepodaniProcInfo.Status) {
                case CSSZePodaniProfileType.None: {
                    break;
                }
                case CSSZePodaniProfileType.Sign: {
                    return await csszepodaniFunc.ProcessCSSZePodani(csszepodaniProcInfo);
                }
                case CSSZePodaniProfileType.CertificateInfo: {
                    return await csszepodaniFunc.ViewCertificateInfo(csszepodaniProcInfo);
                }
            }
            return true;
        }
        catch ( Exception error ) {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Starts the first executable in ExePathList. An empty list fails without trying. The local
    /// param holds the argument string, which UpdateParameters may rewrite for specific device
    /// types. If UpdateParameters returns false, the string keeps the value from GetParametersList.
    /// </summary>
    private bool RunProcess ( ref DeviceProcessInfo pDevInfo ) {
        try {
            if (!(pDevInfo.ExePathList.Count > 0)) {
                return false;
            }
            var param = pDevInfo.GetParametersList();
            ProcessStartInfo psi = new ProcessStartInfo();
            UpdateParameters(
                ref pDevInfo,
                ref param);
            psi.FileName = pDevInfo.ExePathList[0];
            psi.Arguments = param;
            Process.Start(psi);
            return true;
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Builds device-specific arguments. RVG_3SHAPE adds " -merge" to the parameter list.
    /// RVG_TRIDENT uses AllAttrs as it stands. RVG_QUICKVISION uses the first character of DataPath
    /// plus " /ALINK", so a DataPath of "D:\img" gives "D /ALINK", and an empty DataPath fails. Any
    /// other type uses the plain parameter list.
    /// </summary>
    private bool UpdateParameters ( ref DeviceProcessInfo pDevInfo, ref string pArgs ) {
        try {
            string strTemp;
            string type = pDevInfo.DeviceType;

            if (type == "RVG_3SHAPE") {
                pArgs = pDevInfo.GetParametersList() + " -merge";
            }
            else if (type == "RVG_TRIDENT") {
                pArgs = pDevInfo.AllAttrs;
            }
            else if (type == "RVG_QUICKVISION") {
                if (string.IsNullOrEmpty(pDevInfo.DataPath)) {
                    return false;
                }
                strTemp = pDevInfo.DataPath.Substring(0, 1);
                pArgs = strTemp + " /ALINK";
            }
            else {
                pArgs = pDevInfo.GetParametersList();
            }
            return true;
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }
    #endregion

    #region Helper and UI Methods
    /// <summary>
    /// Gives helpers the loaded language XML so they can look up localized strings.
    /// </summary>
    internal XmlData GetLanguageFile () {
        try {
            return _xmlLng;
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return null;
        }
    }

    /// <summary>
    /// Resets the bar to a 0 to 100 range with value 0. Each processing path calls this before its
    /// work.
    /// </summary>
    internal void InitProgressBar () {
        UpdateProgressBar(0, 100, 0);
    }

    /// <summary>
    /// Sets the range on the UI thread first, then the value, so the value is set against the new
    /// range.
    /// </summary>
    internal void UpdateProgressBar ( int iMin, int iMax, int iVal ) {
        try {
            Dispatcher.UIThread.Invoke(() => {
                _pbMain.Minimum = iMin;
                _pbMain.Maximum = iMax;
            });
            UpdateProgressBar(iVal);
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// The bar is set to the value and then, when the value is above 0, one below it. For 50 it
    /// ends at 49; for 0 it stays at 0. A redraw is then requested.
    /// </summary>
    internal void UpdateProgressBar ( int iVal ) {
        try {
            Dispatcher.UIThread.Invoke(() => {
                _pbMain.Value = iVal;
                if (iVal > 0) {
                    _pbMain.Value = iVal - 1;
                }

                _pbMain.InvalidateVisual();
            });

        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }
    /// <summary>
    /// Calls the dialog directly, without the dispatcher used elsewhere. Exceptions are only
    /// logged.
    /// </summary>
    internal void StartInfoDlg () {
        try {
            Dlg.Show();
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    internal void CloseInfoDlg () {
        try {
            Dlg.Close();
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }


    /// <summary>
    /// Puts the text in the dialog's document label. A failure is logged and ignored.
    /// </summary>
    internal void SetInfoDlgText ( string strText ) {

        try {
            Dlg.LblDocument.Content = strText;
        }
        catch ( Exception error ) {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Returns by reference the XML holder for a file type. Rvg and Sign both give the shared
    /// settings holder, Language gives _xmlLng, and Version gives _xmlVer. Prescription, Epoukaz,
    /// Payment and any other value leave it null and return false.
    /// </summary>
    internal bool GetXmlObject ( XmlFile xmlFile, ref XmlData xmlData ) {
        try {
            xmlData = null;

            switch (xmlFile) {
                case XmlFile.Rvg: {
                    xmlData = _xmlSet;
                    break;
                }
                case XmlFile.Sign: {
                    xmlData = _xmlSet;
                    break;
                }
                case XmlFile.Prescription: {
                    break;
                }
                case XmlFile.Epoukaz: {
                    break;
                }
                case XmlFile.Payment: {
                    break;
                }
                case XmlFile.Language: {
                    xmlData = _xmlLng;
                    break;
                }
                case XmlFile.Version: {
                    xmlData = _xmlVer;
                    break;
                }
            }
            return (xmlData != null);
        }
        catch ( Exception error ) {
            logger.Fatal(error);
            return false;
        }
    }

    #endregion

    #region Delegates
    /// <summary>
    /// Delegate types whose parameters mirror ExitPrg, InsertTextToLog, a list-item text update and
    /// GetListViewItem.
    /// </summary>
    private delegate void ExitPrgCallback ( bool bErrorInitExit, ModeFlag mFlg, bool checkStatus, string lng, object data = null );

    private delegate void SetDataCallback ( string text, System.Drawing.Color? foreColor, FontFamily font );

    private delegate void UpdateDataCallback ( ListBoxItem item, string text );

    private delegate ListBox GetItem ( ListBox lstview, int index );
    #endregion
}
