using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Looks at a data folder for the pairing editor: samples its files (leaving out the app's own
/// folders), tells which file types are there by extension and leading bytes, and proposes a file
/// selection for them. It proposes no pairing rules; the editor and the dry run build those.
/// </summary>
internal sealed class PairingAutoDetectService : IPairingAutoDetectService
{
    private const int SignatureBytes = 4;

    public Task<PairingAutoDetectResult> DetectAsync(PairingAutoDetectRequest request, CancellationToken cancellationToken = default)
        => Task.Run(() => Detect(request, cancellationToken), cancellationToken);

    private static PairingAutoDetectResult Detect(PairingAutoDetectRequest request, CancellationToken token)
    {
        var warnings = new List<string>();
        if (string.IsNullOrWhiteSpace(request.FolderPath) || !Directory.Exists(request.FolderPath))
        {
            warnings.Add("The folder does not exist.");
            return Empty(warnings);
        }

        var scan = PairingScanLimits.Normalize(request.Scan);
        var files = EnumerateFiles(request.FolderPath, scan.MaxDepth, token)
            .Where(path => !PairingFileSampler.IsApplicationArtifact(path))
            .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
            .ToList();
        var sample = PairingFileSampler.Sample(files, PairingScanLimits.NormalizeSampleLimit(request.SampleLimit), request.FolderPath);

        var types = new Dictionary<(string Extension, string Signature), int>();
        foreach (var file in sample)
        {
            token.ThrowIfCancellationRequested();
            var extension = Path.GetExtension(file).ToLowerInvariant();
            var signature = request.ReadFileBytes ? ReadSignature(file) : string.Empty;
            types[(extension, signature)] = types.TryGetValue((extension, signature), out var count) ? count + 1 : 1;
        }

        var detected = types
            .OrderByDescending(pair => pair.Value)
            .Select(pair => new DetectedFileType(pair.Key.Extension, pair.Key.Signature, pair.Value))
            .ToList();
        var extensions = detected.Select(type => type.Extension).Where(ext => ext.Length > 0).Distinct().ToList();
        var selection = new ProposedFileSelection(
            extensions.Count == 0 ? "*" : string.Join(";", extensions.Select(ext => "*" + ext)),
            string.Empty,
            string.Empty);
        if (sample.Count == 0)
        {
            warnings.Add("The folder holds no files to sample.");
        }

        return new PairingAutoDetectResult(sample.Count, detected, selection, "{}", [], [], warnings);
    }

    private static PairingAutoDetectResult Empty(List<string> warnings)
        => new(0, [], new ProposedFileSelection("*", string.Empty, string.Empty), "{}", [], [], warnings);

    private static IEnumerable<string> EnumerateFiles(string root, int maxDepth, CancellationToken token)
    {
        var options = new EnumerationOptions
        {
            RecurseSubdirectories = maxDepth != 0,
            IgnoreInaccessible = true,
            MaxRecursionDepth = maxDepth < 0 ? int.MaxValue : maxDepth,
        };
        foreach (var file in Directory.EnumerateFiles(root, "*", options))
        {
            token.ThrowIfCancellationRequested();
            yield return file;
        }
    }

    private static string ReadSignature(string file)
    {
        try
        {
            using var stream = File.OpenRead(file);
            var buffer = new byte[SignatureBytes];
            var read = stream.Read(buffer, 0, buffer.Length);
            return Convert.ToHexString(buffer, 0, read);
        }
        catch (IOException)
        {
            return string.Empty;
        }
        catch (UnauthorizedAccessException)
        {
            return string.Empty;
        }
    }
}
