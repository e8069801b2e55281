using System.Diagnostics;
using System.Globalization;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Information;

public class InformationService : IInformationService
{
    public string GetLogPath()
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Callazo ZenbeTra", "Logs");

    public string GetPicturesPath() => Path.Combine(UserFolder(Environment.SpecialFolder.MyPictures, "Pictures"), "ZenbeTra");

    public string GetVideosPath() => Path.Combine(UserFolder(Environment.SpecialFolder.MyVideos, "Videos"), "ZenbeTra");

    public Language GetSystemLanguage() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
    {
        "pt" => Language.pt_BR,
        "es" => Language.es_ES,
        _ => Language.en_US
    };

    public bool CheckUserIsAdminMac()
    {
        if (!OperatingSystem.IsMacOS())
            return true;

        using var process = Process.Start(new ProcessStartInfo("id", "-Gn") { RedirectStandardOutput = true });
        var groups = process!.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return groups.Split(' ', StringSplitOptions.TrimEntries).Contains("admin");
    }

    /// <summary>The user's folder of that kind; HOME/name where the system names none.</summary>
    private static string UserFolder(Environment.SpecialFolder folder, string name)
    {
        var path = Environment.GetFolderPath(folder);
        return string.IsNullOrEmpty(path)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), name)
            : path;
    }
}
