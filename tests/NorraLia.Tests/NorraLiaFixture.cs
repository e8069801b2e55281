using System.Reflection;
using Eto.Forms;
using NorraLia.Service;
using Stubs.NorraLiaService;
using Stubs.TcpPrinter;

namespace NorraLia.Tests;

/// <summary>
/// The program's world for the tests: its data folder in a temporary directory, the web service
/// and printer stand-ins on loopback, the headless Eto application, and the start-up the program
/// runs (its main form's initialize window downloads the configuration and starts the print service).
/// </summary>
public sealed class NorraLiaFixture : IDisposable
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    public NorraLiaFixture()
    {
        Home = Directory.CreateTempSubdirectory("norralia").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        Printer = new TcpPrinter();
        Service = new NorraLiaService(0, Path.Combine(AppContext.BaseDirectory, "Configuration"), "127.0.0.1:" + Printer.Port);
        Environment.SetEnvironmentVariable("NORRALIA_SERVICE_URL", Service.BaseUrl);
        Application = new Application(new Eto.Headless.HeadlessPlatform());

        // As Application.Run does: the main form is shown, and its load opens the initialize window.
        var started = new ManualResetEventSlim();
        PrintService.Instance.PrintServer.InitializeResult += (s, e) => { StartupSucceeded = e.Result == BrisaLio.TPS.Cross.PrintServerResult.Success; started.Set(); };
        Form = new MainForm();
        Form.Show();
        started.Wait(Timeout);
    }

    public string Home { get; }
    public TcpPrinter Printer { get; }
    public NorraLiaService Service { get; }
    public Application Application { get; }
    public MainForm Form { get; }
    public bool StartupSucceeded { get; private set; }

    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.GetValue(owner)!;

    public static bool WaitUntil(Func<bool> condition)
    {
        var until = DateTime.UtcNow + Timeout;
        while (!condition() && DateTime.UtcNow < until)
            Thread.Sleep(50);
        return condition();
    }

    public void Dispose()
    {
        PrintService.Instance.Stop();
        Service.DisposeAsync().AsTask().Wait();
        Printer.Dispose();
        Directory.Delete(Home, true);
    }
}

[CollectionDefinition("NorraLia")]
public class NorraLiaCollection : ICollectionFixture<NorraLiaFixture> { }
