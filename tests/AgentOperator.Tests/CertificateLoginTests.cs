using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.OperatorApi;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using TA.IxdeTro.Integration.Services.Adapters;
using TA.OS;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Services;
using TA.OS.PerformCommands;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Proxy;
using TA.Services.Proxy;

namespace AgentOperator.Tests;

/// <summary>Certificate login against the stand-in, the token decrypted by IIxdeTro over the crypto provider stand-in.</summary>
public sealed class CertificateLoginTests : IAsyncLifetime
{
    private sealed class Settings : ICrossCryptoSettings
    {
        public string TspServerAddress => "http://127.0.0.1:9/tsp";
        public StoreLocation? StoreLocationDefault => StoreLocation.CurrentUser;
        public int? MaxFileSizeInMemory => 1 << 20;
        public string TempFilePath => Path.GetTempPath();
        public bool? DisableCheckPrivateKeyDateValidity => true;
        public IProxySettings ProxySettings => null;
    }

    private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("cert-login");
    private IIxdeTro _ixdeTro;
    private OperatorApiHost _api;

    public async Task InitializeAsync()
    {
        CryptoProviderStandIn.Install(_home.FullName);
        IxdeTroFactory.Initialize();
        _ixdeTro = IxdeTroFactory.Create(new Settings());
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _api = await OperatorApiHost.StartAsync(port);
        // The operator enveloping the session token to the GOST certificate sent.
        _api.Envelope = (certificate, content) =>
        {
            var recipient = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single(q => q.RawData.SequenceEqual(certificate));
            using var output = new MemoryStream();
            _ixdeTro.Encrypt.Pkcs7.Encrypt(new MemoryStream(content), output, new[] { recipient },
                cryptType: CryptType.BerEncoding, algorithm: CryptAlgorithm.GOST_R_3411_2012256);
            return output.ToArray();
        };
    }

    public async Task DisposeAsync()
    {
        await _api.DisposeAsync();
        IxdeTroFactory.DeInitialize();
        _home.Delete(true);
    }

    [Fact]
    public async Task Auto_sign_logs_in_by_certificate_and_reads_the_pending_chains_with_its_session()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["OSIntegrationConfig:OSEndPointInfo:IntegrationApiAddress"] = _api.Address
        }).Build());
        services.AddSingleton(_ixdeTro).AddScoped<IPkcs7DecryptAdapter, Pkcs7DecryptAdapter>()
            .AddSingleton<IInitialProxy, InitialProxy>().AddSingleton<IHttpClientCreator, HttpClientCreator>();
        Telbenix.Optimization.Infrastructure.Deploy(services);
        OSIntegrationInfrastructure.Deploy(services);
        PerformCommandsInfrastructure.Deploy(services);
        await using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var org = new OrgData
        {
            Id = Guid.NewGuid(), OSAbonentId = Guid.NewGuid(),
            Cert = new CertData { Thumb = certificate.Thumbprint, Body = Convert.ToBase64String(certificate.RawData) }
        };
        var chain = Guid.NewGuid();
        _api.PendingPackageChains.Enqueue(chain);
        var args = new PerformCommandsArgs(scope.ServiceProvider.GetRequiredService<IOSAuthService>(), org, CancellationToken.None);

        var chains = await scope.ServiceProvider.GetRequiredService<IRequestClient>().GetPendingPackageChains(args);

        Assert.Equal(new[] { chain }, chains.PackageChainIds);
        Assert.Equal(org.OSAbonentId, _api.Sessions[org.AccessToken].AbonentId);
    }
}
