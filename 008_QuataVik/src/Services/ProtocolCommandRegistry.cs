using QuataVik.Legacy;
using QuataVik.Services.Constants;

namespace QuataVik.Services;

/// <summary>
/// The commands a "torterex:" link names ("torterex:sign …", "torterex://check") and the mode each
/// runs in.
/// </summary>
internal static class ProtocolCommandRegistry
{
    private static readonly IReadOnlyDictionary<string, ModeFlag> Modes = new Dictionary<string, ModeFlag>(StringComparer.OrdinalIgnoreCase)
    {
        [ProtocolArgumentConstants.UriInit] = ModeFlag.Init,
        [ProtocolArgumentConstants.UriTest] = ModeFlag.Test,
        [ProtocolArgumentConstants.UriCheck] = ModeFlag.Check,
        [ProtocolArgumentConstants.UriTerminal] = ModeFlag.Terminal,
        [ProtocolArgumentConstants.UriRvg] = ModeFlag.ProcessRvg,
        [ProtocolArgumentConstants.UriSign] = ModeFlag.ProcessSign,
        [ProtocolArgumentConstants.UriPrescription] = ModeFlag.ProcessPrescription,
        [ProtocolArgumentConstants.UriPrescriptionNew] = ModeFlag.ProcessPrescriptionNew,
        [ProtocolArgumentConstants.UriEpoukaz] = ModeFlag.ProcessEpoukaz,
        [ProtocolArgumentConstants.UriGetCurrentConfiguration] = ModeFlag.ProcessGetCurrentConfiguration,
        [ProtocolArgumentConstants.UriGetPairingPreview] = ModeFlag.ProcessGetPairingPreview,
        [ProtocolArgumentConstants.UriGetWatcherStatus] = ModeFlag.ProcessGetWatcherStatus,
        [ProtocolArgumentConstants.UriProbeFile] = ModeFlag.ProcessProbeFile,
        [ProtocolArgumentConstants.UriRunDryRun] = ModeFlag.ProcessRunDryRun,
        [ProtocolArgumentConstants.UriAgentSetup] = ModeFlag.ProcessAgentSetup,
        [ProtocolArgumentConstants.UriS3Setup] = ModeFlag.ProcessS3Setup,
        [ProtocolArgumentConstants.UriPayment] = ModeFlag.ProcessPayment,
        [ProtocolArgumentConstants.UriPos] = ModeFlag.ProcessFiskalPro,
        [ProtocolArgumentConstants.UriCsszEpodani] = ModeFlag.ProcessCSSZePodani,
    };

    /// <summary>The mode of a command name ("sign", "check", …); false for an unknown name.</summary>
    internal static bool TryMapMode(string? command, out ModeFlag mode)
    {
        mode = ModeFlag.Disabled;
        return !string.IsNullOrWhiteSpace(command) && Modes.TryGetValue(command.Trim(), out mode);
    }

    /// <summary>The mode of the command a link names; false when it names none or an unknown one.</summary>
    internal static bool TryGetModeFromUri(string? uri, out ModeFlag mode)
        => TryMapMode(CommandOf(uri), out mode);

    internal static bool IsDiagnosticsUri(string? uri)
        => string.Equals(CommandOf(uri), ProtocolArgumentConstants.UriDiagnostics, StringComparison.OrdinalIgnoreCase);

    internal static bool IsCheckOrTestUri(string? uri)
        => TryGetModeFromUri(uri, out var mode) && mode is ModeFlag.Check or ModeFlag.Test;

    /// <summary>The command name of a "torterex:" link, lower-cased; null for any other text.</summary>
    internal static string? CommandOf(string? uri)
    {
        if (string.IsNullOrWhiteSpace(uri))
        {
            return null;
        }

        var text = uri.Trim();
        if (!text.StartsWith(ProtocolArgumentConstants.UriPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        text = text[ProtocolArgumentConstants.UriPrefix.Length..].TrimStart('/');
        var end = text.IndexOfAny([' ', '%', '/', '?', '&', '#']);
        var command = (end < 0 ? text : text[..end]).Trim();
        return command.Length == 0 ? null : command.ToLowerInvariant();
    }
}
