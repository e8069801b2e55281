/*
 * After each request, decides whether later requests should still save signature settings and
 * whether this request's outcome is written back through the context delegate.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

// Legacy-fixed: preserves original request-state transition behavior.
internal sealed class LegacySignRequestStateCoordinator
{
	private readonly LegacySignRequestStateContext _context;
	private readonly FastLog _logger;

	internal LegacySignRequestStateCoordinator(
		LegacySignRequestStateContext context,
		FastLog logger)
	{
		_context = context;
		_logger = logger;
	}

	/// <summary>
	/// Only a success clears the flag, and nothing sets it back, so settings are saved with the
	/// first success only; errors leave it true.
	/// </summary>
	internal void UpdateSaveSettingsFlag(ref bool saveSignatureSettings, RequestState reqState)
	{
		if (reqState == RequestState.Success)
		{
			saveSignatureSettings = false;
		}
	}

	internal async Task ApplyRequestStateIfNeededAsync(SignProcessInfo signProcInfo, Guid requestId, RequestState reqState)
	{
		if (ShouldSkipRequestStateUpdate(signProcInfo.Status, reqState))
		{
			return;
		}

		if (!await _context.SetRequestStateAsync(requestId, signProcInfo, reqState))
		{
			_logger.Error("stage=sign_request_state code=SET_STATE_FAILED status={Status} requestId={RequestId} requestState={RequestState}", signProcInfo.Status, requestId, reqState);
		}
	}

	/// <summary>
	/// Successful contract requests are not written back; failures and all document-profile
	/// outcomes are.
	/// </summary>
	private static bool ShouldSkipRequestStateUpdate(SignProfileType status, RequestState reqState)
	{
		return status == SignProfileType.Contract && reqState == RequestState.Success;
	}
}
