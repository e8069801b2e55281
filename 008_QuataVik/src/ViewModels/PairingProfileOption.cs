/*
 * Holds one profile folder's pairing, legacy pairing and profile settings together, and shows only
 * its display name wherever it is turned into text.
 */
using System;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

/// <summary>One human-visible profile folder.</summary>
public sealed record PairingProfileOption(
    Guid ProfileId,
    string DisplayName,
    string FolderPath,
    ExternalDataPairingSettings Pairing,
    ExternalDataLegacyPairingSettings LegacyPairing,
    ExternalDataProfileSettings Profile)
{
    public override string ToString()
    {
        return DisplayName;
    }
}
