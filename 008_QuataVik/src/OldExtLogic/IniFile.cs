/*
 * Reads and writes Windows INI files through the kernel32 private-profile API. Each instance is
 * bound to the one file path given at construction. Deletes rely on the API's convention that a
 * null value removes a key and a null key removes a whole section.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace QuataVik.OldExtLogic;

internal class IniFile
{
    private readonly string _filePath;

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    private static extern int GetPrivateProfileString(string section, string key, string @default,
        StringBuilder retVal, int size, string filePath);

    public IniFile(string iniPath)
    {
        _filePath = iniPath;
    }

    public string Read(string section, string key)
    {
        // Values longer than the 255-character buffer come back truncated, and a missing key
        // yields the empty default.
        var retVal = new StringBuilder(255);
        GetPrivateProfileString(section, key, "", retVal, 255, _filePath);
        return retVal.ToString();
    }

    public void Write(string section, string key, string value)
    {
        WritePrivateProfileString(section, key, value, _filePath);
    }

    public void DeleteKey(string section, string key)
    {
        Write(section, key, null);
    }

    public void DeleteSection(string section)
    {
        Write(section, null, null);
    }

    public bool KeyExists(string section, string key)
    {
        // A key whose stored value is empty also reads as "" and so counts as absent.
        return Read(section, key).Length > 0;
    }
}
