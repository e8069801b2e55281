/*
 * Holds string constants for polling commands: four command type names, a matching Complete
 * endpoint path for each, and the names of the payload properties.
 */
namespace QuataVik.Services.Startup;

internal static class PropojkaPollingCommands
{
    internal const string CommandTypeGetPairingPreview = "GetPairingPreview";
    internal const string CommandTypeGetWatcherStatus = "GetWatcherStatus";
    internal const string CommandTypeProbeFile = "ProbeFile";
    internal const string CommandTypeRunDryRun = "RunDryRun";
    /// <summary>
    /// These endpoint paths match the four command types above one to one by name, so a new command
    /// type has no endpoint until one is added here.
    /// </summary>
    internal const string CompleteGetPairingPreviewEndpoint = "Propojka/PropojkaRequest/CompleteGetPairingPreview";
    internal const string CompleteGetWatcherStatusEndpoint = "Propojka/PropojkaRequest/CompleteGetWatcherStatus";
    internal const string CompleteProbeFileEndpoint = "Propojka/PropojkaRequest/CompleteProbeFile";
    internal const string CompleteRunDryRunEndpoint = "Propojka/PropojkaRequest/CompleteRunDryRun";
    /// <summary>
    /// These are plain string constants, so renaming one changes the property name used by every
    /// caller that references it.
    /// </summary>
    internal const string PreviewPayloadProperty = "Preview";
    internal const string StatusPayloadProperty = "Status";
    internal const string EnvelopePayloadProperty = "Envelope";
    internal const string ResultPayloadProperty = "Result";
}
