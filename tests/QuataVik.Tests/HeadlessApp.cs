using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using ReactiveUI.Avalonia;

// Each test gets its own settings store (see OwnDataRoot), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: QuataVik.Tests.OwnDataRoot]
[assembly: Xunit.TestCollectionOrderer("QuataVik.Tests.ByNameOrderer", "QuataVik.Tests")]

namespace QuataVik.Tests;

/// <summary>
/// The app on Avalonia's headless platform with a desktop lifetime, its UI thread running for the
/// whole test run. ReactiveUI schedules on that thread as in Program: without it a command told
/// its buttons that it had finished from the thread pool, late under load, and a click on a
/// button still disabled was lost.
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

    /// <summary>
    /// Held while this run's app lives. The app's single-instance mutex is machine-wide, so the app
    /// of a second test run on the machine would hand its start to the first one's and shut down:
    /// test runs take turns.
    /// </summary>
    private static FileStream? _runTurn;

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
            while (_runTurn is null)
            {
                try
                {
                    _runTurn = new FileStream(Path.Combine(Path.GetTempPath(), "quatavik-tests.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    Thread.Sleep(200);
                }
            }

            try
            {
                AppBuilder.Configure<App>()
                    .UseHeadless(new AvaloniaHeadlessPlatformOptions())
                    .WithInterFont()
                    .UseReactiveUI(_ => { })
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
/// Runs a class's tests, and the classes, in the order of their names: a start without arguments
/// ends the program (and the UI thread with it), so that test is named to come last, and its class
/// runs after every other (xunit would order the classes at random).
/// </summary>
public sealed class ByNameOrderer : Xunit.Sdk.ITestCaseOrderer, Xunit.ITestCollectionOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases)
        where TTestCase : Xunit.Abstractions.ITestCase
        => testCases.OrderBy(testCase => testCase.TestMethod.Method.Name, StringComparer.Ordinal);

    public IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        => testCollections.OrderBy(collection => collection.DisplayName.EndsWith("." + nameof(StartupModeTests), StringComparison.Ordinal))
            .ThenBy(collection => collection.DisplayName, StringComparer.Ordinal);
}

/// <summary>
/// Points the user's local data folder (where the app keeps its settings off Windows) at a new
/// empty folder before each test, so no setting carries over from another test or run.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class OwnDataRootAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    public override void Before(System.Reflection.MethodInfo methodUnderTest)
        => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("quatavik-data-").FullName);
}
