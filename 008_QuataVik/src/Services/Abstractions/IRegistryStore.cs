/*
 * Declares getting and setting string registry values by subkey path and value name; Get may
 * return null.
 */
namespace QuataVik.Services.Abstractions;

public interface IRegistryStore
{
    string? Get(string subKeyPath, string valueName);
    void Set(string subKeyPath, string valueName, string value);
}
