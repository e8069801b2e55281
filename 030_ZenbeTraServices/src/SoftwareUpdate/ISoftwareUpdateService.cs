using ZenbeTra.Models;

namespace ZenbeTra.Services.SoftwareUpdate;

public interface ISoftwareUpdateService
{
    bool IsBeta { get; }

    /// <summary>The latest version the server published, once asked.</summary>
    Cronos Cronos { get; }

    Task<bool> ExistsUpdate(CancellationTokenSource tokenSource = null);

    Task<bool> CheckLastVersion(CancellationTokenSource tokenSource = null);

    Task<bool> DownloadVersion(CancellationTokenSource tokenSource = null);
}
