using System;
using System.Linq;

namespace obveLin.Util;

public static class CloudPathUtil
{
    public static bool IsStorjUri(string? uri) => uri?.StartsWith("sj://", StringComparison.Ordinal) ?? false;

    public static string CloudRootProviderFromProtocolStyle(string bucket)
    {
        return bucket[..2] switch
        {
            "s3" => "S3",
            "gs" => "GCS",
            "az" => "Azure",
            "sj" => "Storj Uplink",
            _ => throw new ArgumentException("Cloud root provider not recognised for " + bucket)
        };
    }

    public static string CloudRootProviderToProtocolStyle(string? provider)
    {
        return provider switch
        {
            "S3" => "s3://",
            "GCS" => "gs://",
            "Azure" => "az://",
            "S3 Compatible" => "s3://",
            "Storj Uplink" => "sj://",
            _ => ""
        };
    }

    public static string CloudRootProviderToPathStyle(string? provider)
    {
        return provider switch
        {
            "S3" => "/quaronex/s3/",
            "GCS" => "/quaronex/gs/",
            "Azure" => "/quaronex/az/",
            "S3 Compatible" => "/quaronex/s3/",
            "Storj Uplink" => "/quaronex/sj/",
            _ => "/quaronex/"
        };
    }

    public static string ProtocolStyleToPathStyle(string protocolStyle)
    {
        return protocolStyle[..5] switch
        {
            "s3://" => $"/quaronex/s3/{protocolStyle[5..]}",
            "gs://" => $"/quaronex/gs/{protocolStyle[5..]}",
            "az://" => $"/quaronex/az/{protocolStyle[5..]}",
            "sj://" => $"/quaronex/sj/{protocolStyle[5..]}",
            _ => "/quaronex/"
        };
    }

    public static bool PathCompare(string? s1, string? s2)
    {
        if (s1 == null && s2 == null) return true; // Both null are considered equal
        if (s1 == null || s2 == null) return false; // One null and the other not null are not equal
        return s1.Equals(s2, StringComparison.OrdinalIgnoreCase); // Both not null use case-insensitive compare
    }

    public static bool IsWebSubPath(string path, string potentialSubPath)
    {
        if (path.Length == 0) return true; // Empty path is a parent of everything
        // Appending "/" stops "a/b" from counting as the parent of "a/bc". "a/b/c" still matches,
        // because it starts with "a/b/".
        var ensuredTrailingSlashPath = path.EndsWith('/') ? path : path + "/";
        return potentialSubPath.StartsWith(ensuredTrailingSlashPath, StringComparison.OrdinalIgnoreCase);
    }

    public static bool PathsConflict(string path1, string path2)
    {
        // Two paths conflict when they are equal or when either one lies under the other,
        // case-insensitively.
        if (PathCompare(path1, path2)) return true;
        return IsWebSubPath(path1, path2) || IsWebSubPath(path2, path1);
    }

    public static string SanitizeKeyPrefix(string? keyPrefix)
    {
        if (string.IsNullOrWhiteSpace(keyPrefix)) return "";
        // Backslashes become slashes, outer slashes are removed, and blank segments are dropped.
        // For example, " \a\ /b// " becomes "a/ /b", is split into "a", " " and "b", and is
        // rejoined as "a/b".
        var segments = keyPrefix.Trim().Replace('\\', '/').Trim('/').Split('/')
            .Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        return string.Join("/", segments);
    }

    public static string AppendKeyPrefix(string cloudRoot, string? keyPrefix)
    {
        var sanitized = SanitizeKeyPrefix(keyPrefix);
        if (string.IsNullOrEmpty(sanitized))
            return cloudRoot;
        return cloudRoot.TrimEnd('/') + "/" + sanitized;
    }

    public static string ExtractKeyPrefix(string cloudRoot, string baseCloudRoot)
    {
        if (string.IsNullOrEmpty(cloudRoot) || string.IsNullOrEmpty(baseCloudRoot))
            throw new ArgumentException($"CloudRoot and baseCloudRoot must not be null or empty. " +
                                        $"CloudRoot: '{cloudRoot}', BaseCloudRoot: '{baseCloudRoot}'");

        baseCloudRoot = baseCloudRoot.TrimEnd('/');
        if (!cloudRoot.StartsWith(baseCloudRoot, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException($"CloudRoot '{cloudRoot}' does not start with base '{baseCloudRoot}'. " +
                                        "This indicates corrupted configuration data or incorrect usage.");

        // Ensure baseCloudRoot is at a path-segment boundary, not a partial segment like s3://my-bucket matching s3://my-bucket123
        if (cloudRoot.Length > baseCloudRoot.Length && cloudRoot[baseCloudRoot.Length] != '/')
            throw new ArgumentException($"CloudRoot '{cloudRoot}' matches base '{baseCloudRoot}' " +
                                        "at a partial segment boundary. " +
                                        "This indicates corrupted configuration data or incorrect usage.");

        return cloudRoot[baseCloudRoot.Length..].Trim('/');
    }

    public static string BucketNameFromUri(string uri)
    {
        if (uri is not { Length: > 5 } || !uri.Contains("://") || uri[5..].Contains("//"))
            throw new ArgumentException("URI is invalid '" + uri + "'");

        if (uri[..2].Equals("az", StringComparison.OrdinalIgnoreCase))
        {
            // For Azure we need two bucket segments. First is the Azure account name and second is the Azure container name
            // i.e az://<account>/<container>/<path>
            var bucketSegs = uri[5..].Split("/");
            if (bucketSegs.Length < 2)
            {
                throw new ArgumentException("Azure URI needs to contain both account and container");
            }
            return bucketSegs[0] + "/" + bucketSegs[1];
        }

        return uri[5..].Split("/")[0];
    }

    /// <summary>
    /// For example, "acct/cont" with ".json" gives "acct_cont.json", so Azure bucket names map to a
    /// single flat file name.
    /// </summary>
    public static string BucketStoreFileName(string bucketName, string ext) => bucketName.Replace("/", "_").Replace("\\", "_") + ext;
}
