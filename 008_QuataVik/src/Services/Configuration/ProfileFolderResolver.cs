using System.Text.Json;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Configuration;

/// <summary>
/// Maps a sync profile to its local folder, preferring a per-profile override and following a root
/// whose fingerprint turns up at another mount. Without a registry store, overrides and
/// fingerprints live only in memory and are lost when the process ends.
/// </summary>
internal sealed class ProfileFolderResolver : IProfileFolderResolver
{
    private const string SubKeyPath = "Software\\Torterex\\Propojka";
    private const string ValueNamePrefix = "FolderOverride_";
    private const string IdentityValueNamePrefix = "RootIdentity_";

    private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

    private readonly IRegistryStore? _registryStore;
    private readonly Dictionary<string, string> _memoryOnly =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _memoryIdentity =
        new(StringComparer.OrdinalIgnoreCase);

    public ProfileFolderResolver(IRegistryStore? registryStore = null)
    {
        _registryStore = registryStore;
    }

    public string? Resolve(ExternalDataProfileSettings profile)
    {
        return ResolvePath(profile.IdExternalDataProfile, profile.Path);
    }

    public string? ResolvePath(Guid profileId, string? configuredPath)
    {
        return ResolveDetailed(profileId, configuredPath).Folder;
    }

    /// <summary>
    /// A null Folder with a message means "wait". A null Folder with no message means nothing is
    /// configured at all.
    /// </summary>
    public FolderResolution ResolveDetailed(Guid profileId, string? configuredPath)
    {
        var overridePath = GetOverride(profileId);
        if (string.IsNullOrWhiteSpace(overridePath))
        {
            var path = string.IsNullOrWhiteSpace(configuredPath)
                ? null
                : configuredPath.Trim();

            // No selection from Settings: fall back to what the dashboard
            // configured, unchanged.
            if (path == null)
            {
                return new FolderResolution(null, null);
            }

            // A profile created from the dashboard carries no fingerprint.
            // Stamp one onto the folder it already points at so that a
            // sync root which is later moved can be followed.
            var unstampedIdentity = ReadIdentity(profileId);
            // This branch returns the configured path as it stands even when stamping fails, so a
            // first run never blocks syncing.
            if (unstampedIdentity == null)
            {
                var rootId = SyncRootIdentity.ReadOrCreateRootId(path);
                if (!string.IsNullOrWhiteSpace(rootId))
                {
                    WriteIdentity(profileId, new SyncRootIdentityRecord(
                        rootId, SyncRootIdentity.PathWithinMount(path)));
                }

                return new FolderResolution(path, null);
            }

            if (Directory.Exists(path) &&
                SyncRootIdentity.IsRoot(path, unstampedIdentity.RootId))
            {
                return new FolderResolution(path, null);
            }

            // The dashboard now points at a different folder than the one
            // fingerprinted, so stamp the new folder instead of following the old root.
            if (!string.Equals(SyncRootIdentity.PathWithinMount(path), unstampedIdentity.PathWithin,
                    StringComparison.OrdinalIgnoreCase))
            {
                var newRootId = SyncRootIdentity.ReadOrCreateRootId(path);
                WriteIdentity(profileId, string.IsNullOrWhiteSpace(newRootId)
                    ? null
                    : new SyncRootIdentityRecord(newRootId, SyncRootIdentity.PathWithinMount(path)));
                return new FolderResolution(path, null);
            }

            var movedUnstamped = SyncRootIdentity.FindMovedRoot(
                unstampedIdentity.RootId,
                unstampedIdentity.PathWithin,
                SyncRootIdentity.ConnectedMountRoots());
            if (movedUnstamped != null)
            {
                Log.Info(
                    "Profile folder followed its root. Profile={Profile} From={From} To={To}",
                    profileId, path, movedUnstamped);

                // Following a move turns the configured path into an override, so later calls take
                // the override branch instead.
                MinIOS3.LocalFileSyncMetadata.RelocateRoot(path, movedUnstamped);
                SetOverride(profileId, movedUnstamped);
                return new FolderResolution(movedUnstamped, null);
            }

            // The volume itself is unplugged. The override is left untouched
            // and no folder comes back, so nothing is synced somewhere wrong
            // until the volume is remounted.
            if (!Directory.Exists(path))
            {
                return new FolderResolution(null,
                    "The disk holding this folder is not connected right now, so syncing waits until it is back.");
            }

            // The path exists but holds another root's fingerprint and no moved copy was found, so
            // the configured path is still used.
            return new FolderResolution(path, null);
        }

        var identity = ReadIdentity(profileId);
        if (identity == null)
        {
            // Written before fingerprints existed. Stamp it now, so that
            // the next move can be followed, and keep using the path as it
            // stands — there is nothing to compare it against yet.
            var rootId = SyncRootIdentity.ReadOrCreateRootId(overridePath);
            // When no fingerprint can be read or created, no identity is stored and the same check
            // repeats on every call.
            if (string.IsNullOrWhiteSpace(rootId))
            {
                return new FolderResolution(overridePath, null);
            }

            identity = new SyncRootIdentityRecord(
                rootId, SyncRootIdentity.PathWithinMount(overridePath));
            WriteIdentity(profileId, identity);
            return new FolderResolution(overridePath, null);
        }

        // The stored path exists and carries the fingerprint we recorded.
        if (Directory.Exists(overridePath) && SyncRootIdentity.IsRoot(overridePath, identity.RootId))
        {
            return new FolderResolution(overridePath, null);
        }

        var moved = SyncRootIdentity.FindMovedRoot(
            identity.RootId, identity.PathWithin, SyncRootIdentity.ConnectedMountRoots());

        if (moved != null)
        {
            Log.Info(
                "Profile folder followed its root. Profile={Profile} From={From} To={To}",
                profileId, overridePath, moved);

            SetOverride(profileId, moved);

            // Re-anchor the fingerprint to where the path now begins.
            WriteIdentity(profileId, new SyncRootIdentityRecord(
                identity.RootId, SyncRootIdentity.PathWithinMount(moved)));

            return new FolderResolution(moved, null);
        }

        // Nothing was found elsewhere. The override is deliberately left
        // exactly as it is: the disk may simply be unplugged, and losing
        // the path over a temporary absence would be unrecoverable.
        return new FolderResolution(null,
            "The disk holding this folder is not connected right now, so syncing waits until it is back.");
    }

    private SyncRootIdentityRecord? ReadIdentity(Guid profileId)
    {
        var raw = _registryStore is not null
            ? _registryStore.Get(SubKeyPath, IdentityValueName(profileId))
            : _memoryIdentity.TryGetValue(Key(profileId), out var inMemory) ? inMemory : null;

        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        try
        {
            var record = JsonSerializer.Deserialize<SyncRootIdentityRecord>(raw);
            // A record with a blank RootId counts as no fingerprint, which is how the empty value
            // written by clearing is read back.
            return string.IsNullOrWhiteSpace(record?.RootId) ? null : record;
        }
        catch (JsonException)
        {
            // A damaged value is treated as no fingerprint at all.
            return null;
        }
    }

    private void WriteIdentity(Guid profileId, SyncRootIdentityRecord? identity)
    {
        // A null identity is stored as an empty string rather than deleted, and ReadIdentity
        // treats that as absent.
        var json = identity == null ? string.Empty : JsonSerializer.Serialize(identity);

        if (_registryStore is not null)
        {
            _registryStore.Set(SubKeyPath, IdentityValueName(profileId), json);
            return;
        }

        _memoryIdentity[Key(profileId)] = json;
    }

    private static string Key(Guid profileId) => profileId.ToString("N");

    private static string IdentityValueName(Guid profileId) =>
        IdentityValueNamePrefix + profileId.ToString("N");

    public bool HasOverride(Guid profileId)
        => GetOverride(profileId) != null;

    public string? GetOverride(Guid profileId)
    {
        var raw = Read(profileId);
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }
        var trimmed = raw.Trim();
        // The trimmed result cannot be empty here, so the length check only guards against
        // whitespace that IsNullOrWhiteSpace missed.
        return trimmed.Length == 0 ? null : trimmed;
    }

    public void SetOverride(Guid profileId, string? folder)
    {
        if (folder is null || string.IsNullOrWhiteSpace(folder))
        {
            ClearOverride(profileId);
            return;
        }
        var trimmed = folder.Trim();

        // Re-pointing an existing profile moves the sync state recorded for
        // the old folder along with it.
        var previous = GetOverride(profileId);
        // The comparison ignores case, so a change in casing alone does not relocate sync
        // metadata.
        if (!string.IsNullOrWhiteSpace(previous) &&
            !string.Equals(previous, trimmed, StringComparison.OrdinalIgnoreCase))
        {
            // The metadata is relocated before the new path is written, while the old root can
            // still be read through GetOverride.
            MinIOS3.LocalFileSyncMetadata.RelocateRoot(previous, trimmed);
        }

        Write(profileId, trimmed);

        var rootId = SyncRootIdentity.ReadOrCreateRootId(trimmed);
        if (!string.IsNullOrWhiteSpace(rootId))
        {
            WriteIdentity(profileId, new SyncRootIdentityRecord(
                rootId, SyncRootIdentity.PathWithinMount(trimmed)));
        }
        else
        {
            // The fingerprint could not be stamped. Clearing an existing
            // fingerprint rather than leaving one that describes an older
            // path keeps the resolution from "rescuing" a path the operator
            // just changed.
            WriteIdentity(profileId, null);
        }
    }

    public void ClearOverride(Guid profileId)
    {
        // Clearing writes empty values rather than removing them, and GetOverride and ReadIdentity
        // both treat empty as unset.
        Write(profileId, string.Empty);
        WriteIdentity(profileId, null);
    }

    private string? Read(Guid profileId)
    {
        if (_registryStore is not null)
        {
            return _registryStore.Get(SubKeyPath, ValueName(profileId));
        }
        return _memoryOnly.TryGetValue(profileId.ToString("N"), out var value) ? value : null;
    }

    private void Write(Guid profileId, string value)
    {
        if (_registryStore is not null)
        {
            _registryStore.Set(SubKeyPath, ValueName(profileId), value);
            return;
        }
        _memoryOnly[profileId.ToString("N")] = value;
    }

    private static string ValueName(Guid profileId) => ValueNamePrefix + profileId.ToString("N");
}
