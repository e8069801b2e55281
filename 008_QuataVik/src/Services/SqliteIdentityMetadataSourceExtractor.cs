/*
 * For a file whose parent folder name is all digits, looks for SQLite databases in that folder and
 * its ancestors, reads each database's folder-to-external-identifier map and returns the
 * identifier stored for that folder. TryExtractAsync gates on NumericPatientFolder, then
 * FindExternalId walks upward, getting candidate files from DatabasesIn and maps from
 * ReadIdentityMap. Both lookups are cached in static dictionaries shared by every instance and
 * thread, so a folder is scanned, and a database read, once until its cache is cleared.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Fallback for practice databases that identify a patient folder by a numeric folder name.
/// It recognises the usual folder-to-identifier metadata layout.
/// </summary>
internal sealed class SqliteIdentityMetadataSourceExtractor : IMetadataSourceExtractor
{
    /// <summary>
    /// The walk covers the file's own folder plus three ancestors, e.g. for a/b/c/123/x.jpg it
    /// checks 123, c, b and a.
    /// </summary>
    private const int MaxAncestorLevels = 4;
    /// <summary>
    /// Applied before the database filter, so only the first 16 entries in enumeration order are
    /// examined at all.
    /// </summary>
    private const int MaxFilesPerFolder = 16;
    /// <summary>
    /// 512 × 1024 × 1024 = 536,870,912 bytes; a larger file is rejected before its header is read.
    /// </summary>
    private const int MaxDatabaseBytes = 512 * 1024 * 1024;
    /// <summary>
    /// Both cache limits are enforced by clearing the whole dictionary once its count exceeds the
    /// limit, not by evicting single entries.
    /// </summary>
    private const int MaxCachedFolders = 4096;
    private const int MaxCachedMaps = 256;
    private static readonly byte[] SqliteMagic = "SQLite format 3\0"u8.ToArray();
    /// <summary>
    /// Keys compare case-insensitively, so directory or database paths that differ only in case
    /// share one cache entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string[]> DatabasesByFolder = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<string, IReadOnlyDictionary<string, string>> MapsByDatabase = new(StringComparer.OrdinalIgnoreCase);

    private static readonly HashSet<string> DatabaseExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".db", ".sqlite", ".sqlite3", ".db3",
    };

    public int Order => 26;

    public string SourceName => "sqlite";

    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        var patientKey = NumericPatientFolder(fileName);
        if (patientKey == null)
            return Task.FromResult<MetadataExtractionResult?>(null);

        // Searched is true as soon as any database file was found, even when every map read from
        // it was empty.
        var (externalId, searched) = FindExternalId(fileName, patientKey, token);
        if (string.IsNullOrWhiteSpace(externalId))
        {
            // Returns null when no database was found, but a result with no records and an
            // explanatory note when databases exist yet none lists this folder.
            return Task.FromResult<MetadataExtractionResult?>(
                searched
                    ? new MetadataExtractionResult(
                        SourceName,
                        new Dictionary<string, string>(StringComparer.Ordinal),
                        new Dictionary<string, object?>(StringComparer.Ordinal) { ["patientKey"] = patientKey },
                        [$"A practice database is present but has no external identifier for patient folder {patientKey}."])
                    : null);
        }

        var records = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["IdExternal"] = externalId,
        };
        var evidence = new Dictionary<string, object?>(StringComparer.Ordinal) { ["patientKey"] = patientKey };

        return Task.FromResult<MetadataExtractionResult?>(
            new MetadataExtractionResult(SourceName, records, evidence, []));
    }

    private static string? NumericPatientFolder(string fileName)
    {
        // For "C:\p\123\scan.jpg" this yields "123", the name of the file's immediate folder.
        var directory = Path.GetFileName(Path.GetDirectoryName(fileName));
        // Leading zeros are kept, and map lookups are ordinal, so folder "0042" does not match a
        // stored "42".
        if (directory.Length is < 1 or > 12 || !directory.All(char.IsAsciiDigit))
            return null;
        return directory;
    }

    private static (string? ExternalId, bool Searched) FindExternalId(
        string fileName,
        string patientKey,
        CancellationToken token)
    {
        var directory = Path.GetDirectoryName(fileName);
        var searched = false;
        // Stops early when GetDirectoryName reaches the filesystem root and returns null or empty.
        for (var level = 0; level < MaxAncestorLevels && !string.IsNullOrEmpty(directory); level++)
        {
            foreach (var databasePath in DatabasesIn(directory))
            {
                token.ThrowIfCancellationRequested();
                searched = true;
                // Nearer folders are searched first and the first database whose map holds the key
                // wins; each map is read once per database path.
                if (MapsByDatabase.GetOrAdd(databasePath, ReadIdentityMap)
                        .TryGetValue(patientKey, out var externalId))
                    return (externalId, true);
            }

            directory = Path.GetDirectoryName(directory);
        }

        return (null, searched);
    }

    private static string[] DatabasesIn(string directory)
    {
        // The count is checked before adding, so the cache may briefly hold MaxCachedFolders + 1
        // entries.
        if (DatabasesByFolder.Count > MaxCachedFolders)
            DatabasesByFolder.Clear();
        return DatabasesByFolder.GetOrAdd(directory, Discover);
    }

    private static string[] Discover(string directory)
    {
        try
        {
            // An empty array from a failed enumeration is cached like any other result, so that
            // folder is not retried until the cache clears.
            return [.. Directory.EnumerateFiles(directory)
                .Take(MaxFilesPerFolder)
                .Where(LooksLikeDatabaseFile)];
        }
        catch (Exception)
        {
            return [];
        }
    }

    private static bool LooksLikeDatabaseFile(string path)
        => DatabaseExtensions.Contains(Path.GetExtension(path)) && IsSqlite(path);

    private static bool IsSqlite(string path)
    {
        try
        {
            // FileShare.ReadWrite allows opening a database another process currently holds open
            // for writing.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Files under 16 bytes are refused so ReadExactly can always fill the header buffer.
            if (stream.Length is > MaxDatabaseBytes or < 16)
                return false;

            Span<byte> magic = stackalloc byte[16];
            stream.ReadExactly(magic);
            return magic.SequenceEqual(SqliteMagic);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Any exception returns the entries read so far, and GetOrAdd then caches that partial map;
    /// later rows and later tables overwrite earlier values for the same folder.
    /// </summary>
    private static IReadOnlyDictionary<string, string> ReadIdentityMap(string databasePath)
    {
        if (MapsByDatabase.Count > MaxCachedMaps)
            MapsByDatabase.Clear();

        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        try
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = databasePath,
                Mode = SqliteOpenMode.ReadOnly
            };
            using var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            foreach (var (table, folderColumn, externalColumn) in IdentityTables(connection))
            {
                using var command = connection.CreateCommand();
                // CAST AS TEXT turns an integer 123 into "123" so it matches the folder name;
                // identifiers are quoted with embedded quotes doubled.
                command.CommandText =
                    $"SELECT CAST(\"{EscapeIdentifier(folderColumn)}\" AS TEXT), CAST(\"{EscapeIdentifier(externalColumn)}\" AS TEXT) FROM \"{EscapeIdentifier(table)}\" " +
                    $"WHERE \"{EscapeIdentifier(externalColumn)}\" IS NOT NULL";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The folder column may still be null; the external column is already filtered
                    // by the WHERE clause.
                    if (reader.IsDBNull(0) || reader.IsDBNull(1))
                        continue;

                    // Trimming lets a stored " 123 " match folder "123".
                    var folder = reader.GetString(0).Trim();
                    var externalId = reader.GetString(1).Trim();
                    if (folder.Length > 0 && externalId.Length > 0)
                        result[folder] = externalId;
                }
            }
        }
        catch (Exception)
        {
            return result;
        }

        return result;
    }

    private static string EscapeIdentifier(string name) => name.Replace("\"", "\"\"");

    private static IEnumerable<(string Table, string FolderColumn, string ExternalColumn)> IdentityTables(SqliteConnection connection)
    {
        var tables = new List<string>();
        using (var command = connection.CreateCommand())
        {
            // Only real tables are listed; views are excluded by the type filter.
            command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
            using var reader = command.ExecuteReader();
            while (reader.Read())
                tables.Add(reader.GetString(0));
        }

        foreach (var table in tables)
        {
            var columns = new List<string>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"PRAGMA table_info(\"{EscapeIdentifier(table)}\")";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    columns.Add(reader.GetString(1));
            }

            var externalColumn = columns.FirstOrDefault(column =>
                column.Equals("external_id", StringComparison.OrdinalIgnoreCase));
            if (externalColumn == null)
                continue;

            // person_id is preferred over patient_id, which is preferred over id; a table with
            // external_id but none of these is skipped.
            var folderColumn =
                columns.FirstOrDefault(column => column.Equals("person_id", StringComparison.OrdinalIgnoreCase))
                ?? columns.FirstOrDefault(column => column.Equals("patient_id", StringComparison.OrdinalIgnoreCase))
                ?? columns.FirstOrDefault(column => column.Equals("id", StringComparison.OrdinalIgnoreCase));
            if (folderColumn != null)
                yield return (table, folderColumn, externalColumn);
        }
    }
}
