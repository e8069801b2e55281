using System.Security;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Probes a configured local folder without mutating it. Access and metadata operations
/// run on a worker so a slow or disconnected medium never stalls the dashboard.
/// File contents are never read.
/// </summary>
internal sealed class LocalFolderStatusProbe : ILocalFolderStatusProbe
{
    /// <summary>
    /// Counting stops at this number so profiles holding tens of thousands of files still
    /// probe in bounded time; the status reports "at least" instead of an exact count.
    /// </summary>
    internal const int MaxFilesCounted = 500;

    public Task<LocalFolderStatus> ProbeAsync(
        string folder,
        CancellationToken cancellationToken = default)
    {
        // Handing the token to Task.Run means a token cancelled before the worker starts gives a
        // cancelled task without probing.
        return Task.Run(() => Probe(folder, cancellationToken), cancellationToken);
    }

    private static LocalFolderStatus Probe(string folder, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return new LocalFolderStatus(null, LocalFolderState.NotConfigured, 0,
                "No folder is configured for this profile.");
        }

        var normalizedFolder = folder.Trim();
        // Checked before Directory.Exists so a file at the path is reported as such, not as
        // missing.
        if (File.Exists(normalizedFolder))
        {
            return new LocalFolderStatus(normalizedFolder, LocalFolderState.NotADirectory, 0,
                "The configured path is a file, not a folder.");
        }

        if (!Directory.Exists(normalizedFolder))
        {
            return new LocalFolderStatus(normalizedFolder, LocalFolderState.Missing, 0,
                "The folder does not exist on this machine.");
        }

        try
        {
            var count = 0;
            foreach (var entry in Directory.EnumerateFileSystemEntries(normalizedFolder))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The marker file is skipped, so a folder holding only it counts as empty.
                if (string.Equals(Path.GetFileName(entry), ".torterex-root-id",
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Counting stops on reaching the cap, so the reported count is at most
                // MaxFilesCounted; reaching it exactly also reads as "at least".
                if (++count >= MaxFilesCounted)
                {
                    break;
                }
            }

            return count == 0
                ? new LocalFolderStatus(normalizedFolder, LocalFolderState.Empty, 0,
                    "The folder exists but holds nothing yet.")
                : new LocalFolderStatus(normalizedFolder, LocalFolderState.Ready, count,
                    (count >= MaxFilesCounted ? $"At least {MaxFilesCounted}" : count.ToString(
                        System.Globalization.CultureInfo.InvariantCulture)) + " entries.");
        }
        catch (OperationCanceledException)
        {
            // Rethrown before the filtered catch so cancellation is never reported as an
            // unreadable folder.
            throw;
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException
                                                    or IOException
                                                    or SecurityException)
        {
            return new LocalFolderStatus(normalizedFolder, LocalFolderState.Unreadable, 0,
                "The folder cannot be read with the current permissions.");
        }
    }
}
