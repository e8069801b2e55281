using System.Reflection;
using Newtonsoft.Json;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services;

/// <summary>
/// Sends the device's audit snapshot (the "Audit:Snapshot:*" values the app keeps in its
/// configuration) to the server. A request is coalesced: several requests close together send once.
/// </summary>
internal sealed class AuditSnapshotPublisher : IAuditSnapshotPublisher
{
    private static readonly TimeSpan CoalesceDelay = TimeSpan.FromSeconds(2);
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IAppConfig _appConfig;
    private readonly IApiCoreHelper _apiCoreHelper;
    private int _pending;

    public AuditSnapshotPublisher(IAppConfig appConfig, IApiCoreHelper apiCoreHelper)
    {
        _appConfig = appConfig;
        _apiCoreHelper = apiCoreHelper;
    }

    public void RequestPublish()
    {
        if (Interlocked.Exchange(ref _pending, 1) == 1)
        {
            return;
        }

        _ = Task.Run(async () =>
        {
            await Task.Delay(CoalesceDelay).ConfigureAwait(false);
            Interlocked.Exchange(ref _pending, 0);
            try
            {
                await PublishNowAsync(CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Audit snapshot publish failed.");
            }
        });
    }

    /// <summary>False when the device has no id yet or the server refused the snapshot.</summary>
    public Task<bool> PublishNowAsync(CancellationToken token)
    {
        var rawId = _appConfig.Get<string>("Device:Id") ?? _appConfig.Get<string>("Local:DeviceId");
        if (!Guid.TryParse(rawId, out var deviceId) || deviceId == Guid.Empty)
        {
            return Task.FromResult(false);
        }

        var snapshot = new SortedDictionary<string, object?>(StringComparer.Ordinal);
        foreach (var field in typeof(AuditSnapshotKeys).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (field.GetValue(null) is string key)
            {
                snapshot[key] = _appConfig.Get<object?>(key);
            }
        }

        var publicCert = _appConfig.Get<string>("Device:publicCert") ?? string.Empty;
        return _apiCoreHelper.UpsertDeviceAuditSnapshotAsync(deviceId, publicCert, JsonConvert.SerializeObject(snapshot), token);
    }
}
