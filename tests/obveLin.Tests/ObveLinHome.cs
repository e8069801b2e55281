using obveLin.Util;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace obveLin.Tests;

/// <summary>
/// A fresh app folder and stand-in bucket folder per test, with the stand-in back-end on PATH.
/// </summary>
public sealed class ObveLinHome : IDisposable
{
    public string Root { get; } = Directory.CreateTempSubdirectory("obvelin-").FullName;
    public string Buckets => Path.Combine(Root, "buckets");

    public ObveLinHome()
    {
        Locations.LocalApplicationStorage = Path.Combine(Root, "app");
        Directory.CreateDirectory(Locations.LocalApplicationStorage);
        Environment.SetEnvironmentVariable("MIRAVIO_STANDIN_BUCKETS", Buckets);
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir!.FullName, "stubs", "miravio"))) dir = dir.Parent;
        var stub = Path.Combine(dir.FullName, "stubs", "miravio");
        var path = Environment.GetEnvironmentVariable("PATH") ?? "";
        if (!path.StartsWith(stub + Path.PathSeparator)) Environment.SetEnvironmentVariable("PATH", stub + Path.PathSeparator + path);
    }

    public void Dispose() => Directory.Delete(Root, true);
}
