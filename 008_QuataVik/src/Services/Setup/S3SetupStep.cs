namespace QuataVik.Services.Setup;

/// <summary>Steps of the S3 setup wizard.</summary>
public enum S3SetupStep
{
}
