/*
 * Keeps a code page per async flow for sidecar metadata and resolves code pages to Encoding
 * objects. Use sets it and returns a scope that restores the earlier value when disposed, so
 * nested scopes should be disposed innermost first.
 */
using System;
using System.Text;
using System.Threading;

namespace QuataVik.Services;

/// <summary>
/// Ambient code page for sidecar metadata extractors, scoped to the current async flow.
/// Defaults to Windows-1250.
/// </summary>
internal static class MetadataTextEncoding
{
    private static readonly AsyncLocal<int?> CurrentCodePage = new();

    public static int Current => CurrentCodePage.Value ?? 1250;

    public static IDisposable Use(int codePage)
    {
        var previous = CurrentCodePage.Value;
        CurrentCodePage.Value = codePage;
        return new Scope(previous);
    }

    private sealed class Scope(int? previous) : IDisposable
    {
        /// <summary>
        /// Restores the earlier value, null included, so Current falls back to 1250 once the
        /// outermost scope ends.
        /// </summary>
        public void Dispose() => CurrentCodePage.Value = previous;
    }

    /// <summary>
    /// Single-entry cache: asking for another code page replaces it.
    /// </summary>
    private static Encoding? _cachedEncoding;

    public static Encoding Resolve(int codePage)
    {
        var cached = _cachedEncoding;
        if (cached is not null && cached.CodePage == codePage)
            return cached;

        try
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var created = Encoding.GetEncoding(codePage);
            _cachedEncoding = created;
            return created;
        }
        catch (Exception)
        {
            // An unavailable code page yields Latin1 and is not cached.
            return Encoding.Latin1;
        }
    }
}
