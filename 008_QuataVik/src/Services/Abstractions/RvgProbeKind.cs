/*
 * Where a probe looks: a registry value, an environment variable, a folder template or a folder
 * search.
 */
namespace QuataVik.Services.Abstractions;

public enum RvgProbeKind
{
    RegistryValue,
    EnvironmentVariable,
    FolderTemplate,
    FolderSearch,
    VendorRootFolderSearch
}
