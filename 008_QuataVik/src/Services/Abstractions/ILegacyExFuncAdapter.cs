/*
 * Declares calls that go through an ExFunc instance to get localized strings, the application
 * version, and per-device process and data path lists.
 */
using System.Collections.Generic;
using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyExFuncAdapter
{
    string GetLocalizedString(ExFunc exFunc, XmlData xmlLanguage, string key, string language);
    bool TryGetApplicationVersion(ExFunc exFunc, ref string version);
    /// <summary>
    /// Both list methods take the DeviceProcessInfo and the list by ref and also return a bool.
    /// </summary>
    bool GetProcessExeList(ExFunc exFunc, ref DeviceProcessInfo processInfo, ref List<string> list);
    bool GetDataPathList(ExFunc exFunc, ref DeviceProcessInfo processInfo, ref List<string> list);
}
