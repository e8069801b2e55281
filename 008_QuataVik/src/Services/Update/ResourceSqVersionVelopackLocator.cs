using Velopack;
using Velopack.Locators;
using Velopack.Logging;

namespace QuataVik.Services.Update;

/// <summary>
/// The platform locator with the installed version, app id and channel read from the bundled
/// "sq.version" (macOS bundles that the platform locator cannot place).
/// </summary>
internal sealed class ResourceSqVersionVelopackLocator : IVelopackLocator
{
    private readonly IVelopackLocator _inner;
    private readonly string? _appId;
    private readonly string? _channel;

    public ResourceSqVersionVelopackLocator(IVelopackLocator inner, SemanticVersion version, string? appId, string? channel)
    {
        _inner = inner;
        CurrentlyInstalledVersion = version;
        _appId = appId;
        _channel = channel;
    }

    public SemanticVersion? CurrentlyInstalledVersion { get; }
    public string? AppId => string.IsNullOrWhiteSpace(_appId) ? _inner.AppId : _appId;
    public string? Channel => string.IsNullOrWhiteSpace(_channel) ? _inner.Channel : _channel;
    public string? RootAppDir => _inner.RootAppDir;
    public string? PackagesDir => _inner.PackagesDir;
    public string? AppTempDir => _inner.AppTempDir;
    public string? UpdateExePath => _inner.UpdateExePath;
    public string? AppContentDir => _inner.AppContentDir;
    public string? AppUserModelId => _inner.AppUserModelId;
    public bool IsPortable => _inner.IsPortable;
    public string? ThisExeRelativePath => _inner.ThisExeRelativePath;
    public IVelopackLogger Log => _inner.Log;
    public IProcessImpl Process => _inner.Process;

    public List<VelopackAsset> GetLocalPackages() => _inner.GetLocalPackages();
    public VelopackAsset? GetLatestLocalFullPackage() => _inner.GetLatestLocalFullPackage();
    public Guid? GetOrCreateStagedUserId() => _inner.GetOrCreateStagedUserId();
    public void AddLogger(IVelopackLogger logger) => _inner.AddLogger(logger);
}
