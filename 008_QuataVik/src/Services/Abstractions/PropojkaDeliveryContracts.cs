using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Services.Abstractions;

public sealed record PropojkaAbortCommand(
    string AbortReasonCode,
    string Message);

/// <summary>
/// Record equality also compares the AbortAsync delegate, so handles match only when both RequestId
/// and delegate are equal.
/// </summary>
public sealed record ActivePropojkaRequest(
    Guid RequestId,
    Func<PropojkaAbortCommand, CancellationToken, Task<bool>> AbortAsync);

public sealed record LocalSettings(
    bool UseLocalApiCore,
    bool UseLocalJsAuth,
    bool PerfLogTiming,
    bool SkipUpdate,
    string OverrideArguments,
    int UpdateIntervalMinutes,
    bool RunAsDaemon);

public sealed record DeviceSettings(
    string DeviceId,
    string PublicCert);
