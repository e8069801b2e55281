/*
 * Immutable data shapes: a vendor descriptor with probe lists keyed by platform, a candidate
 * folder with its evidence lines, a result grouping candidates and warnings under one platform
 * key, and a class of fixed integer caps.
 */
using System.Collections.Generic;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// The last two parameters are optional: UsesServerDatabase defaults to false and
/// ServerConfigRelativePath to null.
/// </summary>
public sealed record RvgVendorDescriptor(
    string Id,
    string DisplayName,
    IReadOnlyList<string> ApplicationFolderTemplates,
    IReadOnlyList<RvgDataMarker> DataMarkers,
    IReadOnlyDictionary<string, IReadOnlyList<RvgLocationProbe>> ProbesByPlatform,
    string DataFormatNotes,
    IReadOnlyList<string> Notes,
    bool UsesServerDatabase = false,
    string? ServerConfigRelativePath = null);

/// <summary>
/// Record equality compares Evidence by reference, so candidates with equal but separate lists are
/// unequal.
/// </summary>
public sealed record RvgDataFolderCandidate(
    string VendorId,
    string VendorName,
    string Path,
    bool IsExactMatch,
    IReadOnlyList<string> Evidence,
    string DataFormatNotes);

public sealed record RvgDataFolderDiscoveryResult(
    string PlatformKey,
    IReadOnlyList<RvgDataFolderCandidate> Candidates,
    IReadOnlyList<string> Warnings);

/// <summary>
/// These are compile-time constants, inlined into code that uses them, so a changed value needs
/// that code rebuilt.
/// </summary>
public sealed class RvgDiscoveryLimits
{

    public const int MaxProbePathsPerVendor = 16;

    public const int MaxContentSweepRoots = 4;

    public const int MaxSearchDepthBelowSearchRoot = 4;

    public const int MaxSearchFoldersExaminedPerProbe = 2048;

    public const int MaxSubfolderLevelsBelowCandidate = 2;

    public const int MaxFoldersExaminedPerCandidate = 64;

    public const int MaxCandidatesPerVendor = 8;

    public const int MaxEvidenceEntries = 16;

    public const int MaxDirectoryEntriesRead = 4096;
}
