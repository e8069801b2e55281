using ZenbeTra.Localization;

namespace ZenbeTra.Services.Device;

/// <summary>The user's text for an error key, in the current language.</summary>
public static class ErrorTranslationService
{
    public static string GetTranslation(string key) => Localizer.Instance[key];
}
