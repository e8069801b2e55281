/*
 * Gives callers one object holding the injected updater service and app config. MainViewModel
 * instances come from the view model factory on each call.
 */
using QuataVik.Services.Abstractions;
using QuataVik.ViewModels;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyBridge(
    IViewModelFactory viewModelFactory,
    IUpdaterService updaterService,
    IAppConfig appConfig) : ILegacyBridge
{
    public MainViewModel CreateMainViewModel() => viewModelFactory.Create<MainViewModel>();

    public IUpdaterService UpdaterService => updaterService;

    public IAppConfig AppConfig => appConfig;
}
