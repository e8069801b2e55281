using Microsoft.Extensions.Logging.Abstractions;
using TA.SW.Abstractions.Models.Shortcut;
using TA.SW.Services.Impls.Common;
using TA.SW.Services.Impls.Shortcuts;
using TA.SW.Services.Impls.System;

namespace AgentSoftware.Tests;

/// <summary>File associations on Linux, read from the user's mimeinfo.cache under a temporary $HOME.</summary>
[Collection("crypto provider stand-in")]
public sealed class SwSystemServiceTests : IDisposable
{
    private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
    private readonly DirectoryInfo _tempHome = Directory.CreateTempSubdirectory("sw-home");

    public SwSystemServiceTests() => Environment.SetEnvironmentVariable("HOME", _tempHome.FullName);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", _home);
        _tempHome.Delete(true);
    }

    [Fact]
    public void Pdf_association_is_found_in_the_users_desktop_cache_and_other_extensions_are_refused()
    {
        var service = new LinuxSystemService(NullLogger<LinuxSystemService>.Instance, null!);
        var applications = Directory.CreateDirectory(Path.Combine(_tempHome.FullName, ".local/share/applications"));
        File.WriteAllLines(Path.Combine(applications.FullName, "mimeinfo.cache"),
            ["[MIME Cache]", "application/pdf=org.example.Reader.desktop;"]);

        Assert.True(service.IsFileExtensionAssociationExists(".pdf"));
        Assert.Throws<ArgumentException>(() => service.IsFileExtensionAssociationExists(".docx"));
    }
}

/// <summary>Desktop shortcuts on Linux: .desktop entries written and read back under a temporary $HOME.</summary>
[Collection("crypto provider stand-in")]
public sealed class SwShortcutServiceTests : IDisposable
{
    private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
    private readonly DirectoryInfo _tempHome = Directory.CreateTempSubdirectory("sw-home");

    public SwShortcutServiceTests() => Environment.SetEnvironmentVariable("HOME", _tempHome.FullName);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", _home);
        _tempHome.Delete(true);
    }

    [Fact]
    public async Task Renamed_shortcut_replaces_the_old_desktop_entry_and_reads_back_its_url()
    {
        // The icon address lies outside the allowed download prefix, so the entry is written without an icon.
        var service = new LinuxShortcutService(NullLogger<LinuxShortcutService>.Instance, new FileDownloader(null!));
        NewShortcutInfo Info(string name, string oldName) => new()
            { Name = name, OldName = oldName, TargetUrl = "https://example.org/office", IconPath = "ftp://icons/office.png", IconVersion = 2 };

        Assert.True(await service.AddShortcuts([Info("Office", "Office")]));
        Assert.True(await service.AddShortcuts([Info("Office 2", "Office")]));

        var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        Assert.Equal(["Office 2.desktop"], Directory.GetFiles(desktop).Select(Path.GetFileName));
        var shortcut = Assert.Single(service.GetShortcuts());
        Assert.Equal("https://example.org/office", shortcut.TargetUrl);
    }
}
