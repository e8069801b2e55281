using Avalonia;
using Avalonia.Headless;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using obveLin.Services;
using obveLin.ViewModels;

[assembly: AvaloniaTestApplication(typeof(obveLin.Tests.HeadlessApp))]

namespace obveLin.Tests;

/// <summary>
/// The app's own App (resources, styles) on the headless platform; no desktop lifetime, so nothing
/// is started. The services the view models look up take the project's test doubles.
/// </summary>
public static class HeadlessApp
{
    public static readonly MockQuaronexMountService MountService = new();

    public static AppBuilder BuildAvaloniaApp()
    {
        Ioc.Default.ConfigureServices(new ServiceCollection()
            .AddSingleton<IQuaronexMountService>(MountService)
            .BuildServiceProvider());
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}
