using QuataVik.Services.Profiles;

namespace QuataVik.Tests;

/// <summary>External data profiles kept locally: export on one machine, import on another.</summary>
public sealed class ProfileStoreTests
{
    [Fact]
    public async Task An_exported_profile_imports_on_another_machine_and_a_newer_schema_is_refused()
    {
        var here = new LocalProfileStore(Directory.CreateTempSubdirectory("quatavik-profiles-").FullName);
        var there = new LocalProfileStore(Directory.CreateTempSubdirectory("quatavik-profiles-").FullName);
        var profile = await here.CreateAsync(" X-ray ", "/data/xray", "{\"syncRole\":\"SOURCE\"}");
        var file = Path.Combine(Directory.CreateTempSubdirectory("quatavik-export-").FullName, "xray.json");

        await here.ExportAsync(profile.IdExternalDataProfile, file);
        var imported = await there.ImportAsync(file);

        Assert.Equal(profile, imported);
        Assert.Equal("X-ray", Assert.Single(await there.ListAsync()).Name);

        // A file of a newer schema is refused and leaves the imported profile as it was.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"schemaVersion\": \"1\"", "\"schemaVersion\": \"2\"").Replace("X-ray", "changed"));
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => there.ImportAsync(file));
        Assert.Contains("unsupported schema version '2'", refused.Message);
        Assert.Equal("X-ray", Assert.Single(await there.ListAsync()).Name);
    }
}
