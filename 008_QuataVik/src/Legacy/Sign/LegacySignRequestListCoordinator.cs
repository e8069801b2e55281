/*
 * Loads the batch of signature requests through the main form into a fresh list and writes an
 * "IDList" file-log entry with the count, or "0" on failure. The list is returned either way, so
 * callers must check the success flag before using it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

// Legacy-fixed: encapsulates original sign request-id loading flow.
internal sealed class LegacySignRequestListCoordinator
{
	private readonly MainForm _mainForm;
	private readonly FastLog _logger;

	internal LegacySignRequestListCoordinator(MainForm mainForm, FastLog logger)
	{
		_mainForm = mainForm;
		_logger = logger;
	}

	// Legacy-fixed: preserves original failure logging and early return semantics.
	internal async Task<(bool Success, List<SignatureRequest> Requests)> TryLoadAsync(SignProcessInfo signProcInfo)
	{
		var requests = new List<SignatureRequest>();
		_mainForm.WriteLogItem(LogFlag.SignIdList);
		if (!await _mainForm.GetSignatureIdListAsync(signProcInfo, requests))
		{
			_mainForm.IoFunc.WriteLogFile("IDList", "0");
			_mainForm.WriteLogItemStatus(LogFlag.Error);
			_logger.Fatal("stage=sign_load_requests code=REQUEST_ID_LIST_FAILED");
			return (false, requests);
		}

		// The count may be zero: an empty batch is still a success here.
		_mainForm.IoFunc.WriteLogFile("IDList", requests.Count.ToString());
		_mainForm.WriteLogItemStatus(LogFlag.Success);
		return (true, requests);
	}
}
