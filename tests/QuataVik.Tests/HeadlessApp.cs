using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;

namespace QuataVik.Tests;

/// <summary>
/// The app on Avalonia's headless platform with a desktop lifetime, its UI thread running for the
/// whole test run.
/// </summary>
internal static class HeadlessApp
{
    internal static readonly ClassicDesktopStyleApplicationLifetime Lifetime = new()
    {
        ShutdownMode = ShutdownMode.OnExplicitShutdown,
        // The start the app makes on its own when the lifetime is set up runs as the daemon,
        // which opens no window and keeps running.
        Args = ["--daemon"],
    };

    private static readonly Task Ready = StartUiThread();

    /// <summary>Runs the work on the app's UI thread.</summary>
    internal static async Task<T> RunAsync<T>(Func<Task<T>> work)
    {
        await Ready;
        return await Dispatcher.UIThread.InvokeAsync(work);
    }

    private static Task StartUiThread()
    {
        var ready = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var thread = new Thread(() =>
        {
            try
            {
                AppBuilder.Configure<App>()
                    .UseHeadless(new AvaloniaHeadlessPlatformOptions())
                    .WithInterFont()
                    .SetupWithLifetime(Lifetime);
            }
            catch (Exception ex)
            {
                ready.SetException(ex);
                return;
            }

            ready.SetResult();
            Dispatcher.UIThread.MainLoop(CancellationToken.None);
        })
        {
            IsBackground = true,
        };
        thread.Start();
        return ready.Task;
    }
}

/// <summary>
/// Runs a class's tests in the order of their names: a start without arguments ends the program
/// (and the UI thread with it), so that test is named to come last.
/// </summary>
public sealed class ByNameOrderer : Xunit.Sdk.ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases)
        where TTestCase : Xunit.Abstractions.ITestCase
        => testCases.OrderBy(testCase => testCase.TestMethod.Method.Name, StringComparer.Ordinal);
}
