using System.Runtime.CompilerServices;
using Avalonia.Controls;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.UI;

/// <summary>
/// Decides when the main window shows. A service mode (payment, signing, fiscal, prescription,
/// e-voucher) runs hidden unless "Local:Ui:Show:{service}" is set, and shows when it fails;
/// "Local:Ui:Show:Startup" shows the window at start; "Local:Ui:Show:Updater" the updater UI.
/// </summary>
internal sealed class UiVisibilityService : IUiVisibilityService
{
    private const string UiConfigPrefix = "Local:Ui:Show:";
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IAppConfig _appConfig;
    private readonly ILegacyScheduler _scheduler;
    private readonly ConditionalWeakTable<Window, object> _manualReveals = new();

    public UiVisibilityService(IAppConfig appConfig, ILegacyScheduler scheduler)
    {
        _appConfig = appConfig;
        _scheduler = scheduler;
    }

    /// <summary>A new window starts out of the taskbar; the startup decision shows it.</summary>
    public void PrepareForStartup(Window window)
    {
        window.ShowInTaskbar = false;
    }

    public void ApplyStartup(Window window)
    {
        var show = _appConfig.Get<bool>(UiConfigPrefix + "Startup");
        SetWindowVisibility(window, show, show, "startup");
    }

    public void ApplyForService(Window window, ModeFlag mode, bool isApiCore)
    {
        var serviceKey = GetUiServiceKey(mode, isApiCore);
        if (serviceKey is null)
        {
            return;
        }

        var show = IsUiAlwaysEnabled(serviceKey);
        SetWindowVisibility(window, show, show, "service:" + serviceKey);
    }

    public void RevealOnErrorIfSuppressed(Window window, ModeFlag mode, bool isApiCore)
    {
        var serviceKey = GetUiServiceKey(mode, isApiCore);
        if (serviceKey is null || IsUiAlwaysEnabled(serviceKey))
        {
            return;
        }

        SetWindowVisibility(window, true, true, "error:" + serviceKey);
    }

    public void Reveal(Window window, bool showInTaskbar, string reason)
    {
        _manualReveals.AddOrUpdate(window, reason);
        SetWindowVisibility(window, showInTaskbar, true, reason);
    }

    public void ForceShow(Window window, string reason)
    {
        _manualReveals.AddOrUpdate(window, reason);
        SetWindowVisibility(window, true, true, reason);
    }

    public bool IsUpdaterUiEnabled() => _appConfig.Get<bool>(UiConfigPrefix + "Updater");

    public bool IsServiceUiAlwaysEnabled(ModeFlag mode, bool isApiCore)
    {
        var serviceKey = GetUiServiceKey(mode, isApiCore);
        return serviceKey is not null && IsUiAlwaysEnabled(serviceKey);
    }

    public bool IsManualRevealActive(Window window) => _manualReveals.TryGetValue(window, out _) && window.IsVisible;

    private bool IsUiAlwaysEnabled(string serviceKey) => _appConfig.Get<bool>(UiConfigPrefix + serviceKey);

    private static string? GetUiServiceKey(ModeFlag mode, bool isApiCoreEpoukaz) => mode switch
    {
        ModeFlag.Terminal => "PaymentFunc",
        ModeFlag.ProcessPayment => "PaymentFunc",
        ModeFlag.ProcessSign => "SignFunc",
        ModeFlag.ProcessFiskalPro => "FiskalProFunc",
        ModeFlag.ProcessPrescription => "PrescriptionFunc",
        ModeFlag.ProcessEpoukaz => isApiCoreEpoukaz ? "EpoukazNewService" : "EpoukazFunc",
        _ => null,
    };

    private void SetWindowVisibility(Window window, bool showInTaskbar, bool showWindow, string reason)
    {
        _scheduler.PostToUi(() =>
        {
            Log.Debug("ui.visibility show={Show} taskbar={Taskbar} reason={Reason}", showWindow, showInTaskbar, reason);
            window.ShowInTaskbar = showInTaskbar;
            if (showWindow)
            {
                if (!window.IsVisible)
                {
                    window.Show();
                }

                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
                return;
            }

            if (window.IsVisible)
            {
                window.Hide();
            }
        });
    }
}
