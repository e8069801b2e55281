/*
 * Builds a standalone SQLite copy of the tables exposed by an IRvgDatabaseDumpSource, one file per
 * vendor id. RefreshAsync lists the source tables and filters them. It writes each table into a
 * uniquely named temporary file through WriteTableAsync, records run details with WriteInfoAsync,
 * and only then moves the temporary file over the destination. ExecuteAsync and Quote serve the
 * write helpers, and TryDelete removes the temporary file on every exit path. The helpers keep no
 * state, and all the work for one refresh shares a single open connection.
 */
using Microsoft.Data.Sqlite;
using NLog;
using System.Globalization;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Metadata;

/// <summary>Result of trying to create or refresh the RVG metadata snapshot.</summary>
public sealed record RvgSnapshotResult(bool Written, string? Path, int Tables, long Rows, string? Error);

/// <summary>
/// Writes a small SQLite mirror of RVG metadata for 32-bit third-party readers.
/// The snapshot is built next to the destination and moved into place only
/// after every table has been copied successfully.
/// </summary>
internal sealed class RvgMetadataSnapshotStore
{
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Names of the two bookkeeping tables that every snapshot holds; the SQL in this class spells
    /// them literally, so renaming one means changing those statements too.
    /// </summary>
    internal const string SnapshotInfoTable = "_snapshot_info";
    internal const string SnapshotTablesTable = "_snapshot_tables";

    /// <summary>
    /// Fallback folder used when callers pass no directory: a fixed subfolder of the current user's
    /// local application data folder.
    /// </summary>
    internal static string DefaultDirectory
        => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Torterex",
            "Propojka",
            "rvgdb");

    /// <summary>
    /// Maps a vendor id to its snapshot file name: a blank id becomes "vendor", the id is trimmed,
    /// and every character invalid in a file name on this platform becomes an underscore, so " a/b
    /// " yields "a_b.snapshot.db".
    /// </summary>
    internal static string PathFor(string vendorId, string? directory = null)
    {
        var safeVendorId = string.IsNullOrWhiteSpace(vendorId) ? "vendor" : vendorId.Trim();
        foreach (var invalid in Path.GetInvalidFileNameChars())
        {
            safeVendorId = safeVendorId.Replace(invalid, '_');
        }

        return Path.Combine(directory ?? DefaultDirectory, safeVendorId + ".snapshot.db");
    }

    internal async Task<RvgSnapshotResult> RefreshAsync(
        string vendorId,
        IRvgDatabaseDumpSource source,
        IReadOnlyCollection<string>? allowlist,
        int maxRowsPerTable,
        string? directory,
        CancellationToken cancellationToken)
    {
        var destination = PathFor(vendorId, directory);
        // The random 32-hex-digit suffix keeps concurrent refreshes of the same vendor from
        // sharing a temporary file, and the file sits in the destination folder so the final move
        // stays within one directory.
        var temporary = destination + ".tmp-" + Guid.NewGuid().ToString("N");

        try
        {
            // Creates the destination folder first so both the temporary file and the final move
            // have somewhere to go.
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            var names = await source.ListTablesAsync(cancellationToken).ConfigureAwait(false);
            // Keeps non-blank names, drops SQLite's internal sqlite_ tables, and applies the
            // allowlist case-insensitively (a null or empty allowlist keeps everything). It then
            // removes case-only duplicates, keeping the first spelling.
            var selected = names
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Where(name => !name.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase))
                .Where(name => allowlist is null
                    || allowlist.Count == 0
                    || allowlist.Contains(name, StringComparer.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            long totalRows = 0;
            // Pooling is off so that disposing the connection at the end of this block closes the
            // file handle; a pooled connection could keep the file open and make the move below
            // fail.
            await using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder
                {
                    DataSource = temporary,
                    Mode = SqliteOpenMode.ReadWriteCreate,
                    Pooling = false,
                }.ToString()))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                // The bookkeeping tables are created before any data so WriteTableAsync can upsert
                // a statistics row for each table it copies.
                await ExecuteAsync(
                        connection,
                        null,
                        "CREATE TABLE IF NOT EXISTS _snapshot_info (key TEXT PRIMARY KEY, value TEXT NULL);" +
                        "CREATE TABLE IF NOT EXISTS _snapshot_tables (name TEXT PRIMARY KEY, columns INTEGER NOT NULL, rows INTEGER NOT NULL, truncated INTEGER NOT NULL);",
                        cancellationToken)
                    .ConfigureAwait(false);

                foreach (var table in selected)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var dump = await source.ReadTableAsync(table, maxRowsPerTable, cancellationToken)
                        .ConfigureAwait(false);
                    // A table reported with no columns gets no CREATE TABLE and adds nothing to
                    // the row total.
                    if (dump.Columns.Count == 0)
                    {
                        continue;
                    }

                    await WriteTableAsync(connection, dump, cancellationToken).ConfigureAwait(false);
                    totalRows += dump.Rows.Count;
                }

                // Run details are written after every table has been copied. The timestamp uses
                // the round-trip "O" format and the counts use the invariant culture, so readers
                // in any locale parse them the same way.
                await WriteInfoAsync(
                        connection,
                        new Dictionary<string, string?>
                        {
                            ["vendor"] = vendorId,
                            ["source"] = source.Description,
                            ["taken_utc"] = DateTimeOffset.UtcNow.ToString(
                                "O",
                                CultureInfo.InvariantCulture),
                            ["tables"] = selected.Count.ToString(CultureInfo.InvariantCulture),
                            ["rows"] = totalRows.ToString(CultureInfo.InvariantCulture),
                        },
                        cancellationToken)
                    .ConfigureAwait(false);
                // Leaves the file in rollback-journal mode before the connection closes, so the
                // moved database stands as a single file.
                await ExecuteAsync(connection, null, "PRAGMA journal_mode=DELETE;", cancellationToken)
                    .ConfigureAwait(false);
            }

            // The move happens only after the connection is disposed; any earlier exception skips
            // it, which leaves a previous snapshot at the destination untouched.
            File.Move(temporary, destination, overwrite: true);
            Log.Info(
                "RVG snapshot written. Vendor={Vendor} Path={Path} Tables={Tables} Rows={Rows}",
                vendorId,
                destination,
                selected.Count,
                totalRows);
            return new RvgSnapshotResult(true, destination, selected.Count, totalRows, null);
        }
        catch (Exception exc) when (exc is not OperationCanceledException)
        {
            // Failures other than cancellation are logged and returned as a result with Written
            // false and zero counts; cancellation propagates to the caller, and the finally block
            // still runs.
            Log.Warn(
                exc,
                "RVG snapshot failed. Vendor={Vendor} Path={Path} Err={Err}",
                vendorId,
                destination,
                exc.Message);
            return new RvgSnapshotResult(false, destination, 0, 0, exc.Message);
        }
        finally
        {
            // Runs on success (when the file has already been moved), on failure and on
            // cancellation.
            TryDelete(temporary);
        }
    }

    private static async Task WriteTableAsync(
        SqliteConnection connection,
        RvgTableDump dump,
        CancellationToken cancellationToken)
    {
        // Blank names and case-insensitive duplicate column names are dropped before the schema
        // and insert statement are built; if no names remain, the table is skipped.
        var columns = dump.Columns
            .Where(column => !string.IsNullOrWhiteSpace(column))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        if (columns.Count == 0)
        {
            return;
        }

        var columnList = string.Join(", ", columns.Select(Quote));
        // Every column is created as nullable TEXT because each value is stored as its
        // invariant-culture string form.
        await ExecuteAsync(
            connection,
            null,
            $"CREATE TABLE IF NOT EXISTS {Quote(dump.Table)} ({string.Join(", ", columns.Select(c => Quote(c) + " TEXT NULL"))});",
            cancellationToken).ConfigureAwait(false);

        // All inserts and the statistics row for one table share one explicit transaction, so a
        // table lands completely or not at all and SQLite does not commit each row separately.
        await ExecuteAsync(connection, null, "BEGIN;", cancellationToken).ConfigureAwait(false);
        try
        {
            // Parameters are positional, one per kept column; for columns a and b the statement
            // ends with VALUES ($p0, $p1).
            var insertSql =
                $"INSERT INTO {Quote(dump.Table)} ({columnList}) VALUES ({string.Join(", ", columns.Select((_, index) => "$p" + index))});";
            foreach (var row in dump.Rows)
            {
                await using var insert = connection.CreateCommand();
                insert.CommandText = insertSql;
                for (var i = 0; i < columns.Count; i++)
                {
                    // A row shorter than the column list is padded with NULLs, and values past the
                    // last column are ignored. Non-null values become invariant-culture strings,
                    // so 1.5 is stored as "1.5" in every locale.
                    var value = i < row.Count ? row[i] : null;
                    insert.Parameters.AddWithValue(
                        "$p" + i,
                        value is null ? DBNull.Value : (object?)Convert.ToString(value, CultureInfo.InvariantCulture) ?? DBNull.Value);
                }

                await insert.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }

            await using (var stats = connection.CreateCommand())
            {
                // Upserts the per-table statistics: rows is the count actually inserted, and
                // truncated is 1 when the source marked the dump as cut short.
                stats.CommandText =
                    "INSERT INTO _snapshot_tables (name, columns, rows, truncated) VALUES ($n, $c, $r, $t) " +
                    "ON CONFLICT(name) DO UPDATE SET columns=excluded.columns, rows=excluded.rows, truncated=excluded.truncated;";
                stats.Parameters.AddWithValue("$n", dump.Table);
                stats.Parameters.AddWithValue("$c", columns.Count);
                stats.Parameters.AddWithValue("$r", dump.Rows.Count);
                stats.Parameters.AddWithValue("$t", dump.Truncated ? 1 : 0);
                await stats.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                // COMMIT runs only after every insert and the statistics row have succeeded.
                await ExecuteAsync(connection, null, "COMMIT;", cancellationToken).ConfigureAwait(false);
            }
        }
        catch
        {
            // The rollback uses CancellationToken.None so it still runs when the failure was
            // itself a cancellation; the original exception is then rethrown.
            await ExecuteAsync(connection, null, "ROLLBACK;", CancellationToken.None).ConfigureAwait(false);
            throw;
        }
    }

    private static async Task WriteInfoAsync(
        SqliteConnection connection,
        IReadOnlyDictionary<string, string?> values,
        CancellationToken cancellationToken)
    {
        // Each key is upserted on its own, so writing the same key twice keeps the later value; a
        // null value is stored as SQL NULL.
        foreach (var pair in values)
        {
            await using var command = connection.CreateCommand();
            command.CommandText =
                "INSERT INTO _snapshot_info (key, value) VALUES ($k, $v) " +
                "ON CONFLICT(key) DO UPDATE SET value=excluded.value;";
            command.Parameters.AddWithValue("$k", pair.Key);
            command.Parameters.AddWithValue("$v", (object?)pair.Value ?? DBNull.Value);
            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs one statement that returns no rows; every caller here passes a null transaction and
    /// controls transactions with explicit BEGIN, COMMIT and ROLLBACK statements instead.
    /// </summary>
    private static async Task ExecuteAsync(
        SqliteConnection connection,
        SqliteTransaction? transaction,
        string sql,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sql;
        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Wraps an identifier in double quotes and doubles any embedded quote, so a"b becomes "a""b";
    /// this lets source names that contain spaces or quotes appear in SQL.
    /// </summary>
    private static string Quote(string identifier)
        => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// Best-effort removal: a missing file is a no-op, and I/O or access errors are swallowed so
    /// that cleanup does not replace the refresh result with its own exception.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
