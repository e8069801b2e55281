// Stand-in for the TxCollector API server: keeps the collections on disk (see Program.cs).
using System.Collections.Concurrent;
using System.Text.Json;
using TxCollector.Common.Errors.Exceptions;
using TxCollector.Desktop.Abstractions.Dto.FileUpload;
using TxCollector.Desktop.Abstractions.Dto.Start;

namespace TxCollectorApi;

/// <summary>
/// One folder per diagnostic number: start.json, one JSON file per data kind, files/ with the
/// uploaded files (optionally in a sub-folder) and files/comments.txt, binds.txt.
/// </summary>
public class CollectionStore
{
    private static readonly JsonSerializerOptions Indented = new() { WriteIndented = true };

    private readonly string _root;
    private readonly long _maxFileSize;
    private readonly int _chunkSize;
    private readonly object _lock = new();
    private readonly ConcurrentDictionary<Guid, Upload> _uploads = new();

    private sealed class Upload
    {
        public string Diag;
        public string Path;
        public string Comment;
        public long Size;
        public int ChunkCount;
        public string PartsDir;
    }

    public CollectionStore(string root, long maxFileSize, int chunkSize)
    {
        _root = root;
        _maxFileSize = maxFileSize;
        _chunkSize = chunkSize;
        Directory.CreateDirectory(root);
    }

    /// <summary>
    /// New diagnostic number: the day and the collection's sequence number on it, e.g. 261213007 (nine digits: the agent shows it in three groups of three).
    /// </summary>
    public string Start(StartBody body)
    {
        var missing = new List<string>();
        if (string.IsNullOrWhiteSpace(body.ProductInfo?.Name)) missing.Add("product.name");
        if (string.IsNullOrWhiteSpace(body.PcId)) missing.Add("pcId");
        if (missing.Count > 0)
            throw new NotNormalParamsException("Не заполнены обязательные поля", missing);

        string diag;
        lock (_lock)
        {
            var day = DateTime.UtcNow.ToString("yyMMdd");
            var number = Directory.GetDirectories(_root, day + "*").Length + 1;
            while (Directory.Exists(Path.Combine(_root, diag = $"{day}{number:D3}")))
                number++;
            Directory.CreateDirectory(Path.Combine(_root, diag));
        }

        File.WriteAllText(Path.Combine(_root, diag, "start.json"), JsonSerializer.Serialize(body, Indented));
        return diag;
    }

    public void SaveData(string diag, string kind, JsonElement data) =>
        File.WriteAllText(Path.Combine(CollectionDir(diag), kind + ".json"), JsonSerializer.Serialize(data, Indented));

    public ChunkUploadInfo StartFile(string diag, UploadStart uploadStart)
    {
        var dir = Path.Combine(CollectionDir(diag), "files");
        var name = uploadStart.FileDescription?.Name;
        if (!IsPlainName(name) || (uploadStart.SpecificSubDir is { } sub && !IsPlainName(sub)))
            throw new InvalidFileNameException($"Недопустимое имя файла [{name}] или папки [{uploadStart.SpecificSubDir}]", diag);
        if (uploadStart.FileDescription.Size > _maxFileSize)
            throw new RequestEntityTooLargeException($"Файл [{name}] больше {_maxFileSize} байт", diag);

        if (uploadStart.SpecificSubDir is not null)
            dir = Path.Combine(dir, uploadStart.SpecificSubDir);
        var path = Path.Combine(dir, name);
        if (File.Exists(path) || _uploads.Values.Any(upload => upload.Path == path))
            throw new FileNameConflictException($"Файл [{name}] уже загружен", diag);

        var fileId = Guid.NewGuid();
        var chunkCount = (int)Math.Max(1, (uploadStart.FileDescription.Size + _chunkSize - 1) / _chunkSize);
        var partsDir = Directory.CreateDirectory(Path.Combine(_root, diag, ".parts", fileId.ToString())).FullName;
        _uploads[fileId] = new Upload
        {
            Diag = diag, Path = path, Comment = uploadStart.Comment, Size = uploadStart.FileDescription.Size,
            ChunkCount = chunkCount, PartsDir = partsDir
        };
        return new ChunkUploadInfo { FileId = fileId, ChunkCount = chunkCount, ChunkSize = _chunkSize };
    }

    public async Task SaveChunk(string diag, Guid fileId, int index, Stream body)
    {
        var upload = FindUpload(diag, fileId);
        if (index < 0 || index >= upload.ChunkCount)
            throw new ChunkMoreThanRequiredException($"Часть [{index}] вне 0..{upload.ChunkCount - 1}", diag);

        var partPath = Path.Combine(upload.PartsDir, index.ToString());
        if (File.Exists(partPath))
            throw new ChunkAlreadyUploadException($"Часть [{index}] уже загружена", diag);

        await using var part = new FileStream(partPath, FileMode.CreateNew);
        await body.CopyToAsync(part);
    }

    public void CompleteFile(string diag, Guid fileId)
    {
        var upload = FindUpload(diag, fileId);
        var parts = Enumerable.Range(0, upload.ChunkCount).Select(index => Path.Combine(upload.PartsDir, index.ToString())).ToList();
        if (!parts.All(File.Exists))
            throw new NotAllChunkUploadException($"Загружены не все части файла ({parts.Count(File.Exists)} из {upload.ChunkCount})", diag);
        if (parts.Sum(part => new FileInfo(part).Length) != upload.Size)
            throw new ResultFileSizeNotEqualException($"Размер собранного файла не равен заявленному {upload.Size}", diag);

        Directory.CreateDirectory(Path.GetDirectoryName(upload.Path)!);
        using (var target = new FileStream(upload.Path, FileMode.CreateNew))
            foreach (var part in parts)
                using (var source = File.OpenRead(part))
                    source.CopyTo(target);

        File.AppendAllText(Path.Combine(CollectionDir(diag), "files", "comments.txt"),
            $"{Path.GetRelativePath(Path.Combine(_root, diag, "files"), upload.Path)}: {upload.Comment}{Environment.NewLine}");
        Directory.Delete(upload.PartsDir, true);
        _uploads.TryRemove(fileId, out _);
    }

    public void Bind(string diag, string subDiag, string comment)
    {
        CollectionDir(diag);
        if (subDiag == diag || !IsPlainName(subDiag) || !Directory.Exists(Path.Combine(_root, subDiag)))
            throw new InvalidBindException($"Нельзя связать [{diag}] с [{subDiag}]", diag);
        File.AppendAllText(Path.Combine(_root, diag, "binds.txt"), $"{subDiag}: {comment}{Environment.NewLine}");
    }

    private string CollectionDir(string diag)
    {
        var dir = Path.Combine(_root, diag);
        if (!IsPlainName(diag) || !Directory.Exists(dir))
            throw new DiagNumNotFoundException($"Номер диагностики [{diag}] не найден", diag);
        return dir;
    }

    private Upload FindUpload(string diag, Guid fileId)
    {
        CollectionDir(diag);
        if (!_uploads.TryGetValue(fileId, out var upload) || upload.Diag != diag)
            throw new UploadFileIdNotFoundException($"Загрузка [{fileId}] не найдена", diag);
        return upload;
    }

    private static bool IsPlainName(string name) =>
        !string.IsNullOrWhiteSpace(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
        && !name.Contains('\\');
}
