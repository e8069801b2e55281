/*
 * Downloads a ZIP of terminal scripts from the session's ApiCore server, unpacks it under the
 * app-data "terminal-scripts" folder and lists the scripts that suit the running OS.
 * DownloadAndExtractAsync builds the endpoint and sends an authenticated GET. It then extracts the
 * archive into a fresh staging folder, swaps that folder in as "current" and reads the result back
 * through GetExistingScripts. The session URL and token are read on each call. GetExistingScripts
 * can also be called on its own to list whatever an earlier download left in "current".
 */
using System.Net.Http.Headers;
using System.IO.Compression;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// ScriptPaths is empty when no "current" folder exists yet. Otherwise it is sorted by file name,
/// ignoring case.
/// </summary>
internal sealed record TerminalScriptsDownloadResult(
    string ExtractionPath,
    IReadOnlyList<string> ScriptPaths);

internal sealed class TerminalScriptsService
{
    // Keep the extraction root stable, but never delete an already-working download
    // before the new one has fully extracted.
    private const string TerminalScriptsRelativePath = "ExternalTools/TerminalScripts";
    private const string CurrentScriptsFolderName = "current";
    private readonly IHttpClientProvider _httpClientProvider;
    private readonly ISessionStateService _sessionStateService;

    public TerminalScriptsService(
        IHttpClientProvider httpClientProvider,
        ISessionStateService sessionStateService)
    {
        _httpClientProvider = httpClientProvider;
        _sessionStateService = sessionStateService;
    }

    /// <summary>
    /// Throws InvalidOperationException when the URL is blank, when the server answers with a
    /// non-success status, or when the body is empty. For a failed status, the message carries the
    /// numeric status and the trimmed response body.
    /// </summary>
    public async Task<TerminalScriptsDownloadResult> DownloadAndExtractAsync(
        CancellationToken cancellationToken = default)
    {
        var apiCoreUrl = _sessionStateService.ApiCoreUrl;
        if (string.IsNullOrWhiteSpace(apiCoreUrl))
        {
            throw new InvalidOperationException("ApiCore URL neni nastavena.");
        }

        var endpoint = BuildTerminalScriptsEndpoint(apiCoreUrl);
        using var client = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/zip"));
        var bearer = _sessionStateService.BearerToken;
        // A blank token sends the request without an Authorization header rather than failing.
        if (!string.IsNullOrWhiteSpace(bearer))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
        }

        using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            var detail = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var suffix = string.IsNullOrWhiteSpace(detail) ? string.Empty : $" {detail.Trim()}";
            throw new InvalidOperationException($"Stazeni skriptu selhalo ({(int)response.StatusCode}).{suffix}");
        }

        // The whole archive is buffered in memory before anything touches disk. A failed or
        // cancelled download therefore leaves the existing scripts untouched.
        var zipBytes = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
        if (zipBytes.Length == 0)
        {
            throw new InvalidOperationException("Server vratil prazdny ZIP se skripty.");
        }

        var scriptsRoot = GetScriptsRoot();
        Directory.CreateDirectory(scriptsRoot);

        // The millisecond-resolution UTC timestamp keeps staging folders from successive calls
        // apart.
        var stagingPath = Path.Combine(scriptsRoot, $"staging-{DateTime.UtcNow:yyyyMMddHHmmssfff}");
        Directory.CreateDirectory(stagingPath);
        try
        {
            ExtractZipSafely(zipBytes, stagingPath);
            PromoteStagingAsCurrent(scriptsRoot, stagingPath);

            return GetExistingScripts();
        }
        finally
        {
            // After a successful promotion the staging folder has already been moved away. This
            // cleanup therefore only removes a half-extracted or rejected staging tree.
            if (Directory.Exists(stagingPath))
            {
                TryDeleteDirectory(stagingPath);
            }
        }
    }

    public TerminalScriptsDownloadResult GetExistingScripts()
    {
        var currentPath = GetCurrentScriptsPath();
        if (!Directory.Exists(currentPath))
        {
            return new TerminalScriptsDownloadResult(currentPath, Array.Empty<string>());
        }

        var scriptPaths = ResolveSupportedScriptPaths(currentPath)
            .OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        return new TerminalScriptsDownloadResult(currentPath, scriptPaths);
    }

    /// <summary>
    /// Windows gets only .bat files and macOS only .command files. Any other OS gets both, with
    /// duplicates removed case-insensitively. All subfolders are searched.
    /// </summary>
    private static IEnumerable<string> ResolveSupportedScriptPaths(string rootPath)
    {
        if (OperatingSystem.IsWindows())
        {
            return Directory.GetFiles(rootPath, "*.bat", SearchOption.AllDirectories);
        }

        if (OperatingSystem.IsMacOS())
        {
            return Directory.GetFiles(rootPath, "*.command", SearchOption.AllDirectories);
        }

        return Directory.GetFiles(rootPath, "*.bat", SearchOption.AllDirectories)
            .Concat(Directory.GetFiles(rootPath, "*.command", SearchOption.AllDirectories))
            .Distinct(StringComparer.OrdinalIgnoreCase);
    }

    private static string BuildTerminalScriptsEndpoint(string apiCoreUrl)
    {
        var normalized = (apiCoreUrl ?? string.Empty).Trim().TrimEnd('/');
        if (string.IsNullOrWhiteSpace(normalized))
        {
            throw new InvalidOperationException("ApiCore URL neni nastavena.");
        }

        if (normalized.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
        {
            return normalized + "/" + TerminalScriptsRelativePath;
        }

        return normalized + "/api/" + TerminalScriptsRelativePath;
    }

    private static string GetScriptsRoot()
    {
        return Path.Combine(AppPathResolver.GetAppDataRoot(), "terminal-scripts");
    }

    private static string GetCurrentScriptsPath()
    {
        return Path.Combine(GetScriptsRoot(), CurrentScriptsFolderName);
    }

    private static void ExtractZipSafely(byte[] zipBytes, string targetDirectory)
    {
        var fullTarget = Path.GetFullPath(targetDirectory);
        // The trailing separator stops a sibling such as "staging-x2" from passing the prefix
        // check for "staging-x".
        var targetPrefix = fullTarget.EndsWith(Path.DirectorySeparatorChar)
            ? fullTarget
            : fullTarget + Path.DirectorySeparatorChar;

        using var stream = new MemoryStream(zipBytes, writable: false);
        using var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: false);

        foreach (var entry in archive.Entries)
        {
            // GetFullPath collapses ".." segments, so an entry that resolves outside the target
            // fails the check. That aborts the whole extraction before later entries are written.
            var destinationPath = Path.GetFullPath(Path.Combine(fullTarget, entry.FullName));
            if (!destinationPath.StartsWith(targetPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("ZIP obsahuje neplatnou cestu.");
            }

            // An entry with an empty Name is a directory entry, one whose full name ends in a
            // separator.
            if (string.IsNullOrEmpty(entry.Name))
            {
                Directory.CreateDirectory(destinationPath);
            }
            else
            {
                var parent = Path.GetDirectoryName(destinationPath);
                if (!string.IsNullOrWhiteSpace(parent))
                {
                    Directory.CreateDirectory(parent);
                }

                using var entryStream = entry.Open();
                // File.Create truncates any existing file, so with duplicate entry names the last
                // one wins.
                using var destinationStream = File.Create(destinationPath);
                entryStream.CopyTo(destinationStream);
            }
        }
    }

    private static void PromoteStagingAsCurrent(string scriptsRoot, string stagingPath)
    {
        var currentPath = Path.Combine(scriptsRoot, CurrentScriptsFolderName);
        // Always write a complete new `current\` tree, preserving the previous known-good
        // tree until the new one has been fully promoted.
        var backupPath = Path.Combine(scriptsRoot, "current-backup");
        // A backup left by an earlier run is cleared first, because Directory.Move fails if its
        // destination already exists.
        TryDeleteDirectory(backupPath);

        var hadCurrent = Directory.Exists(currentPath);
        if (hadCurrent)
        {
            // Moving rather than deleting keeps the old tree on disk until the staging folder has
            // taken its place.
            Directory.Move(currentPath, backupPath);
        }

        Directory.Move(stagingPath, currentPath);
        TryDeleteDirectory(backupPath);
    }

    /// <summary>
    /// Every exception is swallowed, so a locked or undeletable folder simply stays on disk.
    /// </summary>
    private static void TryDeleteDirectory(string path)
    {
        try
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            Directory.Delete(path, recursive: true);
        }
        catch
        {
            // ignored
        }
    }
}
