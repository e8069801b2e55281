/*
 * Turns a startup context into a `VisibilityDecision`. Taskbar presence requires Command mode and
 * a shown window, reveal always equals show, and the reason is "protocol" or the lowercased source
 * name.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Startup;

public sealed class VisibilityDecision
{
    public required bool ShowWindow { get; init; }
    public required bool ShowInTaskbar { get; init; }
    public required bool ShouldReveal { get; init; }
    public string Reason { get; init; } = "";
}

internal sealed class VisibilityPolicy : IVisibilityPolicy
{
    private readonly IAppConfig _appConfig;

    public VisibilityPolicy(IAppConfig appConfig)
    {
        _appConfig = appConfig;
    }

    public VisibilityDecision Decide(StartupContext context)
    {
        // An explicit request value wins. Otherwise protocol activations stay hidden, Startup
        // reads `Local:Ui:Show:Startup`, and any other source shows unless the mode is Daemon.
        var showWindow = context.Request.ShowWindow ??
                         (context.IsProtocolActivation ? false :
                          context.Request.Source == ActivationSource.Startup ? _appConfig.Get<bool>("Local:Ui:Show:Startup") : context.Mode != AppMode.Daemon);

        var showInTaskbar = context.Mode == AppMode.Command && showWindow;
        var shouldReveal = showWindow;
        var reason = context.IsProtocolActivation ? "protocol" : context.Request.Source.ToString().ToLowerInvariant();
        return new VisibilityDecision
        {
            ShowWindow = showWindow,
            ShowInTaskbar = showInTaskbar,
            ShouldReveal = shouldReveal,
            Reason = reason
        };
    }
}
