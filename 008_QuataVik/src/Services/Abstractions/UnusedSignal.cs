namespace QuataVik.Services.Abstractions
{
    /// <summary>
    /// Workflow-level signal the detection engine observed but
    /// could not derive a meaningful SomatomXA <c>--import-data</c>
    /// entry from. Surfaced via
    /// <see cref="PairingAutoDetectResult.UnusedSignals" /> so the UI
    /// can show the user "we noticed X but could not map it to a
    /// type — here's why".
    /// </summary>
    /// <param name="Signal">
    /// Short identifier of the signal, e.g. <c>HEADER_LOCATIONS</c>,
    /// <c>SHARED_FOLDER</c>, or a synthesised folder path.
    /// </param>
    /// <param name="Reason">
    /// Human-readable explanation of why the signal wasn't turned
    /// into a file type entry.
    /// </param>
    /// <param name="FilesDetected">
    /// Number of files matched by this signal — useful for
    /// "N files found but …" diagnostics.
    /// </param>
    public sealed record UnusedSignal(
        string Signal,
        string Reason,
        int FilesDetected);
}
