/*
 * Delegates initialization, application start and both exit paths to the host's Core methods,
 * passing every argument through. All behavior therefore lives in the ILegacyAppLifecycleHost
 * implementation.
 */
using System.Threading.Tasks;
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

    public Task ExitAsync(
        ILegacyAppLifecycleHost host,
        bool errorInitExit,
        ModeFlag mode,
        bool checkStatus,
        string language,
        object data)
    {
        return host.ExitCoreAsync(errorInitExit, mode, checkStatus, language, data);
    }

    /// <summary>
    /// A caller that omits errorInitExit passes false to the host.
    /// </summary>
    public Task ExitSimpleAsync(ILegacyAppLifecycleHost host, bool errorInitExit = false)
    {
        return host.ExitSimpleCoreAsync(errorInitExit);
    }
}
