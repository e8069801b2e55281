using obveLin.Models;
using obveLin.Services;

namespace obveLin.Tests;

public class ConfigTests
{
    [Fact]
    public void VersionOneFileLoadsUpgradedToNineAndIsRewritten()
    {
        using var home = new ObveLinHome();
        var file = Path.Combine(home.Root, "config.json");
        File.WriteAllText(file, """
            {"version": 1, "quaronex_loglevel": "debug", "UseSingleMount": true, "PreferredDriveLetter": "Y",
             "S3ConnectionsLimit": 7, "CacheOptions": {"disk_cache_location": "/tmp/dc"},
             "Mounts": [{"MountName": "data", "MountPath": "/tmp/m", "CloudRoot": "/quaronex/s3/data", "Enabled": true}]}
            """);

        var config = new MountConfigService(file).MountsConfig;

        Assert.Equal(MountsConfiguration.LATEST_CONFIG_VERSION, config.Version);
        Assert.Empty(config.DataErrors);
        Assert.Equal(MountsConfiguration.QuaronexBackendLogLevel.Debug, config.LogLevel);
        Assert.Equal('Y', config.PreferredDriveLetter);
        Assert.Equal(7, config.S3ConnectionsLimit);
        Assert.Equal("/tmp/dc", config.CacheOptions.DiskCacheLocation);
        var mount = Assert.Single(config.Mounts);
        Assert.Equal("s3://data", mount.CloudRootProtocolStyle);
        // V2 gave new configs QUARONEX_OPTIONS=-filePrefetch and V7 drops exactly that value.
        Assert.DoesNotContain("QUARONEX_OPTIONS", config.CustomEnvVars.Keys);
        Assert.Contains("\"version\": 9", File.ReadAllText(file));
    }

    [Fact]
    public void VersionSixFileKeepsItsUploadPartSizeThroughTheUpgrade()
    {
        using var home = new ObveLinHome();
        var file = Path.Combine(home.Root, "config.json");
        File.WriteAllText(file, """{"version": 6, "MaxUploadPartSizeMB": 100}""");

        var config = new MountConfigService(file).MountsConfig;

        Assert.Equal(100, config.MaxUploadPartSizeMB);
        Assert.Contains("\"MaxUploadPartSizeMB\": 100", File.ReadAllText(file));
    }

    [Theory]
    [InlineData("""{"version": 12}""", "invalid version")]
    [InlineData("""{"version": 9, "unknown_setting": 1}""", "corrupted")]
    [InlineData("{not json", "corrupted")]
    public void BadFileIsMovedToBackupAndDefaultsAreUsed(string content, string reason)
    {
        using var home = new ObveLinHome();
        var file = Path.Combine(home.Root, "config.json");
        File.WriteAllText(file, content);

        var config = new MountConfigService(file).MountsConfig;

        Assert.Empty(config.Mounts);
        Assert.Contains(reason, Assert.Single(config.DataErrors).SourceException.Message);
        Assert.Single(Directory.GetFiles(home.Root, "config.json.*.bak"));
        Assert.Contains("\"version\": 9", File.ReadAllText(file));
    }
}
