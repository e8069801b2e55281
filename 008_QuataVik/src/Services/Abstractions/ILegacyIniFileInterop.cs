/*
 * Declares string reads and writes of INI entries addressed by file path, section and key.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyIniFileInterop
{
    void Write(string filePath, string section, string key, string value);
    string Read(string filePath, string section, string key);
}
