/*
 * Argument vocabulary for the custom URI protocol and for the orchestration command line, plus
 * Win32 message and show-window values. Protocol commands are tokens that follow UriPrefix.
 * Orchestration arguments are double-dash switches.
 */
namespace QuataVik.Services.Constants;

/// <summary>
/// Tokens for the torterex: protocol URI and its commands.
/// </summary>
internal static class ProtocolArgumentConstants
{
    internal const int ArgLength = 2;
    /// <summary>
    /// v2data= prefixes a data payload argument.
    /// </summary>
    internal const string ArgV2DataPrefix = "v2data=";
    /// <summary>
    /// URIs can carry a space either raw or escaped as %20, so both forms are defined as splitters.
    /// </summary>
    internal const string SplitterRaw = " ";
    internal const string SplitterEscaped = "%20";
    internal const string UriPrefix = "torterex:";
    internal const string UriInit = "init";
    internal const string UriTest = "test";
    internal const string UriCheck = "check";
    internal const string UriTerminal = "terminal";
    internal const string UriRvg = "rvg";
    internal const string UriSign = "sign";
    internal const string UriPrescription = "prescription";
    internal const string UriPrescriptionNew = "ereceptnew";
    internal const string UriEpoukaz = "epoukaz";
    internal const string UriGetCurrentConfiguration = "getcurrentconfiguration";
    internal const string UriGetPairingPreview = "getpairingpreview";
    internal const string UriGetWatcherStatus = "getwatcherstatus";
    internal const string UriProbeFile = "probefile";
    internal const string UriRunDryRun = "rundryrun";
    internal const string UriAgentSetup = "agentsetup";
    internal const string UriDiagnostics = "diagnostics";
    internal const string UriS3Setup = "s3setup";
    internal const string UriPayment = "payment";
    internal const string UriPos = "pos";
    internal const string UriCsszEpodani = "epodani";
}

internal static class OrchestrationArgumentConstants
{
    /// <summary>
    /// Switches for the orchestration command line; await-restart is the only command value defined
    /// here.
    /// </summary>
    internal const string ArgDaemon = "--daemon";
    internal const string ArgCommand = "--orchestration-command";
    internal const string ArgPipe = "--orchestration-pipe";
    internal const string ArgParentPid = "--orchestration-parent-pid";
    internal const string ArgUiAutoAckCheckResult = "--ui-auto-ack-check-result";
    internal const string CommandAwaitRestart = "await-restart";
}

internal static class LegacyWinApiConstants
{
    /// <summary>
    /// 0xC matches the Win32 WM_SETTEXT message; 3 and 5 match the ShowWindow maximize and show
    /// commands.
    /// </summary>
    internal const int WmSetText = 0xC;
    internal const int ShowWindowMaximized = 3;
    internal const int ShowWindow = 5;
}
