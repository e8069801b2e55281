/*
 * Exposes flags from the local app settings as read-only properties and forwards device id and
 * public certificate writes to those settings.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyOptions : ILegacyOptions
{
    private readonly IAppSettings _appSettings;

    public LegacyOptions(
        IAppSettings appSettings)
    {
        _appSettings = appSettings;
    }

    /// <summary>
    /// Each property calls GetLocal() again on every read instead of caching the value.
    /// </summary>
    public bool PerfLogTiming => _appSettings.GetLocal().PerfLogTiming;

    public bool UseLocalApiCore => _appSettings.GetLocal().UseLocalApiCore;

    public bool UseLocalJsAuth => _appSettings.GetLocal().UseLocalJsAuth;

    public string OverrideArguments => _appSettings.GetLocal().OverrideArguments;

    public void SetDeviceId(Guid deviceId)
    {
        _appSettings.SetDeviceId(deviceId);
    }

    public void SetPublicCert(string publicCert)
    {
        _appSettings.SetPublicCert(publicCert);
    }
}
