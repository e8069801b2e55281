using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal static class LegacySignDependencyFactory
{
    /// <summary>
    /// Builds the whole signing graph once; the PDF signature service and the logger are shared by
    /// the document and contract coordinators.
    /// </summary>
    internal static LegacySignDependencyBundle Create(MainForm mainForm, FastLog logger)
    {
        var pdfSignatureService = new LegacyPdfSignatureService(logger);
        var pdfDocumentAppearanceCoordinator = new LegacyPdfDocumentSignatureAppearanceCoordinator(logger);
        var pdfDocumentSignCoordinator = new LegacyPdfDocumentSignCoordinator(
            pdfSignatureService,
            pdfDocumentAppearanceCoordinator,
            logger);
        var pdfContractPlacementCoordinator = new LegacyPdfContractSignaturePlacementCoordinator();
        var pdfContractFieldNameAllocator = new LegacyPdfContractSignatureFieldNameAllocator();
        var pdfContractSignCoordinator = new LegacyPdfContractSignCoordinator(
            pdfSignatureService,
            pdfContractPlacementCoordinator,
            pdfContractFieldNameAllocator,
            logger);
        // The pipeline reaches the form only through these delegates, so it can be built without
        // direct access to the form.
        var requestPipeline = new LegacySignRequestPipeline(new LegacySignPipelinePorts
        {
            SetInfoDialogProgress = (current, total) => mainForm.Dlg.SetInfoDlgText(current, total),
            WriteLogFile = (name, value) => mainForm.IoFunc.WriteLogFile(name, value),
            WriteLogItem = (flag, parameters) => mainForm.WriteLogItem(flag, parameters ?? Array.Empty<object>()),
            WriteLogItemStatus = flag => mainForm.WriteLogItemStatus(flag),
            ReadSignDataAsync = (idOwner, idDocument, processInfo, data) =>
                mainForm.ReadSignDataAsync(idOwner, idDocument, processInfo, data),
            AddSignTagAsync = (idFile, tags, processInfo) => mainForm.AddSignTagAsync(idFile, tags, processInfo)
        }, logger);
        var requestStateCoordinator = new LegacySignRequestStateCoordinator(new LegacySignRequestStateContext
        {
            SetRequestStateAsync = (requestId, signProcInfo, state) =>
                mainForm.SetSignRequestStateAsync(requestId, signProcInfo, state)
        }, logger);
        var certificatePreparationCoordinator = new LegacySignCertificatePreparationCoordinator(mainForm, logger);
        var certificateInfoCoordinator = new LegacySignCertificateInfoCoordinator();
        var requestListCoordinator = new LegacySignRequestListCoordinator(mainForm, logger);
        var requestLoopCoordinator = new LegacySignRequestLoopCoordinator(mainForm, requestStateCoordinator);
        var signProcessCoordinator = new LegacySignProcessCoordinator(logger);
        var signPersistenceGateway = new MainFormSignPersistenceGateway(mainForm, logger);
        var contractOwnerResolver = new LegacyContractOwnerResolver(logger);
        var requestExecutor = new LegacySignRequestExecutor(
            requestPipeline,
            signPersistenceGateway,
            pdfDocumentSignCoordinator,
            pdfContractSignCoordinator,
            contractOwnerResolver);
        // Only Sign and Contract have handlers; any other profile type ends in Error in the map.
        var profileHandlerMap = new LegacySignProfileHandlerMap(
            new Dictionary<SignProfileType, LegacySignProfileRequestHandler>
            {
                [SignProfileType.Sign] = (cert, processInfo, request, index, max, saveSignatureSettings) =>
                    requestExecutor.ProcessDocumentItem(cert, processInfo, request, index, max, saveSignatureSettings),
                [SignProfileType.Contract] = (cert, processInfo, request, index, max, saveSignatureSettings) =>
                    requestExecutor.ProcessContractItem(cert, processInfo, request, index, max, saveSignatureSettings)
            },
            logger);

        return new LegacySignDependencyBundle
        {
            PdfSignatureService = pdfSignatureService,
            PdfDocumentSignatureAppearanceCoordinator = pdfDocumentAppearanceCoordinator,
            PdfDocumentSignCoordinator = pdfDocumentSignCoordinator,
            PdfContractSignaturePlacementCoordinator = pdfContractPlacementCoordinator,
            PdfContractSignatureFieldNameAllocator = pdfContractFieldNameAllocator,
            PdfContractSignCoordinator = pdfContractSignCoordinator,
            SignRequestPipeline = requestPipeline,
            ProfileHandlerMap = profileHandlerMap,
            RequestStateCoordinator = requestStateCoordinator,
            CertificatePreparationCoordinator = certificatePreparationCoordinator,
            CertificateInfoCoordinator = certificateInfoCoordinator,
            RequestListCoordinator = requestListCoordinator,
            RequestLoopCoordinator = requestLoopCoordinator,
            SignProcessCoordinator = signProcessCoordinator,
            SignPersistenceGateway = signPersistenceGateway,
            ContractOwnerResolver = contractOwnerResolver,
            RequestExecutor = requestExecutor
        };
    }
}

internal sealed class LegacySignDependencyBundle
{
    public required LegacyPdfSignatureService PdfSignatureService { get; init; }

    public required LegacyPdfDocumentSignatureAppearanceCoordinator PdfDocumentSignatureAppearanceCoordinator { get; init; }

    public required LegacyPdfDocumentSignCoordinator PdfDocumentSignCoordinator { get; init; }

    public required LegacyPdfContractSignaturePlacementCoordinator PdfContractSignaturePlacementCoordinator { get; init; }

    public required LegacyPdfContractSignatureFieldNameAllocator PdfContractSignatureFieldNameAllocator { get; init; }

    public required LegacyPdfContractSignCoordinator PdfContractSignCoordinator { get; init; }

    public required LegacySignRequestPipeline SignRequestPipeline { get; init; }

    public required LegacySignProfileHandlerMap ProfileHandlerMap { get; init; }

    public required LegacySignRequestStateCoordinator RequestStateCoordinator { get; init; }

    public required LegacySignCertificatePreparationCoordinator CertificatePreparationCoordinator { get; init; }

    public required LegacySignCertificateInfoCoordinator CertificateInfoCoordinator { get; init; }

    public required LegacySignRequestListCoordinator RequestListCoordinator { get; init; }

    public required LegacySignRequestLoopCoordinator RequestLoopCoordinator { get; init; }

    public required LegacySignProcessCoordinator SignProcessCoordinator { get; init; }

    public required ILegacySignPersistenceGateway SignPersistenceGateway { get; init; }

    public required LegacyContractOwnerResolver ContractOwnerResolver { get; init; }

    public required LegacySignRequestExecutor RequestExecutor { get; init; }
}
