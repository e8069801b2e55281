namespace QuataVik.Services.Setup;

/// <summary>The S3 setup as read at one moment, the input of <see cref="S3SetupAssessment"/>.</summary>
public sealed record S3SetupSnapshot(
    bool SessionAuthenticated,
    string? ApiCoreUrl,
    bool DaemonSlotPresent,
    bool S3SlotPresent,
    string? Bucket,
    string? DaemonRealtimeHealth,
    bool PairingDryRunConfirmed);
