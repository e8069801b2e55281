using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(AgentStart.Tests.HeadlessApp))]
// The agent's servers share the default ports of TA.Constants: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AgentStart.Tests;

/// <summary>
/// The agent's theme and styles without its start (tray, server): windows are built and driven headless.
/// </summary>
public class HeadlessApp : TA.Ui.App
{
    public override void OnFrameworkInitializationCompleted()
    {
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<HeadlessApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}
