using System.Security.Cryptography.X509Certificates;
using CryptoProvider.StandIn;
using Helpers.FileSystem;
using Helpers.Interfaces;
using IxdeTro;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Telbenix.SystemData;
using TA.SW.Abstractions.Services.CertificateManagement;
using TA.SW.Services;
using TA.Ui.Interfaces;
using TA.Domain.Enums.Crypto;
using TA.SW.Services.Impls.Common;
using TA.SW.Services.Impls.Software.Crypto;

namespace AgentSoftware.Tests;

/// <summary>The Linux crypto service over IIxdeTro as the factory builds it on the provider stand-in.</summary>
[Collection("crypto provider stand-in")]
public sealed class SwCryptoServiceTests : IDisposable
{
    internal sealed class Settings : ICrossCryptoSettings
    {
        public string TspServerAddress => "http://127.0.0.1:9/tsp";
        public StoreLocation? StoreLocationDefault => StoreLocation.CurrentUser;
        public int? MaxFileSizeInMemory => 1 << 20;
        public string TempFilePath => Path.GetTempPath();
        public bool? DisableCheckPrivateKeyDateValidity => true;
        public IProxySettings ProxySettings => null;
    }

    private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("sw-crypto-tests");
    private readonly IServiceProvider _services;

    public SwCryptoServiceTests()
    {
        CryptoProviderStandIn.Install(_home.FullName);
        IxdeTroFactory.Initialize();
        _services = new ServiceCollection()
            .AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance)
            .AddSingleton(typeof(ILogger<>), typeof(Logger<>))
            .AddSingleton<IIxdeTro>(IxdeTroFactory.Create(new Settings()))
            .AddSingleton<IFileSystemAssistant, FileSystemAssistant>()
            .AddTxSystemData()
            .AddSingleton<IUiOperation, UiOperation>()
            .AddSwServices().AddLinuxSwServices()
            .BuildServiceProvider();
    }

    public void Dispose()
    {
        IxdeTroFactory.DeInitialize();
        _home.Delete(true);
    }

    [Fact]
    public void Linux_crypto_service_reports_the_installed_provider_version()
    {
        // No download happens on this path, so the downloader's client creator is never asked for.
        var service = ActivatorUtilities.CreateInstance<LinuxCryptoService>(_services, new FileDownloader(null!));
        var csp = _services.GetRequiredService<IIxdeTro>().GetCspVersion(CspType.CryptoPro);

        var info = service.GetInstalledCryptoProviderVersionInfo();

        Assert.Equal(CryptoProviderType.CryptoPro, info.Type);
        Assert.Equal($"{csp.MajorVer}.{csp.MinorVer}.{csp.BuildVer}", info.Version);
    }

    [Fact]
    public async Task CA_certificate_is_installed_into_the_users_store_once()
    {
        using var key = System.Security.Cryptography.RSA.Create(2048);
        using var cert = new CertificateRequest("CN=Test CA", key, System.Security.Cryptography.HashAlgorithmName.SHA256,
            System.Security.Cryptography.RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        using var scope = _services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ICertificateManagementService>();
        Assert.DoesNotContain(cert.Thumbprint, service.GetCACertThumbs(), StringComparer.OrdinalIgnoreCase);

        await service.InstallCACert(Convert.ToBase64String(cert.RawData));
        await service.InstallCACert(Convert.ToBase64String(cert.RawData));

        Assert.Single(service.GetCACertThumbs(), t => string.Equals(t, cert.Thumbprint, StringComparison.OrdinalIgnoreCase));
    }
}
