namespace QuataVik.Services.Abstractions
{
    using System.Collections.Generic;

    /// <summary>
    /// Combined result returned by
    /// <see cref="IPairingDetectionService.AutoDetect" />.
    /// The ViewModel binds <see cref="Selection" /> into the form,
    /// displays <see cref="ProposedDataTypeJson" /> in the preview, and
    /// loads every rule into the DataTypes list (replacing whatever the
    /// user has so far).
    /// </summary>
    /// <param name="FilesScanned">
    /// Number of files walked during detection.
    /// </param>
    /// <param name="DetectedTypes">
    /// One row per distinct file (extension / name + parent folder)
    /// seen during the scan. Used by the diagnostic panel.
    /// </param>
    /// <param name="Selection">
    /// The form-ready <see cref="ProposedFileSelection" /> the
    /// orchestrator derived.
    /// </param>
    /// <param name="ProposedDataTypeJson">
    /// The assembled <c>--import-data</c> JSON the user can preview
    /// or save to disk verbatim.
    /// </param>
    /// <param name="Rules">
    /// Same rules the JSON references, surfaced as a typed list so
    /// the ViewModel can populate its <c>DataTypes</c>
    /// observable directly.
    /// </param>
    /// <param name="UnusedSignals">
    /// Workflow-level signals the assembler could not consume (e.g.
    /// multiple HEADER_LOCATIONs in one folder).
    /// </param>
    /// <param name="Warnings">
    /// Free-form warnings the orchestrator collected across phases
    /// (I/O failures, cache invalidations, ambiguous matches).
    /// </param>
    public sealed record PairingAutoDetectResult(
        int FilesScanned,
        IReadOnlyList<DetectedFileType> DetectedTypes,
        ProposedFileSelection Selection,
        string ProposedDataTypeJson,
        IReadOnlyList<ProposedPairingRule> Rules,
        IReadOnlyList<UnusedSignal> UnusedSignals,
        IReadOnlyList<string> Warnings);
}
