namespace QuataVik.Infrastructure.Runtime;

/// <summary>
/// Folders the app keeps its data, settings and bridge work files in, under the user's local
/// application data.
/// </summary>
public static class AppPathResolver
{
    private const string VendorFolder = "Torterex";
    private const string ProductFolder = "Propojka";

    /// <summary>Root of the app's own data (logs, profiles, scripts); created when missing.</summary>
    public static string GetAppDataRoot()
    {
        var baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        if (string.IsNullOrWhiteSpace(baseDir))
        {
            baseDir = AppContext.BaseDirectory;
        }

        var root = Path.Combine(baseDir, VendorFolder, ProductFolder);
        Directory.CreateDirectory(root);
        return root;
    }

    /// <summary>Where settings are kept on systems without a registry.</summary>
    public static string GetSettingsRoot()
    {
        var root = Path.Combine(GetAppDataRoot(), "settings");
        Directory.CreateDirectory(root);
        return root;
    }

    /// <summary>
    /// True where the app may write only below its app data root (every system but Windows), so
    /// a work folder sent by the server is replaced by one there.
    /// </summary>
    public static bool IsAppDataEnforced() => !OperatingSystem.IsWindows();

    public static string GetVaTechBridgeWorkDir()
    {
        var dir = Path.Combine(GetAppDataRoot(), "vatech-bridge");
        Directory.CreateDirectory(dir);
        return dir;
    }
}
