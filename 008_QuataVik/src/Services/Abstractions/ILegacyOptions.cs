namespace QuataVik.Services.Abstractions;

/// <summary>
/// Neutral startup options contract for legacy-compatible runtime code.
/// Keeps global command-line mutation hidden behind a single runtime surface.
/// </summary>
internal interface ILegacyOptions
{
    /// <summary>
    /// Startup options read from the command line; only the device id and public certificate can be
    /// set after startup.
    /// </summary>
    bool PerfLogTiming { get; }
    bool UseLocalApiCore { get; }
    bool UseLocalJsAuth { get; }
    string OverrideArguments { get; }
    void SetDeviceId(Guid deviceId);
    void SetPublicCert(string publicCert);
}
