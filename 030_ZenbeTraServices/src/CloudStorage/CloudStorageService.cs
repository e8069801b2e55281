/*
 * Passes storage, record list, video download and thumbnail download requests straight to the
 * recording service client and returns its results unchanged.
 */
using ZenbeTra.Models.WebRecording;
using ZenbeTra.WebRecording;
using ZenbeTra.WebRecording.Responses;

namespace ZenbeTra.Services.CloudStorage;

public class CloudStorageService : ICloudStorageService
{
	private IRecordingServiceClient _recordingServiceClient;

	public CloudStorageService(IRecordingServiceClient recordingServiceClient)
	{
		_recordingServiceClient = recordingServiceClient;
	}

	public async Task<StorageData[]> GetStorageData(string subscriptionCode)
	{
		return await _recordingServiceClient.GetStorageData(subscriptionCode);
	}

	/// <summary>
	/// By default the first page of up to 50 records is requested, with null dates and a null
	/// storage id.
	/// </summary>
	public async Task<RecordListResponse> GetRecordList(string subscriptionCode, DateTime? initialDate = null, DateTime? finalDate = null, string storageId = null, int page = 1, int limit = 50)
	{
		return await _recordingServiceClient.GetRecordList(subscriptionCode, initialDate, finalDate, storageId, page, limit);
	}

	public async Task<string> DownloadVideo(string storageKey)
	{
		return await _recordingServiceClient.DownloadVideo(storageKey);
	}

	public async Task DownloadThumbnail(RecordData recordData)
	{
		await _recordingServiceClient.DownloadThumbnail(recordData);
	}
}
