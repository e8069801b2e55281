using Microsoft.Win32;
using QuataVik.Infrastructure.Windows;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

/// <summary>
/// Settings kept under the current user's registry key (on other systems in the settings file of
/// <see cref="RegistryHelper"/>).
/// </summary>
internal sealed class RegistryStore : IRegistryStore
{
    public string? Get(string subKeyPath, string valueName) => RegistryHelper.Get(subKeyPath, valueName);

    public void Set(string subKeyPath, string valueName, string value) => RegistryHelper.Set(subKeyPath, valueName, value);
}
