namespace QuataVik.Services.Abstractions;

/// <summary>What to start through <see cref="IProcessRunner"/>: a program or document, its arguments and folder.</summary>
public sealed record ProcessStartRequest(
    string FileName,
    string? Arguments = null,
    string? WorkingDirectory = null,
    bool RunAsAdministrator = false);

/// <summary>How a start through <see cref="IProcessRunner"/> ended, and why it failed.</summary>
public sealed record ProcessStartResult(
    bool Started,
    ProcessStartFailureKind FailureKind,
    int? NativeErrorCode,
    string? Detail)
{
    public bool RequiresElevation => FailureKind == ProcessStartFailureKind.RequiresElevation;
}
