/*
 * Forwards each lifecycle step to the matching Core method of the given host: initialization with
 * its routed event args, application start, full exit and simple exit. Apart from forwarding the
 * arguments, it has no logic of its own.
 */
using Avalonia.Interactivity;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyAppOrchestrator : ILegacyAppOrchestrator
{
    public Task InitializeAsync(ILegacyAppLifecycleHost host, RoutedEventArgs args)
    {
        return host.InitCoreAsync(args);
    }

    public Task ProcessApplicationStartAsync(ILegacyAppLifecycleHost host)
    {
        return host.ProcessApplicationStartCoreAsync();
    }

    /// <summary>
    /// The exit flags, mode, language and nullable data object reach the host unchanged.
    /// </summary>
    public Task ExitAsync(
        ILegacyAppLifecycleHost host,
        bool errorInitExit,
        ModeFlag mode,
        bool checkStatus,
        string language,
        object? data)
    {
        return host.ExitCoreAsync(errorInitExit, mode, checkStatus, language, data);
    }

    public Task ExitSimpleAsync(ILegacyAppLifecycleHost host, bool errorInitExit = false)
    {
        return host.ExitSimpleCoreAsync(errorInitExit);
    }
}
