using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal sealed class LegacySignProfileHandlerMap
{
    private readonly IReadOnlyDictionary<SignProfileType, LegacySignProfileRequestHandler> _handlers;
    private readonly FastLog _logger;

    internal LegacySignProfileHandlerMap(
        IReadOnlyDictionary<SignProfileType, LegacySignProfileRequestHandler> handlers,
        FastLog logger)
    {
        _handlers = handlers;
        _logger = logger;
    }

    /// <summary>
    /// An unmapped profile status is logged and gives Error instead of throwing.
    /// </summary>
    internal async Task<RequestState> ExecuteAsync(
        SignProfileType status,
        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate,
        SignProcessInfo signProcInfo,
        SignatureRequest request,
        int index,
        int max,
        bool saveSignatureSettings)
    {
        if (_handlers.TryGetValue(status, out var handler))
        {
            return await handler(certificate, signProcInfo, request, index, max, saveSignatureSettings);
        }

        _logger.Fatal(
            "stage=sign_process_request code=UNSUPPORTED_PROFILE status={Status} requestId={RequestId}",
            status,
            request.IdRequest);
        return RequestState.Error;
    }
}
