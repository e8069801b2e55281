using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.Interface.Support;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.Interface.Data.InternalAbstract;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Telbenix.SystemData;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.InternalAbstractions.Models;
using Telbenix.SystemData.Service.Internal;

namespace Diagnostics.Tests;

/// <summary>
/// Crypto library of a machine with no crypto provider: every call fails as the real one does there.
/// </summary>
internal sealed class NoProviderIxdeTro : IIxdeTro
{
    private static T Fail<T>() => throw new CryptoProviderNotFoundException(unchecked((int)0x80090017));
    public ICspVersion GetCspVersion(CspType cspType = CspType.Type_4) => Fail<ICspVersion>();
    public ILicenseValidationResult ValidateLicense(CspType cspType = CspType.Type_4) => Fail<ILicenseValidationResult>();
    public IIxdeTroHash Hash => Fail<IIxdeTroHash>();
    public IIxdeTroSign Sign => Fail<IIxdeTroSign>();
    public IIxdeTroVerifySign VerifySign => Fail<IIxdeTroVerifySign>();
    public IIxdeTroEncrypt Encrypt => Fail<IIxdeTroEncrypt>();
    public IIxdeTroDecrypt Decrypt => Fail<IIxdeTroDecrypt>();
    public ITxCrlManager CrlManager => Fail<ITxCrlManager>();
    public ITxReenroleManager ReenroleManager => Fail<ITxReenroleManager>();
    public IIxdeTroCertificateOperations IxdeTroCertificateOperations => Fail<IIxdeTroCertificateOperations>();
    public IIxdeTroToken Token => Fail<IIxdeTroToken>();
    public ITxCertStore OpenStore(System.Security.Cryptography.X509Certificates.StoreLocation storeLocation, string storeName = "My") => Fail<ITxCertStore>();
    public IX509CertificateTx2Validator CreateValidator(CommonValidatorParams parameters) => Fail<IX509CertificateTx2Validator>();
    public IX509CertificateTx2Validator CreateValidatorForReenroll(ReenroleValidatorParams parameters) => Fail<IX509CertificateTx2Validator>();
    public X509Certificate2Tx CreateCertByPublicKeyBase64(string value, IX509CertificateTx2Validator validator = null) => Fail<X509Certificate2Tx>();
}

public static class SystemDataHost
{
    public static IServiceCollection Services() => new ServiceCollection()
        .AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance)
        .AddSingleton(typeof(ILogger<>), typeof(Logger<>))
        .AddSingleton<IIxdeTro, NoProviderIxdeTro>()
        .AddTxSystemData();

    public static IServiceProvider Build() => Services().BuildServiceProvider();
}

public class SystemDataTests
{
    [Fact]
    public void UnixCollectorReadsThisMachine()
    {
        var collector = SystemDataHost.Build().GetRequiredService<IDataCollector>();

        var os = collector.GetOsData;
        Assert.Equal(SystemType.Linux, os.SystemType);
        Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), os.ProductId);
        Assert.Equal("x" + (Environment.Is64BitOperatingSystem ? "64" : "32"), os.Architecture);

        var pc = collector.GetPcInfo;
        Assert.Equal(Environment.MachineName, pc.Name);
        Assert.True(pc.RamInfo.TotalSize.Bytes >= pc.RamInfo.AvailableSize.Bytes && pc.RamInfo.AvailableSize.Bytes > 0);
        // Only a root file system on a /dev device is listed (not overlay, tmpfs).
        var rootOnDevice = File.ReadLines("/proc/mounts").Select(line => line.Split(' '))
            .Any(fields => fields[1] == "/" && fields[0].StartsWith("/dev"));
        Assert.Equal(rootOnDevice ? ["/"] : [], pc.FileStorageInfos.Select(disk => disk.RootPath));
        Assert.All(pc.FileStorageInfos, disk => Assert.True(disk.TotalSize.Bytes > 0));

        Assert.Equal(Environment.IsPrivilegedProcess, collector.GetUserInSystemInfo.IsUserAdmin);
    }

    [Fact]
    public void CryptoPartsAreAbsentWithoutProvider()
    {
        var collector = SystemDataHost.Build().GetRequiredService<IDataCollector>();

        Assert.Null(collector.GetSoftwareInfo.CryptoProviders);
        Assert.Null(collector.GetStorages);
        Assert.Null(collector.GetCertificates(StorageType.My, CancellationToken.None));
    }

    /// <summary>This machine, but df -H tells of a root disk of two terabytes.</summary>
    private sealed class TerabyteRootDisk(ProcessRunner runner) : IProcessRunner
    {
        public ProcessResultInfo RunProcess(ProcessRunArgs args) => args.Arguments == "-c \"df -H\""
            ? new ProcessResultInfo { IsProcessEndWork = true, ExitCode = 0, Output = "Filesystem      Size  Used Avail Use% Mounted on\n/dev/vda        2T    1T   940G  52% /" }
            : runner.RunProcess(args);
    }

    [Fact]
    public void UnixCollectorReadsATerabyteRootDisk()
    {
        var collector = SystemDataHost.Services()
            .AddSingleton<ProcessRunner>()
            .AddSingleton<IProcessRunner, TerabyteRootDisk>()
            .BuildServiceProvider()
            .GetRequiredService<IDataCollector>();

        var disk = Assert.Single(collector.GetPcInfo.FileStorageInfos);
        Assert.Equal(2e12, disk.TotalSize.Bytes);
        Assert.Equal(940e9, disk.AvailableSize.Bytes);
    }
}
