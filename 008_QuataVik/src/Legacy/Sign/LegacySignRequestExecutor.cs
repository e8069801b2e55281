using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Legacy.Sign;

// Legacy-fixed: owns sign request execution strategy for document/contract profiles.
internal sealed class LegacySignRequestExecutor
{
	private readonly LegacySignRequestPipeline _signRequestPipeline;
	private readonly ILegacySignPersistenceGateway _signPersistenceGateway;
	private readonly LegacyPdfDocumentSignCoordinator _pdfDocumentSignCoordinator;
	private readonly LegacyPdfContractSignCoordinator _pdfContractSignCoordinator;
	private readonly LegacyContractOwnerResolver _contractOwnerResolver;

	internal LegacySignRequestExecutor(
		LegacySignRequestPipeline signRequestPipeline,
		ILegacySignPersistenceGateway signPersistenceGateway,
		LegacyPdfDocumentSignCoordinator pdfDocumentSignCoordinator,
		LegacyPdfContractSignCoordinator pdfContractSignCoordinator,
		LegacyContractOwnerResolver contractOwnerResolver)
	{
		_signRequestPipeline = signRequestPipeline;
		_signPersistenceGateway = signPersistenceGateway;
		_pdfDocumentSignCoordinator = pdfDocumentSignCoordinator;
		_pdfContractSignCoordinator = pdfContractSignCoordinator;
		_contractOwnerResolver = contractOwnerResolver;
	}

	// Legacy-fixed: document profile keeps original document sign and save flow.
	internal async Task<RequestState> ProcessDocumentItem(
		X509Certificate2 certificate,
		SignProcessInfo signProcInfo,
		SignatureRequest signRequestItem,
		int index,
		int max,
		bool saveSignatureSettings)
	{
		return await _signRequestPipeline.ExecuteAsync(
			certificate,
			signProcInfo,
			signRequestItem,
			index,
			max,
			saveSignatureSettings,
			(sourceData, signatureDate) =>
			{
				// The document signer is synchronous, so its result is wrapped in a completed task
				// to fit the pipeline's async sign delegate.
				var (status, outputData) = _pdfDocumentSignCoordinator.SignDocument(
					sourceData,
					certificate,
					signProcInfo,
					signatureDate);
				return System.Threading.Tasks.Task.FromResult<(ProcessSignature Status, byte[] OutputData)>((status, outputData));
			},
			outputData => _signPersistenceGateway.SaveSignedDocumentAsync(signRequestItem, signProcInfo, outputData),
			(cert, procInfo, contractOwnerId) => _signPersistenceGateway.SaveSignatureSettingsAsync(cert, procInfo, contractOwnerId));
	}

	// Legacy-fixed: contract profile resolves owner/admin before signing; each contract is signed from its own downloaded PDF.
	internal async Task<RequestState> ProcessContractItem(
		X509Certificate2 certificate,
		SignProcessInfo signProcInfo,
		SignatureRequest signRequestItem,
		int index,
		int max,
		bool saveSignatureSettings)
	{
		// If owner or admin cannot be resolved, the request fails before any progress update,
		// logging or download happens.
		if (!_contractOwnerResolver.TryResolve(signProcInfo, signRequestItem, out var idMasterAdmin, out var idMasterOwner))
		{
			return RequestState.Error;
		}

		return await _signRequestPipeline.ExecuteAsync(
			certificate,
			signProcInfo,
			signRequestItem,
			index,
			max,
			saveSignatureSettings,
			async (sourceData, _) =>
			{
				// The previous request's output is not passed on, so a later contract of the batch
				// is signed from its own document. The signature date is not used on this path.
				var (status, outputData) = await _pdfContractSignCoordinator.SignContractAsync(
					sourceData,
					null,
					certificate,
					signProcInfo);
				return (status, outputData);
			},
			outputData => _signPersistenceGateway.SaveSignedContractAsync(
				signRequestItem,
				signProcInfo,
				idMasterAdmin,
				idMasterOwner,
				outputData),
				(cert, procInfo, contractOwnerId) => _signPersistenceGateway.SaveSignatureSettingsAsync(cert, procInfo, contractOwnerId));
	}

}
