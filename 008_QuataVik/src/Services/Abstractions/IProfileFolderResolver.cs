/*
 * Declares resolving a profile's folder, either from its settings or from a profile id and a
 * configured path, with a detailed variant returning a FolderResolution. It also declares
 * per-profile override check, get, set and clear operations.
 */
using QuataVik.Models;

namespace QuataVik.Services.Abstractions;

public interface IProfileFolderResolver
{
    string Resolve(ExternalDataProfileSettings profile);
    string ResolvePath(Guid profileId, string configuredPath);
    FolderResolution ResolveDetailed(Guid profileId, string configuredPath);
    bool HasOverride(Guid profileId);
    string GetOverride(Guid profileId);
    void SetOverride(Guid profileId, string folder);
    void ClearOverride(Guid profileId);
}
