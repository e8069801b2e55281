using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using TA.SW.Abstractions.Enums.ActiveX;
using TA.SW.Abstractions.Services.ActiveX;

namespace TA.SW.Services.Impls.ActiveX;

/// <summary>
/// The current user's URL action settings of the trusted sites zone (zone 2, where
/// TrustedSitesService puts the sites), under HKCU.
/// </summary>
public class ActiveXService : IActiveXService
{
    private const string TrustedSitesZone = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2";
    // URLACTION_BEHAVIOR_RUN and URLACTION_ACTIVEX_RUN
    private const string AllowBinaryAndScriptBehaviors = "2000";
    private const string RunActiveXControlsAndPlugins = "1200";

    private readonly ILogger<ActiveXService> _logger;

    public ActiveXService(ILogger<ActiveXService> logger)
    {
        _logger = logger;
    }

    public ActiveXValue? GetAllowBinaryAndScriptBehaviors() => GetValue(AllowBinaryAndScriptBehaviors);

    public void SetAllowBinaryAndScriptBehaviors(ActiveXValue activeXValue) => SetValue(AllowBinaryAndScriptBehaviors, activeXValue);

    public ActiveXValue? GetRunActiveXControlsAndPlugins() => GetValue(RunActiveXControlsAndPlugins);

    public void SetRunActiveXControlsAndPlugins(ActiveXValue activeXValue) => SetValue(RunActiveXControlsAndPlugins, activeXValue);

    /// <summary>
    /// Null when the zone or the value is missing or is no DWORD.
    /// </summary>
    private ActiveXValue? GetValue(string name)
    {
        _logger.LogInformation($"Получаем параметр [{name}] зоны надёжных сайтов");
        using var key = Registry.CurrentUser.OpenSubKey(TrustedSitesZone);
        return key?.GetValue(name) is int value ? (ActiveXValue)value : null;
    }

    private void SetValue(string name, ActiveXValue activeXValue)
    {
        _logger.LogInformation($"Устанавливаем параметр [{name}] зоны надёжных сайтов в [{activeXValue}]");
        using var key = Registry.CurrentUser.CreateSubKey(TrustedSitesZone);
        key.SetValue(name, (int)activeXValue, RegistryValueKind.DWord);
    }
}
