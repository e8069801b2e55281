using ZenbeTra.Models.WebRecording;
using ZenbeTra.WebRecording.Responses;

namespace ZenbeTra.Services.CloudStorage;

/// <summary>
/// The recordings a subscription keeps in the cloud: storage use, lists, videos and thumbnails.
/// </summary>
public interface ICloudStorageService
{
    Task<StorageData[]> GetStorageData(string subscriptionCode);

    Task<RecordListResponse> GetRecordList(string subscriptionCode, DateTime? initialDate = null, DateTime? finalDate = null, string storageId = null, int page = 1, int limit = 50);

    Task<string> DownloadVideo(string storageKey);

    Task DownloadThumbnail(RecordData recordData);
}
