using System.IO.Compression;
using Microsoft.Data.Sqlite;

namespace QuataVik.Services.Storage;

/// <summary>
/// The per-root sync database goes to storage as one gzip-compressed snapshot per run instead of on
/// every change: a consistent copy is taken through SQLite's backup, compressed, and handed to the
/// caller's upload.
/// </summary>
internal static class SyncMetadataUpload
{
    internal const string DatabaseFileName = "syncMetadata.db";

    internal static bool IsMetadataDatabase(string filePath)
        => string.Equals(Path.GetFileName(filePath), DatabaseFileName, StringComparison.OrdinalIgnoreCase);

    internal static string CompressedObjectKey(string objectKey) => objectKey + ".gz";

    /// <summary>Uploads a snapshot of the database; a failure is reported, not thrown.</summary>
    internal static async Task UploadSnapshotAsync(string databasePath, Func<string, Task> upload, Action<string> onError)
    {
        var workDir = Path.Combine(Path.GetTempPath(), "quatavik-sync-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(workDir);
        try
        {
            var copyPath = Path.Combine(workDir, DatabaseFileName);
            using (var source = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString()))
            using (var target = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = copyPath, Pooling = false }.ToString()))
            {
                source.Open();
                target.Open();
                source.BackupDatabase(target);
            }

            var compressedPath = copyPath + ".gz";
            await using (var input = File.OpenRead(copyPath))
            await using (var output = File.Create(compressedPath))
            await using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                await input.CopyToAsync(gzip).ConfigureAwait(false);
            }

            await upload(compressedPath).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            onError(ex.Message);
        }
        finally
        {
            try
            {
                Directory.Delete(workDir, recursive: true);
            }
            catch (IOException)
            {
            }
        }
    }
}
