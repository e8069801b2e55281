/*
 * Maps StorageProviderKind values to and from the strings that are persisted and displayed, and
 * holds the registry and configuration key names used for the provider choice. Options lists one
 * entry, AWS S3. Parsing accepts several aliases per kind, and the persisted strings it writes map
 * back to the same kind.
 */
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Settings;

internal sealed record S3StorageProviderSelectionOption(
    StorageProviderKind Kind,
    string PersistedValue,
    string DisplayName
);

internal static class S3StorageProviderSelectionCatalog
{
    private static readonly IReadOnlyList<S3StorageProviderSelectionOption> CachedOptions =
    [
        new S3StorageProviderSelectionOption(
            StorageProviderKind.AwsS3,
            PersistedValue: "aws",
            DisplayName: "AWS S3"
        ),
    ];

    /// <summary>
    /// S3EndpointResolver also reads per-provider hosts under this registry path.
    /// </summary>
    internal const string RegistryPath = "Software\\Torterex\\Propojka";
    internal const string RegistryValueName = "S3Provider";
    internal const string ConfigKey = "Local:S3Provider";
    internal const string DeviceProviderRawConfigKey = "DeviceSettings:S3ProviderRaw";

    internal static IReadOnlyList<S3StorageProviderSelectionOption> Options => CachedOptions;

    internal static StorageProviderKind DefaultKind => StorageProviderKind.AwsS3;

    internal static bool TryMapProviderKind(string? rawValue, out StorageProviderKind kind)
    {
        // Input is trimmed and lowercased, so " AWS-S3 " matches "aws-s3"; null falls to the
        // default branch. Note that "seaweedfs" maps to AwsS3, while plain "s3" maps to
        // MinioLegacy.
        switch (rawValue?.Trim().ToLowerInvariant())
        {
            case "seaweedfs":
            case "seaweed":
            case "aws":
            case "awss3":
            case "aws-s3":
                kind = StorageProviderKind.AwsS3;
                return true;

            case "minio":
            case "legacy":
            case "miniolegacy":
            case "minio-legacy":
            case "s3":
                kind = StorageProviderKind.MinioLegacy;
                return true;

            default:
                // An unknown value still sets kind to MinioLegacy but returns false, so callers
                // must check the result before using kind.
                kind = StorageProviderKind.MinioLegacy;
                return false;
        }
    }

    internal static string ToPersistedValue(StorageProviderKind kind)
    {
        // Every kind other than AwsS3 persists as "minio", which TryMapProviderKind reads back as
        // MinioLegacy.
        return kind == StorageProviderKind.AwsS3 ? "aws" : "minio";
    }

    internal static string ToDisplayName(StorageProviderKind kind)
    {
        return kind == StorageProviderKind.AwsS3 ? "AWS S3" : "MinIO";
    }
}
