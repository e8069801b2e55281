using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Information;

/// <summary>
/// Facts about this machine and user that the services need: folders and language.
/// </summary>
public interface IInformationService
{
    string GetLogPath();

    string GetPicturesPath();

    string GetVideosPath();

    /// <summary>The app language nearest to the system's (English when none is near).</summary>
    Language GetSystemLanguage();

    /// <summary>On macOS, whether the user is in the admin group; true elsewhere.</summary>

    bool CheckUserIsAdminMac();
}
