namespace QuataVik.Services.Abstractions;

/// <summary>Endpoint, bucket, prefix and keys of the S3 storage the app talks to.</summary>
public sealed record S3ConnectionProfile(
    string Endpoint,
    string Bucket,
    string? Prefix,
    string AccessKey,
    string SecretKey);
