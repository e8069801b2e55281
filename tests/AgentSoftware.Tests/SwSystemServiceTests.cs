using Microsoft.Extensions.Logging.Abstractions;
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
