/*
 * Runs the loaded signature requests in list order through a handler the caller supplies, awaiting
 * each before starting the next. After each result it asks the state coordinator to update the
 * settings-save flag and, where needed, to record the request's state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Legacy.Sign;

// Legacy-fixed: encapsulates original sign request iteration flow.
internal sealed class LegacySignRequestLoopCoordinator
{
	private readonly MainForm _mainForm;
	private readonly LegacySignRequestStateCoordinator _requestStateCoordinator;

	internal LegacySignRequestLoopCoordinator(
		MainForm mainForm,
		LegacySignRequestStateCoordinator requestStateCoordinator)
	{
		_mainForm = mainForm;
		_requestStateCoordinator = requestStateCoordinator;
	}

	// Legacy-fixed: preserves original per-request processing and save-settings toggling.
	internal async Task<bool> ProcessAsync(
		X509Certificate2 certificate,
		SignProcessInfo signProcInfo,
		List<SignatureRequest> requests,
		Func<X509Certificate2, SignProcessInfo, SignatureRequest, int, int, bool, Task<RequestState>> processRequestAsync)
	{
		// Starts true so that settings are saved along with the first successful request; the
		// state coordinator clears it after a success, so later requests skip that save.
		var saveSignatureSettings = true;
		_mainForm.UpdateProgressBar(0, 100, 0);

		for (var i = 0; i < requests.Count; i++)
		{
			var signRequestItem = requests[i];
			var reqState = await processRequestAsync(certificate, signProcInfo, signRequestItem, i, requests.Count, saveSignatureSettings);
			_requestStateCoordinator.UpdateSaveSettingsFlag(ref saveSignatureSettings, reqState);
			await _requestStateCoordinator.ApplyRequestStateIfNeededAsync(signProcInfo, signRequestItem.IdRequest, reqState);
		}

		_mainForm.UpdateProgressBar(100);
		// Returns true even when every request failed; per-request failures show only in the logs
		// and in the recorded request states.
		return true;
	}
}
