/*
 * Forwards localization, version and process-list lookups to an ExFunc instance. The class serves
 * both the adapter interface and the localization interface, so both share one implementation.
 */
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyExFuncAdapter : ILegacyExFuncAdapter, ILegacyLocalizationService
{
    public string GetLocalizedString(ExFunc exFunc, XmlData xmlLanguage, string key, string language)
    {
        // A null localized result becomes an empty string, so callers of this method never see
        // null.
        return exFunc.GetXmlLocalizedString(xmlLanguage, key, language) ?? string.Empty;
    }

    /// <summary>
    /// The version is written through the ref argument, and the bool reports whether the lookup
    /// succeeded.
    /// </summary>
    public bool TryGetApplicationVersion(ExFunc exFunc, ref string version)
    {
        return exFunc.GetApplicationVersion(ref version);
    }

    public bool GetProcessExeList(ExFunc exFunc, ref DeviceProcessInfo processInfo, ref List<string> list)
    {
        return exFunc.GetProcessExeList(ref processInfo, ref list);
    }

    public bool GetDataPathList(ExFunc exFunc, ref DeviceProcessInfo processInfo, ref List<string> list)
    {
        return exFunc.GetDataPathList(ref processInfo, ref list);
    }
}
