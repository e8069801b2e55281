using System.Security.Cryptography.X509Certificates;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal sealed class LegacySignProcessCoordinator
{
    private readonly FastLog _logger;

    internal LegacySignProcessCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns false only when no certificate was obtained; a failure to load requests still
    /// returns true, with completion set to false.
    /// </summary>
    internal async Task<bool> ProcessAsync(SignProcessInfo signProcInfo, LegacySignProcessContext context)
    {
        context.WriteLogItem(LogFlag.SignInit);
        var certificateResult = await context.TryPrepareCertificateAsync(signProcInfo);
        if (!certificateResult.Success)
        {
            context.SetComplete(false);
            _logger.Error(
                "stage=sign_process code=CERT_PREPARE_FAILED");
            return false;
        }

        // This check covers a preparer that reports success but gives no certificate.
        if (certificateResult.Certificate == null)
        {
            context.SetComplete(false);
            _logger.Error("stage=sign_process code=CERTIFICATE_NULL");
            return false;
        }

        var requestsResult = await context.TryLoadSignatureRequestsAsync(signProcInfo);
        if (!requestsResult.Success)
        {
            context.SetComplete(false);
            return true;
        }

        // The request list is non-null here because the load reported success.
        var success = await context.ProcessSignatureRequestsAsync(
            certificateResult.Certificate,
            signProcInfo,
            requestsResult.SignatureRequests!);
        context.SetComplete(success);
        return true;
    }
}

internal sealed class LegacySignProcessContext
{
    public required Action<LogFlag> WriteLogItem { get; init; }

    public required Action<bool> SetComplete { get; init; }

    public required Func<SignProcessInfo, Task<(bool Success, X509Certificate2? Certificate)>> TryPrepareCertificateAsync { get; init; }

    public required Func<SignProcessInfo, Task<(bool Success, List<SignatureRequest>? SignatureRequests)>> TryLoadSignatureRequestsAsync { get; init; }

    public required Func<X509Certificate2, SignProcessInfo, List<SignatureRequest>, Task<bool>> ProcessSignatureRequestsAsync { get; init; }
}
