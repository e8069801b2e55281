/*
 * Runs the bundled miravio command-line tool against one disk-cache directory and turns its text
 * output into results. Each operation builds a fresh process wrapper through CreateExe, which
 * passes the cache path to the child as an environment variable, so instances share nothing beyond
 * that path. Listing and the two clear operations run the tool on a thread-pool thread and parse
 * tab-separated lines or a single integer from stdout. Unpinning drives the process directly: it
 * streams URIs to stdin while draining stdout and stderr, and cancellation kills the process tree
 * and yields a failed result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace obveLin.Services;

/// <summary>
/// Wrapper for the miravio CLI disk-cache subcommands. Owns the construction of
/// the bundled flex exe and the parsing of its stdout. ViewModels call into here
/// instead of building FlexibleBundledExe / Process plumbing themselves.
/// </summary>
public class DiskCacheCliService
{
    /// <summary>
    /// Cache directory handed to every child process; it is set once in the constructor and not
    /// checked for null or existence here.
    /// </summary>
    private readonly string _diskCacheLocation;

    public DiskCacheCliService(string diskCacheLocation)
    {
        _diskCacheLocation = diskCacheLocation;
    }

    private FlexibleBundledExe CreateExe()
    {
        // The executable name gets the .exe suffix only on Windows.
        var binaryName = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "miravio.exe" : "miravio";
        // The child process gets the cache path through QUARONEX_DISK_CACHE, so every command targets
        // this instance's directory.
        var env = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "QUARONEX_DISK_CACHE", _diskCacheLocation }
        };
        return new FlexibleBundledExe(binaryName, env);
    }

    /// <summary>
    /// Entries returned by <c>--list-pinned</c>.
    /// </summary>
    public record PinnedEntry(string Type, string Uri, long SizeBytes, string Status = "complete");

    /// <summary>
    /// Result of a disk cache clear operation.
    /// </summary>
    public record OperationResult(bool Success, string Message, int AffectedCount);

    /// <summary>
    /// Lists pinned entries. CLI stdout format:
    /// <c>type\tPath-or-URI\tsize-bytes\tstatus</c> per line.
    /// </summary>
    public Task<List<PinnedEntry>> ListPinnedAsync()
    {
        return Task.Run(() =>
        {
            var exe = CreateExe();
            // Only exit code 0 is passed as acceptable, and the error output is discarded.
            exe.InvokeAndCheck(["--list-pinned"], out var stdout, out _, rc => rc == 0);

            var entries = new List<PinnedEntry>();
            using var reader = new StringReader(stdout);
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(line)) continue;
                var parts = line.Split('\t');
                // A line needs at least three tab-separated fields and an invariant-culture
                // integer size, otherwise it is skipped silently; for example "file\t/a/b\t1024"
                // becomes an entry with size 1024 and status "complete".
                if (parts.Length >= 3 && long.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var size))
                {
                    // Trimming the status drops stray whitespace such as a trailing carriage
                    // return on the last field.
                    var status = parts.Length >= 4 ? parts[3].Trim() : "complete";
                    entries.Add(new PinnedEntry(parts[0], parts[1], size, status));
                }
            }
            return entries;
        });
    }

    /// <summary>
    /// Clears all non-pinned cached entries.
    /// </summary>
    public Task<OperationResult> ClearUnpinnedAsync()
    {
        return Task.Run(() =>
        {
            var exe = CreateExe();
            exe.InvokeAndCheck(["--clear-unpinned"], out var stdout, out _, rc => rc == 0);
            // If stdout is not a plain integer, TryParse leaves the count at 0 and the result
            // still reports success.
            int.TryParse(stdout.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var cleared);
            return new OperationResult(true, $"Cleared {cleared} unpinned cache entries.", cleared);
        });
    }

    /// <summary>
    /// Removes pinning from all entries.
    /// </summary>
    public Task<OperationResult> ClearAllPinnedAsync()
    {
        return Task.Run(() =>
        {
            var exe = CreateExe();
            exe.InvokeAndCheck(["--clear-pinned"], out var stdout, out _, rc => rc == 0);
            int.TryParse(stdout.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var unpinned);
            return new OperationResult(true, $"Cleared {unpinned} pinned entries.", unpinned);
        });
    }

    /// <summary>
    /// Removes pinning from URIs supplied via stdin (newline-separated).
    /// </summary>
    public async Task<OperationResult> UnpinAsync(IEnumerable<string> uris, CancellationToken cancellationToken = default)
    {
        var exe = CreateExe();
        var info = exe.DefaultStartInfo();
        info.ArgumentList.Add("--unpin");
        // The process is started by hand rather than through InvokeAndCheck because stdin has to
        // be written while it runs.
        var process = Process.Start(info)
            ?? throw new InvalidOperationException("Failed to start miravio process");
        try
        {
            // Cancellation kills the whole process tree so the pending stream reads finish; kill
            // errors, such as the process having already exited, are swallowed.
            using var killOnCancel = cancellationToken.Register(() =>
            {
                try { process.Kill(entireProcessTree: true); } catch { /* ignore */ }
            });

            // Both output streams are read concurrently before anything is awaited, so the child
            // cannot block on a full pipe while stdin is still being fed.
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();

            var stdinTask = Task.Run(async () =>
            {
                try
                {
                    foreach (var uri in uris)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await process.StandardInput.WriteLineAsync(uri);
                    }
                }
                finally
                {
                    // Closing stdin in finally gives the tool end-of-input even when enumeration
                    // throws or is cancelled, which it needs before it can finish.
                    process.StandardInput.Close();
                }
            });

            var stdout = await stdoutTask;
            await stderrTask;
            await stdinTask;
            // Exit is awaited last, after all three streams complete; the token also cancels this
            // wait.
            await process.WaitForExitAsync(cancellationToken);

            // A non-zero exit throws unless cancellation was requested, in which case the catch
            // below turns it into a failed result.
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"Unpin failed (exit code {process.ExitCode})");
            }

            int.TryParse(stdout.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var affected);
            return new OperationResult(true, $"Unpinned {affected} entries.", affected);
        }
        catch (Exception) when (cancellationToken.IsCancellationRequested)
        {
            // The process may still be running if cancellation interrupted a wait before the
            // registered kill took effect.
            if (!process.HasExited)
            {
                try { process.Kill(entireProcessTree: true); } catch { /* ignore */ }
            }
            return new OperationResult(false, "Operation cancelled.", 0);
        }
        finally
        {
            process.Dispose();
        }
    }
}
