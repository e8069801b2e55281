namespace QuataVik.Services.Setup;

/// <summary>State of the S3 setup read at one moment, assessed step by step.</summary>
public sealed record S3SetupSnapshot
{
}
