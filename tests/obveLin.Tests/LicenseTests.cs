using obveLin.Models;
using obveLin.Services;
using obveLin.Util;

namespace obveLin.Tests;

public class LicenseTests
{
    [Fact]
    public void NoLicenceIsInstalledAndAnyKeyIsRefused()
    {
        using var home = new ObveLinHome();
        var interop = new QuaronexManagerInterop(null);
        Assert.False(interop.InstalledLicense.Installed);

        Assert.Throws<InvalidLicenseException>(() => interop.InstallNewLicense("ANY-KEY"));

        File.WriteAllText(Locations.LicenseFile, "{}");
        interop.ReReadInstalledLicense();
        Assert.True(interop.InstalledLicense.Installed);
        Assert.False(interop.InstalledLicense.Valid);
    }

    [Fact]
    public void PairedBucketsRequireALicenceToMount()
    {
        using var home = new ObveLinHome();
        var interop = new QuaronexManagerInterop(null);
        interop.PairS3Bucket("data", "prod.s3c");
        interop.PairPublicGoogleBucket("open");

        var providers = QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(interop, "s3://data/reports");

        var provider = Assert.Single(providers);
        Assert.Equal("prod", provider.ProviderName);
        Assert.Equal("s3", provider.Type);
        Assert.False(provider.CanMount);
        Assert.Equal("1 of 1 buckets require a license", provider.LicenseWarning);
    }

    [Fact]
    public void LicenceCheckThatCannotRunMarksBucketsAsCheckFailed()
    {
        using var home = new ObveLinHome();
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", "/nonexistent");
        try
        {
            var interop = new QuaronexManagerInterop(null);
            interop.PairS3Bucket("data", "prod.s3c");
            var bucket = Assert.Single(Assert.Single(QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(interop, "")).Buckets);
            Assert.Equal(BucketInfo.LicenseCheckFailedWarning, bucket.LicenseWarning);
            Assert.False(bucket.CanMount);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
