using System;
using System.Linq;

namespace QuataVik.Services.Update;

/// <summary>
/// Canonical update-lane vocabulary shared by feed resolution, manifest validation, and feed probe.
/// The backend host name is not a lane name.
/// </summary>
internal static class UpdateLane
{
    internal const string Dev = "dev";
    internal const string Dbg = "dbg";
    internal const string Preprod = "preprod";
    internal const string Prod = "prod";
    internal const string Custom = "custom";

    /// <summary>Profile normalization accepts legacy aliases.</summary>
    internal static string NormalizeProfile(string? value, string defaultProfile = Dev)
    {
        // Matching is case-insensitive and ignores surrounding whitespace; "apicore" is a legacy
        // alias for dev.
        var normalized = (value ?? string.Empty).Trim().ToLowerInvariant();
        return normalized switch
        {
            Dev => Dev,
            Dbg => Dbg,
            Preprod => Preprod,
            Prod => Prod,
            Custom => Custom,
            "apicore" => Dev,
            _ => defaultProfile
        };
    }

    /// <summary>Lane normalization without profile aliases or the custom profile.</summary>
    internal static string? NormalizeLane(string? value)
        => (value ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            Dev => Dev,
            Dbg => Dbg,
            Preprod => Preprod,
            Prod => Prod,
            _ => null
        };

    internal static string? InferLaneFromUrl(string url, string? legacyDevRootHost = null)
    {
        if (string.IsNullOrWhiteSpace(url))
            return null;

        if (Uri.TryCreate(url, UriKind.Absolute, out var parsed))
        {
            var path = (parsed.AbsolutePath ?? string.Empty).Trim('/');
            var head = path.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .FirstOrDefault() ?? string.Empty;
            // Prefix match: a segment such as "development" also maps to dev.
            var pathLane = NormalizeLaneToken(head);
            if (!string.IsNullOrWhiteSpace(pathLane))
                return pathLane;
        }

        if (!string.IsNullOrWhiteSpace(legacyDevRootHost) &&
            Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            var host = uri.Host.ToLowerInvariant();
            var absolutePath = uri.AbsolutePath.ToLowerInvariant();
            // The legacy dev host counts only with an empty or root path.
            if (string.Equals(host, legacyDevRootHost, StringComparison.Ordinal) &&
                (string.IsNullOrEmpty(absolutePath) || absolutePath == "/"))
            {
                // Legacy root path is the dev lane.
                return Dev;
            }
        }

        var lower = url.ToLowerInvariant();
        // Preprod is tested before prod because "/preprod/" does not contain "/prod/", but the osx
        // variants keep the same order for clarity.
        if (lower.Contains("/preprod-osx-", StringComparison.Ordinal)) return Preprod;
        if (lower.Contains("/prod-osx-", StringComparison.Ordinal)) return Prod;
        if (lower.Contains("/dbg-osx-", StringComparison.Ordinal)) return Dbg;
        if (lower.Contains("/dev-osx-", StringComparison.Ordinal)) return Dev;
        if (lower.Contains("/preprod/", StringComparison.Ordinal)) return Preprod;
        if (lower.Contains("/prod/", StringComparison.Ordinal)) return Prod;
        if (lower.Contains("/dbg/", StringComparison.Ordinal)) return Dbg;
        if (lower.Contains("/dev/", StringComparison.Ordinal)) return Dev;

        return null;
    }

    /// <summary>
    /// Extract the lane token from a Velopack SemVer build label, e.g. <c>1.4.1-dev.abc123</c> → <c>dev</c>.
    /// Returns <see cref="Prod"/> for a clean SemVer with no prerelease tag.
    /// Returns null when the version cannot be parsed or uses an unrecognized lane token.
    /// </summary>
    internal static string? ParseLaneFromVersion(string? version)
    {
        if (string.IsNullOrWhiteSpace(version))
            return null;

        // Example: "1.4.1-dev.abc+meta" keeps "1.4.1-dev.abc", then label "dev".
        var main = version.Split('+', 2, StringSplitOptions.None)[0]; // strip build metadata
        var prereleaseStart = main.IndexOf('-', StringComparison.Ordinal);

        if (prereleaseStart < 0)
            return Prod; // clean SemVer, no prerelease → prod

        if (prereleaseStart == main.Length - 1)
            return null; // trailing hyphen — unparseable

        var prerelease = main[(prereleaseStart + 1)..].Trim();
        if (string.IsNullOrWhiteSpace(prerelease))
            return null;

        var labelEnd = prerelease.IndexOf('.', StringComparison.Ordinal);
        var rawLabel = (labelEnd >= 0 ? prerelease[..labelEnd] : prerelease).Trim().ToLowerInvariant();

        // Strip trailing build digits: "dev3" → "dev"
        foreach (var lane in new[] { Dev, Dbg, Preprod, Prod })
        {
            // Prefix matching means "dev3" gives dev and "production" gives prod; dev is checked
            // first, so a label starting with "dev" never reaches later lanes.
            if (rawLabel is var l && (l == lane || l.StartsWith(lane, StringComparison.Ordinal)))
                return lane;
        }

        return null;
    }

    /// <summary>
    /// Returns true when both lanes are known and differ.
    /// </summary>
    internal static bool IsLaneSwitch(string? selectedLane, string? currentLane)
    {
        if (string.IsNullOrWhiteSpace(selectedLane) || string.IsNullOrWhiteSpace(currentLane))
            return false;

        return !string.Equals(selectedLane, currentLane, StringComparison.Ordinal);
    }

    /// <summary>Alias of <see cref="IsLaneSwitch"/> that keeps the intent explicit.</summary>
    internal static bool ShouldAllowDowngradeForLaneSwitch(string? selectedLane, string? currentLane)
        => IsLaneSwitch(selectedLane, currentLane);

    /// <summary>
    /// Accept only releases belonging to the exact selected lane.
    /// </summary>
    internal static bool IsTargetLaneCompatible(string? selectedLane, string? targetLane)
    {
        // With no selected lane, every target is accepted; an unknown target lane is rejected
        // otherwise.
        if (string.IsNullOrWhiteSpace(selectedLane))
            return true;

        if (string.IsNullOrWhiteSpace(targetLane))
            return false;

        return string.Equals(selectedLane, targetLane, StringComparison.Ordinal);
    }

    /// <summary>Maps a path segment to the lane it starts with (<c>dev2</c> → <c>dev</c>).</summary>
    internal static string? NormalizeLaneToken(string? token)
    {
        if (string.IsNullOrWhiteSpace(token))
            return null;

        var segment = token.Trim().Trim('/').ToLowerInvariant();
        // Dev and dbg share no prefix, and preprod is tested before prod, so each token maps to
        // one lane.
        if (segment.StartsWith(Dev, StringComparison.Ordinal))
            return Dev;
        if (segment.StartsWith(Dbg, StringComparison.Ordinal))
            return Dbg;
        if (segment.StartsWith(Preprod, StringComparison.Ordinal))
            return Preprod;
        if (segment.StartsWith(Prod, StringComparison.Ordinal))
            return Prod;

        return null;
    }
}
