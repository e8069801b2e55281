/*
 * Holds immutable evidence gathered for each setup step, built around an S3SetupSnapshot.
 * FromAssessment creates it with only the snapshot and an optional live daemon status, and the
 * remaining fields are filled through init. EffectiveDaemonHealth picks between the live status
 * and the snapshot's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuataVik.Services.S3;

namespace QuataVik.Services.Setup;

/// <summary>
/// Observable evidence about each setup step.
/// </summary>
public sealed record PropojkaSetupEvidence
{
    public required S3SetupSnapshot Assessment { get; init; }
    /// <summary>Surfaced status from the running daemon/service process.</summary>
    public string? DaemonRealtimeHealth { get; init; }
    public PropojkaSetupStepId? RunningStep { get; init; }

    public string? DeviceProfileName { get; init; }
    public Guid? DeviceProfileId { get; init; }
    public int DeviceProfilesFound { get; init; }
    public string? DeviceProfileCompany { get; init; }
    public string? DeviceProfileError { get; init; }
    public string? SignInError { get; init; }

    public string? DataFolderPath { get; init; }
    public bool DataFolderExists { get; init; }
    public bool DataFolderReadable { get; init; }
    public int DataFolderFileCount { get; init; }
    public string? DataFolderError { get; init; }

    public bool StorageConnected { get; init; }
    public string? StorageError { get; init; }
    public int? PairingPolicyVersion { get; init; }
    public string? PairingPolicyError { get; init; }

    public bool ExtractionConfigured { get; init; }
    /// <summary>
    /// Defaults to an empty array, so the list can be enumerated when no value is supplied.
    /// </summary>
    public IReadOnlyList<string> ExtractionFamilies { get; init; } = Array.Empty<string>();
    public bool ExtractionWritesObject { get; init; }
    public string? ExtractionError { get; init; }

    public string? WatcherFolder { get; init; }
    public string? WatcherError { get; init; }

    public string? ProofError { get; init; }

    /// <summary>
    /// A blank live status counts as absent: " " falls back to Assessment.DaemonRealtimeHealth,
    /// while a non-blank live value replaces the snapshot's.
    /// </summary>
    public string? EffectiveDaemonHealth =>
        string.IsNullOrWhiteSpace(DaemonRealtimeHealth)
            ? Assessment.DaemonRealtimeHealth
            : DaemonRealtimeHealth;

    /// <summary>
    /// All other fields keep their defaults: null, false, zero or the empty family list.
    /// </summary>
    public static PropojkaSetupEvidence FromAssessment(
        S3SetupSnapshot assessment,
        string? daemonRealtimeHealth = null) => new()
    {
        Assessment = assessment,
        DaemonRealtimeHealth = daemonRealtimeHealth,
    };
}
