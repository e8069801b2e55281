using System;
using QuataVik;
using QuataVik.Services;

namespace QuataVik.Services.Constants;

/// <summary>
/// Constants for extern assembly.
/// </summary>
internal static class LegacyExConstants
{
    /// <summary>
    /// Char to delimit process path parameters split.
    /// </summary>
    internal const char ProcessPathSplitter = '|';

    /// <summary>
    /// Sidexis computer name wildcard parameter.
    /// </summary>
    internal static readonly byte[] SidexisComputerNameWildcard = { 0, 42, 0 };

    /// <summary>
    /// Sidexis mailslot end characters [CR+LF].
    /// </summary>
    internal static readonly byte[] SidexisMailslotEndChars = { 13, 10 };
} // LegacyExConstants
