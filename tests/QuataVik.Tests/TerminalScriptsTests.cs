using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.Tests;

/// <summary>The terminal scripts downloaded from the back end.</summary>
public sealed class TerminalScriptsTests
{
    [Fact]
    public async Task The_scripts_download_and_an_archive_leaving_its_folder_is_refused()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        services.GetRequiredService<ISessionStateService>().Login(Guid.NewGuid(), backEnd.Url + "/", "bearer", "refresh", SessionSlot.Ephemeral, false);
        var scripts = services.GetRequiredService<TerminalScriptsService>();

        (await http.PostAsync("/standin/terminal-scripts", Json(new Dictionary<string, string>
        {
            ["pay.bat"] = "@echo pay",
            ["mac/pay.command"] = "echo pay",
            ["readme.txt"] = "not a script",
        }))).EnsureSuccessStatusCode();
        var downloaded = await scripts.DownloadAndExtractAsync();
        Assert.Equal(["pay.bat", "pay.command"], downloaded.ScriptPaths.Select(Path.GetFileName));

        (await http.PostAsync("/standin/terminal-scripts", Json(new Dictionary<string, string> { ["../evil.bat"] = "@echo evil" }))).EnsureSuccessStatusCode();
        await Assert.ThrowsAsync<InvalidOperationException>(() => scripts.DownloadAndExtractAsync());
        Assert.Equal(downloaded.ScriptPaths, scripts.GetExistingScripts().ScriptPaths);
    }

    // The stand-in reads bodies of a stated length (not chunked).
    private static StringContent Json(object body) => new(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
}
