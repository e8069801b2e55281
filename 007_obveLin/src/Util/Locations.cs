namespace obveLin.Util;

/// <summary>
/// Where the app keeps its files. Everything lives under <see cref="LocalApplicationStorage"/>
/// (the user's local application data folder, sub-folder "miraVio", unless set otherwise).
/// </summary>
public static class Locations
{
    public static string LocalApplicationStorage { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "miraVio");

    public static string LogDirectory => Path.Combine(LocalApplicationStorage, "logs");
    public static string LogPath => Path.Combine(LogDirectory, "miraVio.log");
    public static string WindowsLogPath => Path.Combine(LogDirectory, "quaronex-winfsp.log");
    public static string ConfigurationFilePath => Path.Combine(LocalApplicationStorage, "config.json");
    public static string LicenseFile => Path.Combine(LocalApplicationStorage, "license");
    public static string LicenseDismissedFilePath => Path.Combine(LocalApplicationStorage, "license-reminder-dismissed");
    public static string UpdateDismissedFilePath => Path.Combine(LocalApplicationStorage, "update-dismissed");
    public static string UpdateSkippedVersionFilePath => Path.Combine(LocalApplicationStorage, "update-skipped-version");
    public static string DefaultCredsDirectory => Path.Combine(LocalApplicationStorage, "credentials");
    public static string ActiveCredsDirectory => Path.Combine(DefaultCredsDirectory, "bindpoint");
    public static string DefaultMetadataCacheLocation => Path.Combine(LocalApplicationStorage, "metadata-cache");
    public static string DefaultDiskCacheLocation => Path.Combine(LocalApplicationStorage, "disk-cache");
    public static string MacDiagnosticsDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Logs", "DiagnosticReports");
    public static string MacFuseInstallationLocation => "/Library/Filesystems/macfuse.fs";
    public static string MacMountVolumeIconPath => Path.Combine(AppContext.BaseDirectory, "Assets", "volume.icns");

    /// <summary>
    /// Creates the folder if missing and throws when a file can't be written in it.
    /// </summary>
    public static void EnsureDirectoryIsWritable(string directory)
    {
        Directory.CreateDirectory(directory);
        var probe = Path.Combine(directory, "." + Guid.NewGuid().ToString("N"));
        File.WriteAllText(probe, "");
        File.Delete(probe);
    }
}

public static class AppVersionInfo
{
    public static string Version =>
        typeof(AppVersionInfo).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";

    public static string BuildHash =>
        (System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>(typeof(AppVersionInfo).Assembly)?.InformationalVersion ?? "")
        .Split('+') is { Length: > 1 } parts ? parts[1] : "local";
}

/// <summary>
/// Font weights the lists use for their rows (names as Avalonia's FontWeight).
/// </summary>
public enum MiraVioFontWeight
{
    Normal,
    Bold,
}
