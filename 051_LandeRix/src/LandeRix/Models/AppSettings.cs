using Microsoft.Extensions.Configuration;

namespace LandeRix.Models;

/// <summary>
/// The "AppSettings" section of appsettings.json; DataFolder holds the saved strings and the logs.
/// </summary>
public class AppSettings
{
    private static AppSettings _settings = new AppSettings();

    public string[] InstallationsFilter { get; set; } = new string[0];
    public bool BypassLoginOnFilteredDevices { get; set; }
    public string DataFolder { get; set; } = "";

    public static AppSettings GetAppSettings() => _settings;

    public static void Load(IConfiguration configuration, string contentRoot)
    {
        var settings = configuration.GetSection("AppSettings").Get<AppSettings>() ?? new AppSettings();
        settings.InstallationsFilter ??= new string[0];
        settings.DataFolder = Path.Combine(contentRoot, settings.DataFolder ?? "");
        Directory.CreateDirectory(settings.DataFolder);
        _settings = settings;
    }
}
