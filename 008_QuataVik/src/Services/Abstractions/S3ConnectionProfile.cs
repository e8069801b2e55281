namespace QuataVik.Services.Abstractions;

/// <summary>Endpoint and keys of the S3 storage the app talks to.</summary>
public sealed record S3ConnectionProfile
{
}
