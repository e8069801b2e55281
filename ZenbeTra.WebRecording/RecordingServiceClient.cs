using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using ZenbeTra.Models.WebRecording;
using ZenbeTra.WebRecording.Responses;

namespace ZenbeTra.WebRecording.Responses
{
    /// <summary>A page of cloud recordings and how many there are in all.</summary>
    public class RecordListResponse
    {
        [JsonPropertyName("records")] public RecordData[] Records { get; set; } = Array.Empty<RecordData>();
        [JsonPropertyName("total")] public int Total { get; set; }
        [JsonPropertyName("page")] public int Page { get; set; }
    }
}

namespace ZenbeTra.WebRecording
{
    /// <summary>
    /// The cloud recording service of a subscription: storage use, recordings by period, and
    /// their videos and thumbnails, downloaded into a local cache folder.
    /// </summary>
    public interface IRecordingServiceClient
    {
        Task<StorageData[]> GetStorageData(string subscriptionCode);

        Task<RecordListResponse> GetRecordList(string subscriptionCode, DateTime? initialDate = null, DateTime? finalDate = null, string storageId = null, int page = 1, int limit = 50);

        /// <summary>Downloads the video into the cache; gives its file path.</summary>
        Task<string> DownloadVideo(string storageKey);

        /// <summary>Downloads the thumbnail into the cache and sets PathThumbnail and HasCache.</summary>
        Task DownloadThumbnail(RecordData recordData);
    }

    /// <summary>JSON over HTTP to the service at the client's BaseAddress (a setting of the host).</summary>
    public class RecordingServiceClient : IRecordingServiceClient
    {
        private readonly HttpClient _client;
        private readonly string _cacheFolder;

        public RecordingServiceClient(HttpClient client, string cacheFolder)
        {
            _client = client;
            _cacheFolder = cacheFolder;
            Directory.CreateDirectory(cacheFolder);
        }

        public async Task<StorageData[]> GetStorageData(string subscriptionCode)
            => await _client.GetFromJsonAsync<StorageData[]>($"storages?subscriptionCode={Uri.EscapeDataString(subscriptionCode)}");

        public async Task<RecordListResponse> GetRecordList(string subscriptionCode, DateTime? initialDate = null, DateTime? finalDate = null, string storageId = null, int page = 1, int limit = 50)
        {
            var query = $"records?subscriptionCode={Uri.EscapeDataString(subscriptionCode)}&page={page}&limit={limit}";
            if (initialDate is not null)
                query += "&initialDate=" + Uri.EscapeDataString(initialDate.Value.ToString("o", CultureInfo.InvariantCulture));
            if (finalDate is not null)
                query += "&finalDate=" + Uri.EscapeDataString(finalDate.Value.ToString("o", CultureInfo.InvariantCulture));
            if (storageId is not null)
                query += "&storageId=" + Uri.EscapeDataString(storageId);
            return await _client.GetFromJsonAsync<RecordListResponse>(query);
        }

        public async Task<string> DownloadVideo(string storageKey)
        {
            var path = Path.Combine(_cacheFolder, $"{storageKey}.mp4");
            await Download($"videos/{Uri.EscapeDataString(storageKey)}", path);
            return path;
        }

        public async Task DownloadThumbnail(RecordData recordData)
        {
            var path = Path.Combine(_cacheFolder, $"{recordData.StorageKey}.jpg");
            await Download(recordData.ThumbnailUrl, path);
            recordData.PathThumbnail = path;
            recordData.HasCache = true;
        }

        private async Task Download(string address, string path)
        {
            using var response = await _client.GetAsync(address);
            response.EnsureSuccessStatusCode();
            await using var file = File.Create(path);
            await response.Content.CopyToAsync(file);
        }
    }
}
