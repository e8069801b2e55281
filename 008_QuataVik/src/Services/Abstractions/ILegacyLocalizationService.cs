using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Provides localization and version helpers ported from legacy ExFunc contracts.
/// </summary>
internal interface ILegacyLocalizationService
{
    /// <summary>
    /// Looks up a localized string for key in the given language from the XML language data.
    /// </summary>
    string GetLocalizedString(
        ExFunc exFunc,
        XmlData xmlLanguage,
        string key,
        string language);

    /// <summary>
    /// Returns false when no version is available; version is passed by ref.
    /// </summary>
    bool TryGetApplicationVersion(ExFunc exFunc, ref string version);
}
