using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;

namespace QuataVik.Tests;

/// <summary>Metadata extraction and the pairing preview, as the daemon answers its commands.</summary>
public sealed class PairingCommandTests
{
    [Fact]
    public async Task The_daemon_previews_pairing_and_probes_a_file_of_the_profile_folder()
    {
        var folder = Directory.CreateTempSubdirectory("quatavik-pairing-").FullName;
        foreach (var (name, birthNumber) in new[] { ("novak", "8501011234"), ("svoboda", "9002021235"), ("dvorak", "7803031236") })
        {
            File.WriteAllText(Path.Combine(folder, $"{birthNumber}_{name}.txt"), "scan of " + name);
        }

        // The extraction document the watcher wrote for one of them is the program's own, no patient file.
        Directory.CreateDirectory(Path.Combine(folder, "_extraction"));
        File.WriteAllText(Path.Combine(folder, "_extraction", "8501011234_novak.txt.json"), "{\"file\": {\"relativePath\": \"8501011234_novak.txt\"}}");

        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        var config = services.GetRequiredService<IAppConfig>();
        config.Set("ExternalDataProfiles:0:Path", folder);
        config.Set("ExternalDataProfiles:0:SyncRole", "SOURCE");
        config.Set("ExternalDataProfiles:0:Bucket", "clinic");
        var processor = services.GetRequiredService<DaemonCommandProcessor>();

        var preview = await processor.ProcessAsync(Command("GetPairingPreview", null), CancellationToken.None);
        var probe = await processor.ProcessAsync(Command("ProbeFile", new Dictionary<string, object?> { ["path"] = Path.Combine(folder, "8501011234_novak.txt") }), CancellationToken.None);

        Assert.True(preview.Success, preview.Message);
        var previewJson = JsonSerializer.SerializeToNode(preview.Payload)!;
        Assert.Equal(3, (int)previewJson["filesScanned"]!);
        Assert.Equal("*.txt", (string?)previewJson["selection"]!["fileMask"]);
        Assert.Equal(3, (int)previewJson["detectedTypes"]![0]!["count"]!);
        // The birth numbers in the file names are proposed as the patient's personal id.
        var rule = previewJson["rules"]!.AsArray().Single()!;
        Assert.Equal("filename-personal-id", (string?)rule["ruleId"]);
        Assert.Equal(3, (int)rule["filesWithValue"]!);
        Assert.Equal("High", (string?)rule["confidence"]);
        // The pairing editor takes the proposal in as a valid policy.
        var proposal = await services.GetRequiredService<IPairingAutoDetectService>().DetectAsync(new PairingAutoDetectRequest(folder));
        var imported = PairingPolicyJson.Import(proposal.ProposedDataTypeJson);
        Assert.True(imported.IsSuccess, string.Join(" ", imported.Errors));

        // The envelope sent back carries the file's metadata, with no local path in it.
        Assert.True(probe.Success, probe.Message);
        var envelope = JsonSerializer.SerializeToNode(probe.Payload)!["fileMetadataEnvelope"]!;
        Assert.Equal("8501011234_novak.txt", (string?)envelope["file"]!["relativePath"]);
        Assert.Equal(13, (int)envelope["sourceExtractors"]!["metadata"]!["filepath.FileSizeBytes"]!);
        Assert.DoesNotContain(folder, envelope.ToJsonString());

        var missing = await processor.ProcessAsync(Command("ProbeFile", new Dictionary<string, object?> { ["path"] = Path.Combine(folder, "none.txt") }), CancellationToken.None);
        Assert.False(missing.Success);
    }

    private static DaemonCommandEnvelopeDto Command(string type, object? payload) => new()
    {
        SchemaVersion = "v1",
        MessageId = Guid.NewGuid().ToString("D"),
        CorrelationId = Guid.NewGuid().ToString("D"),
        CommandType = type,
        TimestampUtc = DateTime.UtcNow,
        Payload = payload,
    };
}
