using RecordingService.Server;
using ZenbeTra.Models.WebRecording;
using ZenbeTra.Services.CloudStorage;
using ZenbeTra.WebRecording;

namespace ZenbeTra.Tests;

public class CloudStorageTests : IDisposable
{
    private readonly RecordingServer _server = new();
    private readonly string _cache = Directory.CreateTempSubdirectory("zenbetra-cloud").FullName;

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_cache, true);
    }

    [Fact]
    public async Task ListsAndDownloadsTheRecordingsOfAPeriod()
    {
        var day = new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc);
        _server.AddRecording("SUB1", "AB1", "k1", day.AddHours(8), "video-1"u8.ToArray(), "thumb-1"u8.ToArray());
        _server.AddRecording("SUB1", "AB1", "k2", day.AddDays(1), "video-2"u8.ToArray(), "thumb-2"u8.ToArray());
        _server.AddRecording("SUB2", "CD2", "k3", day.AddHours(9), "video-3"u8.ToArray(), "thumb-3"u8.ToArray());
        var cloud = new CloudStorageService(new RecordingServiceClient(new HttpClient { BaseAddress = _server.BaseAddress }, _cache));

        var storage = Assert.Single(await cloud.GetStorageData("SUB1"));
        Assert.Equal(("AB1", 14L), (storage.SerialNumber, storage.UsedBytes));

        var list = await cloud.GetRecordList("SUB1", day, day.AddHours(23));
        var record = Assert.Single(list.Records);
        Assert.Equal("k1", record.StorageKey);
        Assert.Equal(day.AddHours(8), record.StartedRecordingAt.ToUniversalTime());

        var video = await cloud.DownloadVideo(record.StorageKey);
        Assert.Equal("video-1"u8.ToArray(), File.ReadAllBytes(video));

        await cloud.DownloadThumbnail(record);
        Assert.True(record.HasCache);
        Assert.Equal("thumb-1"u8.ToArray(), File.ReadAllBytes(record.PathThumbnail));

        await Assert.ThrowsAsync<HttpRequestException>(() => cloud.DownloadVideo("missing"));
    }
}
