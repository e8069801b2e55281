/*
 * Declares reading one registry value by path and name, with a caller-supplied default string.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyRegistryReader
{
    string ReadValue(string path, string valueName, string defaultValue);
}
