/*
 * Runs one signature request through download, sign, upload, tagging and an optional settings
 * save, with the sign and save steps supplied by the caller as delegates. Each step writes a
 * file-log entry of "1" or "0" and an on-screen status, and the first failure returns
 * RequestState.Error. Exceptions are caught and also mapped to Error, so callers never see them.
 * LastSourceData and LastOutputData keep the bytes of the most recent request across calls on the
 * same instance.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

// Legacy-fixed: coordinates shared sign steps while preserving legacy log ordering and status codes.
internal sealed class LegacySignRequestPipeline
{
	private readonly LegacySignPipelinePorts _ports;
	private readonly FastLog _logger;

	internal LegacySignRequestPipeline(
		LegacySignPipelinePorts ports,
		FastLog logger)
	{
		_ports = ports;
		_logger = logger;
	}

	/// <summary>
	/// Passed back into ReadSignDataAsync on the next request, so the port sees the previous
	/// download; it is overwritten with each read result, failed reads included.
	/// </summary>
	internal byte[]? LastSourceData { get; private set; }
	internal byte[]? LastOutputData { get; private set; }

	// Legacy-fixed: executes download -> sign -> upload -> optional settings save.
	internal async Task<RequestState> ExecuteAsync(
		X509Certificate2 certificate,
		SignProcessInfo signProcInfo,
		SignatureRequest signRequestItem,
		int index,
		int max,
		bool saveSignatureSettings,
		Func<byte[], DateTime, Task<(ProcessSignature Status, byte[] OutputData)>> signAsync,
		Func<byte[], Task<(bool Success, Guid SavedDocumentId)>> saveAsync,
		Func<X509Certificate2, SignProcessInfo, Guid, Task<bool>> saveSettingsAsync)
	{
		try
		{
			// The index is zero-based but shown one-based, so the third of five requests (index 2)
			// appears as 3 of 5.
			_ports.SetInfoDialogProgress(index + 1, max);
			_ports.WriteLogFile("Document", signRequestItem.IdDocument.ToString());
			var paramData = new object[] { index + 1, max };
			_ports.WriteLogItem(LogFlag.SignDataDownload, paramData);

			var (readSuccess, readData) = await _ports.ReadSignDataAsync(
				signRequestItem.IdOwner,
				signRequestItem.IdDocument,
				signProcInfo,
				LastSourceData);
			LastSourceData = readData;
			if (!readSuccess)
			{
				_ports.WriteLogFile("ReadData", "0");
				_ports.WriteLogItemStatus(LogFlag.Error);
				_logger.Fatal("stage=sign_pipeline_download code=DOWNLOAD_FAILED requestId={RequestId} documentId={DocumentId}", signRequestItem.IdRequest, signRequestItem.IdDocument);
				return RequestState.Error;
			}

			_ports.WriteLogFile("ReadData", "1");
			_ports.WriteLogItemStatus(LogFlag.Success);
			_ports.WriteLogItem(LogFlag.SignSignature, paramData);

			// Signs the bytes just stored from the download and passes the request's own signature
			// date, which a sign delegate may ignore.
			var (signature, outputData) = await signAsync(LastSourceData, signRequestItem.SignatureDate);
			// Stored before the status is checked, so even a failed signature's output is kept.
			LastOutputData = outputData;
			var context = new LegacySignRequestCompletionContext
			{
				Certificate = certificate,
				SignProcInfo = signProcInfo,
				SignRequestItem = signRequestItem,
				ParamData = paramData,
				SaveSignatureSettings = saveSignatureSettings,
				OutputData = LastOutputData,
				SaveAsync = saveAsync,
				SaveSettingsAsync = saveSettingsAsync
			};

			return await CompleteRequestAsync(signature, context);
		}
		catch (Exception ex)
		{
			// Also covers exceptions thrown by the three delegates, including the save and
			// settings steps run inside CompleteRequestAsync.
			_logger.Fatal(ex, "stage=sign_pipeline code=UNHANDLED_EXCEPTION requestId={RequestId} documentId={DocumentId}", signRequestItem.IdRequest, signRequestItem.IdDocument);
			return RequestState.Error;
		}
	}

	// Legacy-fixed: preserves success/error completion behavior and post-save upload log branching.
	private async Task<RequestState> CompleteRequestAsync(
		ProcessSignature signature,
		LegacySignRequestCompletionContext context)
	{
		// Only Ok and AlreadySigned go on; every other ProcessSignature value counts as a sign
		// failure.
		if (signature is not (ProcessSignature.Ok or ProcessSignature.AlreadySigned))
		{
			_ports.WriteLogFile("Signature", "0");
			_ports.WriteLogItemStatus(LogFlag.Error);
			_logger.Error("stage=sign_pipeline_sign code=SIGN_FAILED requestId={RequestId} documentId={DocumentId}", context.SignRequestItem.IdRequest, context.SignRequestItem.IdDocument);
			return RequestState.Error;
		}

		_ports.WriteLogFile("Signature", "1");
		_ports.WriteLogItemStatus(LogFlag.Success);
		if (signature == ProcessSignature.AlreadySigned)
		{
			// An already signed document is logged here and again after upload, yet it is still
			// uploaded and tagged like a new signature.
			_ports.WriteLogItem(LogFlag.SignAlreadySigned, null);
		}

		_ports.WriteLogItem(LogFlag.SignDataUpload, context.ParamData);

		var (uploadSuccess, savedDocumentId) = await context.SaveAsync(context.OutputData);
		if (!uploadSuccess)
		{
			_ports.WriteLogFile("SaveData", "0");
			_ports.WriteLogItemStatus(LogFlag.Error);
			_logger.Fatal("stage=sign_pipeline_upload code=UPLOAD_FAILED requestId={RequestId} documentId={DocumentId}", context.SignRequestItem.IdRequest, context.SignRequestItem.IdDocument);
			return RequestState.Error;
		}

		_ports.WriteLogFile("SaveData", "1");
		_ports.WriteLogItemStatus(LogFlag.Success);
		_ports.WriteLogItem(signature == ProcessSignature.AlreadySigned ? LogFlag.SignAlreadySigned : LogFlag.SignOk, context.ParamData);

		// Tagging and the settings save run only after a successful upload, and their outcomes do
		// not change the returned Success.
		await _ports.AddSignTagAsync(savedDocumentId, context.SignProcInfo.TagList, context.SignProcInfo);
		if (context.SaveSignatureSettings)
		{
			await context.SaveSettingsAsync(context.Certificate, context.SignProcInfo, context.SignRequestItem.IdOwner);
		}

		return RequestState.Success;
	}
}
