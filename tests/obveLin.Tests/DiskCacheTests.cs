using obveLin.Services;

namespace obveLin.Tests;

public class DiskCacheTests
{
    [Fact]
    public async Task PinnedFilesListAndCachesClear()
    {
        using var home = new ObveLinHome();
        var cache = Path.Combine(home.Root, "disk-cache");
        Directory.CreateDirectory(Path.Combine(cache, "blocks"));
        File.WriteAllText(Path.Combine(cache, "blocks", "a"), "x");
        File.WriteAllText(Path.Combine(cache, "blocks", "b"), "y");
        File.WriteAllText(Path.Combine(cache, "pinned.tsv"),
            "file\ts3://data/a.txt\t1536\tcomplete\ndir\ts3://data/logs\t42\tpartial\nfile\ts3://data/b.txt\tunknown\n");
        var cli = new DiskCacheCliService(cache);

        var pinned = await cli.ListPinnedAsync();
        Assert.Equal([new("file", "s3://data/a.txt", 1536, "complete"), new DiskCacheCliService.PinnedEntry("dir", "s3://data/logs", 42, "partial")], pinned);

        Assert.Equal(2, (await cli.ClearUnpinnedAsync()).AffectedCount);
        Assert.False(Directory.Exists(Path.Combine(cache, "blocks")));

        Assert.Equal(1, (await cli.UnpinAsync(["s3://data/logs"])).AffectedCount);
        Assert.Equal(2, (await cli.ClearAllPinnedAsync()).AffectedCount);
        Assert.Empty(await cli.ListPinnedAsync());
    }
}
