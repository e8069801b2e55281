using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal sealed class LegacySignCertificateInfoCoordinator
{
    /// <summary>
    /// Any exception from the viewer is logged and reported as false instead of being propagated.
    /// </summary>
    internal async Task<bool> ViewAsync(SignProcessInfo signProcessInfo, LegacySignCertificateInfoContext context)
    {
        try
        {
            return await context.ViewCertificateInfoAsync(signProcessInfo);
        }
        catch (Exception ex)
        {
            context.LogFatal(ex);
            return false;
        }
    }
}

internal sealed class LegacySignCertificateInfoContext
{
    public required Func<CertProcessInfo, Task<bool>> ViewCertificateInfoAsync { get; init; }

    public required Action<Exception> LogFatal { get; init; }
}
