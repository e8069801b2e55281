using BelsaNia.Interfaces.SystemInfo;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Models;

namespace AgentSoftware.Tests;

/// <summary>An agent installed in a temporary home folder: HomeFolder/Version is its executable folder.</summary>
public sealed class TestAgent : ICommonInfo, IDisposable
{
    public TestAgent()
    {
        HomeFolder = Directory.CreateTempSubdirectory("sw-agent").FullName;
        Directory.CreateDirectory(ExecutableFolder);
    }
    public string CurrentVersion => "3.4.1.7";
    public int ProtocolVersion => 6;
    public string HomeFolder { get; }
    public string ExecutableFolder => Path.Combine(HomeFolder, CurrentVersion);
    public string EnvironmentFolder => HomeFolder;
    public string ExecutablePath => Path.Combine(HomeFolder, "BelsaNiaLaunch.sh");
    public void Dispose() => Directory.Delete(HomeFolder, true);
}

/// <summary>HTTP clients without the agent's proxy settings.</summary>
public sealed class PlainHttpClientCreator : IHttpClientCreator
{
    public HttpClient Create(HttpClientType httpClientType = HttpClientType.Base) => new();
}

/// <summary>A loopback Kestrel server on a free port answering every request with the given handler.</summary>
public static class LoopbackServer
{
    public static async Task<(Microsoft.AspNetCore.Builder.WebApplication App, Uri Address)> Start(Microsoft.AspNetCore.Http.RequestDelegate handler)
    {
        var builder = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder();
        Microsoft.AspNetCore.Hosting.HostingAbstractionsWebHostBuilderExtensions.UseUrls(builder.WebHost, "http://127.0.0.1:0");
        var app = builder.Build();
        Microsoft.AspNetCore.Builder.RunExtensions.Run(app, handler);
        await app.StartAsync();
        return (app, new Uri(app.Urls.First()));
    }
}

/// <summary>The tray's UI: runs the wrapped window logic at once and keeps the queued notifications.</summary>
public sealed class UiOperation : IUiOperation
{
    public List<NotificationInfo> Notifications { get; } = new();
    public Task<string> SelectDirectoryByUser(string description) => throw new NotSupportedException();
    public void QueueNotification(NotificationInfo notificationInfo) => Notifications.Add(notificationInfo);
    public Task ShowMasterAgentUnavailableErrorWindow() => throw new NotSupportedException();
    public Task ShowCpLicenseExpiredWindow() => throw new NotSupportedException();
    public Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate) => throw new NotSupportedException();
    public Task ShowWindowWrapper(Func<Task> showWindowFunc) => showWindowFunc();
}

/// <summary>The desktop's opener (xdg-open): a script put first on PATH that logs the addresses it is given.</summary>
public sealed class FakeOpener : IDisposable
{
    private readonly DirectoryInfo _bin = Directory.CreateTempSubdirectory("sw-bin");
    private readonly string? _path = Environment.GetEnvironmentVariable("PATH");

    public FakeOpener()
    {
        var opener = Path.Combine(_bin.FullName, "xdg-open");
        File.WriteAllText(opener, "#!/bin/sh\nprintf '%s\\n' \"$1\" >> \"$0.log\"\n");
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", _bin.FullName + ":" + _path);
    }

    /// <summary>The addresses opened so far, once there are at least <paramref name="count"/> (or 5 s have passed).</summary>
    public async Task<string[]> Opened(int count)
    {
        var log = Path.Combine(_bin.FullName, "xdg-open.log");
        for (var i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++) await Task.Delay(100);
        return File.Exists(log) ? File.ReadAllLines(log) : [];
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PATH", _path);
        _bin.Delete(true);
    }
}
