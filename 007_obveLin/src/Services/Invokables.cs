using System.Diagnostics;
using obveLin.Models;

namespace obveLin.Services;

/// <summary>
/// A program found on PATH by name (sync, diskutil, df, ...).
/// </summary>
public class PathResolvedExecutableInvokable : ExecutableInvokable
{
    public PathResolvedExecutableInvokable(string exeName)
    {
        ExecutableFilePath = Resolve(exeName);
    }

    /// <summary>
    /// The first PATH entry holding the file; the bare name when none does, so starting it
    /// fails with the name in the error.
    /// </summary>
    public static string Resolve(string exeName)
    {
        if (Path.IsPathRooted(exeName)) return exeName;
        foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
        {
            if (dir.Length == 0) continue;
            var candidate = Path.Combine(dir, exeName);
            if (File.Exists(candidate)) return candidate;
        }
        return exeName;
    }
}

/// <summary>
/// A program shipped beside the app, in the sub-folder <c>subDirectory</c> of the app's folder; an
/// install without it takes the program from PATH.
/// </summary>
public class AppBundleBundledExecutableInvokable : ExecutableInvokable
{
    public AppBundleBundledExecutableInvokable(string exeName, string subDirectory)
    {
        var bundled = Path.Combine(AppContext.BaseDirectory, subDirectory, exeName);
        ExecutableFilePath = File.Exists(bundled) ? bundled : PathResolvedExecutableInvokable.Resolve(exeName);
    }
}

/// <summary>
/// The back-end program started for a mount, with the environment the configuration asks for.
/// </summary>
public class MountExe : AppBundleBundledExecutableInvokable
{
    private readonly MountsConfiguration _mountsConfig;

    public MountExe(string exeName, MountsConfiguration mountsConfig) : base(exeName, "bin")
    {
        _mountsConfig = mountsConfig;
    }

    public static Dictionary<string, string> GenerateCacheLocationEnvVars(MountsConfiguration mountsConfig)
    {
        return new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["QUARONEX_METADATA_CACHE"] = mountsConfig.MetadataCacheLocation,
            ["QUARONEX_DISK_CACHE"] = mountsConfig.CacheOptions.DiskCacheLocation,
        };
    }

    public override ProcessStartInfo DefaultStartInfo()
    {
        ProcessStartInfo startInfo = base.DefaultStartInfo();
        startInfo.Environment["QUARONEX_LOGLEVEL"] = _mountsConfig.LogLevelString;
        foreach ((string key, string value) in GenerateCacheLocationEnvVars(_mountsConfig))
        {
            startInfo.Environment[key] = value;
        }
        foreach ((string key, string value) in _mountsConfig.CustomEnvVars)
        {
            startInfo.Environment[key] = value;
        }
        return startInfo;
    }
}
