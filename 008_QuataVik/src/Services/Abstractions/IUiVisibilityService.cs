using Avalonia.Controls;
using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Centralizes window visibility and activation policy across Daemon/API/CLI-TOOLS modes.
/// </summary>
internal interface IUiVisibilityService
{
    /// <summary>
    /// Configures the main window for startup in a state where it stays hidden until policy decides otherwise.
    /// </summary>
    void PrepareForStartup(Window window);

    /// <summary>
    /// Applies startup visibility for normal desktop UI behavior.
    /// </summary>
    void ApplyStartup(Window window);

    /// <summary>
    /// Applies mode and service-based visibility policy.
    /// </summary>
    void ApplyForService(Window window, ModeFlag mode, bool isApiCore);

    /// <summary>
    /// Reveals suppressed service UI only when it contains actionable error/warning content.
    /// </summary>
    void RevealOnErrorIfSuppressed(Window window, ModeFlag mode, bool isApiCore);

    /// <summary>
    /// Reveals a window.
    /// </summary>
    void Reveal(Window window, bool showInTaskbar, string reason);

    /// <summary>
    /// Forces show and activation for explicit error or critical fallback flows.
    /// </summary>
    void ForceShow(Window window, string reason);

    /// <summary>
    /// Indicates whether updater-related UI is allowed for the current build profile.
    /// </summary>
    bool IsUpdaterUiEnabled();

    /// <summary>
    /// Indicates whether a service+mode should keep its UI visible regardless of save/error policy.
    /// </summary>
    bool IsServiceUiAlwaysEnabled(ModeFlag mode, bool isApiCore);

    /// <summary>
    /// Indicates whether the supplied window is already in manual reveal mode.
    /// </summary>
    bool IsManualRevealActive(Window window);
}
