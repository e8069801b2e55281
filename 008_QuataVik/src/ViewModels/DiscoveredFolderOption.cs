using QuataVik.Services.Abstractions;
using System.Linq;

namespace QuataVik.ViewModels;

/// <summary>One discovered local-folder offer shown as a clickable chip in the Import tab —
/// a thin view-model over a detection <see cref="RvgDataFolderCandidate"/> plus an optional
/// plain-language <see cref="ContentType"/> tag and an optional <see cref="StoreLabel"/>
/// bucket. Display name and the popup-detail string are derived from the candidate.
/// </summary>
public sealed record DiscoveredFolderOption(
    RvgDataFolderCandidate Candidate,
    string? ContentType = null,
    double ContentConfidence = 0.0,
    string? StoreLabel = null)
{
    /// <summary>Root path of the detected folder.</summary>
    public string Path => Candidate.Path;

    /// <summary><c>true</c> when a plain-language content tag is attached to this folder.</summary>
    public bool HasContentType => ContentType != null;

    /// <summary><c>true</c> when this folder carries a store-label bucket.</summary>
    public bool HasStoreLabel => StoreLabel != null;

    /// <summary>Short line shown on the import chip — content tag first, then the detector's
    /// vendor guess, then the store-label bucket when present, plus a strength tag so
    /// partial matches read as hints rather than confirmations.</summary>
    public string Summary
    {
        get
        {
            // Order of insertion is display order: content tag, then vendor, then bucket.
            var parts = new System.Collections.Generic.List<string>();
            // ContentType, the detector's VendorName and the store-label bucket may repeat
            // one another, so a duplicate (case-insensitive) is suppressed and the earlier
            // part wins.
            if (ContentType != null) parts.Add(ContentType);
            // VendorName is added only when it differs, ignoring case, from the content tag, so a
            // tag of "Dentrix" and a vendor of "DENTRIX" give one part, and the tag's spelling is
            // the one shown.
            if (!parts.Contains(Candidate.VendorName, System.StringComparer.OrdinalIgnoreCase))
                parts.Add(Candidate.VendorName);
            // The store label is checked against both earlier parts, so it can be dropped even
            // when ContentType is null.
            if (StoreLabel != null && !parts.Contains(StoreLabel, System.StringComparer.OrdinalIgnoreCase))
                parts.Add(StoreLabel);
            // With no content tag or store label the summary is just the vendor name plus the
            // strength tag, for example "Acme (partial match)".
            return string.Join(" · ", parts)
                + (Candidate.IsExactMatch ? " (matched)" : " (partial match)");
        }
    }

    /// <summary>Longer detail shown in the chip's tooltip: full path plus the candidate's
    /// evidence strings plus, when present, the store-label bucket.</summary>
    public string Detail
        => Candidate.Path + "  ·  "
           + string.Join("; ", Candidate.Evidence)
           + (StoreLabel == null ? string.Empty : "  ·  store by shape: " + StoreLabel);
}
