using obveLin.Models;
using obveLin.Services;
using obveLin.Util;

namespace obveLin.Tests;

public class MountTests
{
    private static (QuaronexMountService Service, NotificationService Notifications) Start(ObveLinHome home)
    {
        var notifications = new NotificationService();
        var service = new QuaronexMountService(new MountConfigService(Locations.ConfigurationFilePath), new LinuxPlatformOperations(), notifications);
        return (service, notifications);
    }

    private static QuaronexMount AddMount(QuaronexMountService service, ObveLinHome home, string cloudRoot)
    {
        var mount = new QuaronexMount { MountName = "cloud", MountPath = Path.Combine(home.Root, "mnt"), CloudRoot = cloudRoot };
        service.MountsConfig.Mounts.Add(mount);
        return mount;
    }

    [Fact]
    public async Task EnablingAMountStartsTheBackendAndUnmountStopsIt()
    {
        using var home = new ObveLinHome();
        Directory.CreateDirectory(Path.Combine(home.Buckets, "s3", "data"));
        var (service, notifications) = Start(home);
        var mount = AddMount(service, home, "/quaronex/");

        await service.Mount(mount);

        Assert.Empty(notifications.Notifications);
        Assert.True(mount.Enabled);
        Assert.True(Directory.Exists(Path.Combine(mount.MountPath, "s3", "data")));
        Assert.Contains("\"Enabled\": true", File.ReadAllText(Locations.ConfigurationFilePath));

        await service.Unmount(mount);

        Assert.False(mount.Enabled);
        Assert.Empty(Directory.GetFileSystemEntries(mount.MountPath));
    }

    [Fact]
    public async Task BucketWithoutLicenceIsNotMounted()
    {
        using var home = new ObveLinHome();
        Directory.CreateDirectory(Path.Combine(home.Buckets, "s3", "data"));
        var (service, notifications) = Start(home);
        var mount = AddMount(service, home, "/quaronex/s3/data");

        await service.Mount(mount);

        Assert.False(mount.Enabled);
        Assert.False(mount.InProgress);
        var error = Assert.IsType<ErrorNotificationPayload>(Assert.Single(notifications.Notifications).Payload);
        Assert.Contains("license check for its bucket failed", error.Latest.FullDetails);
    }

    [Fact]
    public async Task EntitlementCheckUnmountsAMountWhoseBucketsMayNotMount()
    {
        using var home = new ObveLinHome();
        Directory.CreateDirectory(Path.Combine(home.Buckets, "s3", "data"));
        var (service, _) = Start(home);
        var interop = new QuaronexManagerInterop(null);
        interop.PairS3Bucket("data", "prod.s3c");
        var mount = AddMount(service, home, "/quaronex/");
        mount.FilteredBuckets = QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(interop, "");
        await service.Mount(mount);
        Assert.True(mount.Enabled);
        var warnings = new List<string>();

        using var check = new EntitlementCheckService(interop, service, showWarning: (title, _) => warnings.Add(title),
            dispatchToUI: action => { action(); return Task.CompletedTask; });
        await check.CheckEntitlements();

        Assert.False(interop.InstalledLicense.Valid);
        Assert.False(mount.Enabled);
        Assert.Empty(Directory.GetFileSystemEntries(mount.MountPath));
        Assert.Equal(["License expired"], warnings);
    }
}
