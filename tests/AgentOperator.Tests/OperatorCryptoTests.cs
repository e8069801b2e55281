using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using CryptoProvider.StandIn;
using Helpers.Business;
using Helpers.Interfaces.Business;
using IxdeTro;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Processor;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.Services;
using Stubs.OperatorApi;
using TA.Domain.Enums.Crypto;
using TA.IxdeTro.Wrapper;
using TA.OS;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Services;
using TA.OS.PerformCommands;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.LoggingProvider;
using TA.Services.Interfaces.Proxy;
using TA.Services.Interfaces.Proxy.Models;
using TA.Services.Interfaces.TokenOperations;
using TA.Services.LoggingProvider;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.ContainerNameRequest;
using Telbenix.SystemData;
using Transport.Interfaces;
using Transport.Interfaces.Details;
using Transport.Interfaces.DTO;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;

namespace AgentOperator.Tests;

/// <summary>
/// Certificate login and package chains against the stand-in, the crypto work done by the processor
/// and IIxdeTro over the crypto provider stand-in.
/// </summary>
public sealed class OperatorCryptoTests : IAsyncLifetime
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

    /// <summary>The rest of the agent the processor's handlers ask for.</summary>
    private sealed class Agent : IContainerNameHandler, ITokenDriverService, IStatisticsCollector, IInitialProxy,
        IPasswordHandler, IBelsaNiaSerializer, IAgentVersionInfo
    {
        public string ReceiveContainerName(string previousContainerName) => previousContainerName;
        public bool ValidateTokenDriver(CryptoProviderType cryptoProvider = CryptoProviderType.CryptoPro) => true;
        public void AddMethod(string methodName, TimeSpan elapsedTime, MethodCallResultType methodCallResultType) { }
        public ProxySettings RawSettings => null;
        public Lazy<IWebProxy> LazyWebProxy { get; } = new(() => null);
        public ProcessingType ProcessingType => ProcessingType.Ui;
        public ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount,
            bool wrongLastInput) => new(false, null);
        public void AddHandler(IWebSocketHandler handler) { }
        public T Deserialize<T>(string json) => JsonSerializer.Deserialize<T>(json);
        public string CurrentVersion => "3.1.4";
        public int ProtocolVersion => 1;
    }

    private const string TsaAddress = "http://127.0.0.1:19410/";
    private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("operator-crypto");
    private IIxdeTro _ixdeTro;
    private OperatorApiHost _api;
    private ServiceProvider _provider;
    private readonly Stats _stats = new();

    public async Task InitializeAsync()
    {
        CryptoProviderStandIn.Install(_home.FullName);
        IxdeTroFactoryWrapper.Initialize();
        NLog.LogManager.Configuration ??= new NLog.Config.LoggingConfiguration();
        _ixdeTro = IxdeTroFactory.Create(new Settings());
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _api = await OperatorApiHost.StartAsync(port);
        }
        // The operator enveloping the session token to the GOST certificate sent.
        _api.Envelope = (certificate, content) => Encrypt(content, Certificates().Single(q => q.RawData.SequenceEqual(certificate)));

        var services = new ServiceCollection();
        var agent = new Agent();
        TA.IxdeTro.Integration.IxdeTroIntegrationInfrastructure.Deploy(services);
        ProcessorInfrastructure.Deploy(services);
        services.AddTxSystemData().AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["OSIntegrationConfig:OSEndPointInfo:IntegrationApiAddress"] = _api.Address,
                ["CrossCryptoSettings:TspServerAddress"] = TsaAddress,
                ["CrossCryptoSettings:DisableCheckPrivateKeyDateValidity"] = "true"
            }).Build())
            .AddSingleton<IInitialProxy>(agent).AddSingleton<IAgentVersionInfo>(agent).AddSingleton<IUiOperation>(new AutoSignLicenseTests.Tray())
            .AddSingleton<IContainerNameHandler>(agent).AddSingleton<IPasswordHandler>(agent).AddSingleton<IBelsaNiaSerializer>(agent)
            .AddSingleton<ITokenDriverService>(agent).AddSingleton<IStatisticsCollector>(agent)
            .AddSingleton<IAgentLogProvider, AgentLogProviderNLog>()
            .AddSingleton<IApplicationLocker>(new ApplicationLocker(Path.Combine(_home.FullName, "agent.lock")))
            .AddSingleton<IHostApplicationLifetime, Microsoft.Extensions.Hosting.Internal.ApplicationLifetime>()
            .AddSingleton<IHttpClientCreator, HttpClientCreator>();
        OSIntegrationInfrastructure.Deploy(services);
        services.AddSingleton<IOrgStatDbAdapter>(_stats);
        PerformCommandsInfrastructure.Deploy(services);
        _provider = services.BuildServiceProvider();
    }

    /// <summary>The organisations' successes, counted in memory (the database tests count them in SQLite).</summary>
    private sealed class Stats : IOrgStatDbAdapter
    {
        public List<Guid> Successes { get; } = new();
        public void IncrementSuccessOperationsCount(Guid orgId) => Successes.Add(orgId);
        public void ResetAllSuccessOperations() { }
        public IReadOnlyCollection<TA.OS.Abstractions.Models.AutoOperationUsageDto> GetOperationUsagesByInn(TA.OS.Abstractions.Enums.AutoOperation operation) => [];
    }

    public async Task DisposeAsync()
    {
        await _provider.DisposeAsync();
        await _api.DisposeAsync();
        IxdeTroFactoryWrapper.DeInitialize();
        _home.Delete(true);
    }

    private IEnumerable<X509Certificate2Tx> Certificates() => _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates();

    private byte[] Encrypt(byte[] content, X509Certificate2Tx recipient)
    {
        using var output = new MemoryStream();
        _ixdeTro.Encrypt.Pkcs7.Encrypt(new MemoryStream(content), output, new[] { recipient },
            cryptType: CryptType.BerEncoding, algorithm: CryptAlgorithm.GOST_R_3411_2012256);
        return output.ToArray();
    }

    private PerformCommandsArgs Args(IServiceScope scope, OrgData org)
    {
        var certificate = Certificates().Single();
        org.Cert = new CertData { Thumb = certificate.Thumbprint, Body = Convert.ToBase64String(certificate.RawData) };
        return new PerformCommandsArgs(scope.ServiceProvider.GetRequiredService<IOSAuthService>(), org, CancellationToken.None);
    }

    [Fact]
    public async Task Auto_sign_logs_in_by_certificate_and_reads_the_pending_chains_with_its_session()
    {
        using var scope = _provider.CreateScope();
        var org = new OrgData { Id = Guid.NewGuid(), OSAbonentId = Guid.NewGuid() };
        var chain = Guid.NewGuid();
        _api.PendingPackageChains.Enqueue(chain);

        var chains = await scope.ServiceProvider.GetRequiredService<IRequestClient>().GetPendingPackageChains(Args(scope, org));

        Assert.Equal(new[] { chain }, chains.PackageChainIds);
        Assert.Equal(org.OSAbonentId, _api.Sessions[org.AccessToken].AbonentId);
    }

    /// <summary>A package the operator wants signed twice waits for its additional sign, and its next round is signed too.</summary>
    [Fact]
    public async Task A_package_chain_is_decrypted_signed_in_each_round_and_posted_back()
    {
        using var tsa = new TspServer.StandIn.TspServerStandIn(TsaAddress);
        using var scope = _provider.CreateScope();
        var org = new OrgData { Id = Guid.NewGuid(), OSAbonentId = Guid.NewGuid() };
        var args = Args(scope, org);
        var (chain, package, image, second) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var secret = Convert.ToBase64String(Encrypt("secret"u8.ToArray(), Certificates().Single()));
        object Round(Guid id, byte[] content) => new
        {
            PackageChainId = chain, SessionId = "s1",
            PackagesForSign = new[]
            {
                new
                {
                    PackageId = package, Certificates = new[] { new { Thumbprint = org.Cert.Thumb } },
                    Images = new[] { new { Id = id, SignType = 0, Image = Convert.ToBase64String(content) } }
                }
            }
        };
        _api.ChainData[chain] = JsonSerializer.SerializeToElement(new
        {
            Decrypt = new
            {
                PackageChainId = chain, SessionId = "s1", CertificateThumbprint = org.Cert.Thumb,
                PackagesForDecrypt = new[] { new { PackageId = package, Images = new[] { new { Id = image, Image = secret, DecryptType = 0 } } } }
            },
            Sign = new[] { Round(image, "contract"u8.ToArray()), Round(second, "addendum"u8.ToArray()) }
        });
        _api.PendingPackageChains.Enqueue(chain);

        await scope.ServiceProvider.GetRequiredService<IPerformCommands>().LaunchPerformCommands(args);

        var posted = _api.Posted.ToList();
        Assert.True(posted.Count == 3, string.Join("\n", posted));
        var decrypted = posted[0].GetProperty("DecryptedPackages")[0].GetProperty("DecryptedImages")[0];
        Assert.Equal(image, decrypted.GetProperty("ImageId").GetGuid());
        Assert.Equal("secret"u8.ToArray(), Convert.FromBase64String(decrypted.GetProperty("Image").GetString()));
        foreach (var (round, content) in new[] { (posted[1], "contract"u8.ToArray()), (posted[2], "addendum"u8.ToArray()) })
        {
            var signature = round.GetProperty("SignedPackages")[0].GetProperty("SignedImages")[0].GetProperty("Signature").GetString();
            var check = _ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream(content), new MemoryStream(Convert.FromBase64String(signature)));
            Assert.True(Assert.Single(check.Signers).IsValidSign);
        }
        Assert.Equal(second, posted[2].GetProperty("SignedPackages")[0].GetProperty("SignedImages")[0].GetProperty("ImageId").GetGuid());
        Assert.Equal(new[] { org.Id }, _stats.Successes);
    }

    /// <summary>Every certificate of a package signs the whole image, not only the first.</summary>
    [Fact]
    public async Task An_image_is_signed_with_each_certificate_of_its_package()
    {
        using var tsa = new TspServer.StandIn.TspServerStandIn(TsaAddress);
        using var scope = _provider.CreateScope();
        var org = new OrgData { Id = Guid.NewGuid(), OSAbonentId = Guid.NewGuid() };
        var args = Args(scope, org);
        var (chain, package) = (Guid.NewGuid(), Guid.NewGuid());
        _api.ChainData[chain] = JsonSerializer.SerializeToElement(new
        {
            Decrypt = new { PackageChainId = chain, SessionId = "s1", CertificateThumbprint = org.Cert.Thumb, PackagesForDecrypt = Array.Empty<object>() },
            Sign = new
            {
                PackageChainId = chain, SessionId = "s1",
                PackagesForSign = new[]
                {
                    new
                    {
                        PackageId = package, Certificates = new[] { new { Thumbprint = org.Cert.Thumb }, new { Thumbprint = org.Cert.Thumb } },
                        Images = new[] { new { Id = Guid.NewGuid(), SignType = 0, Image = Convert.ToBase64String("contract"u8.ToArray()) } }
                    }
                }
            }
        });
        _api.PendingPackageChains.Enqueue(chain);

        await scope.ServiceProvider.GetRequiredService<IPerformCommands>().LaunchPerformCommands(args);

        var posted = _api.Posted.ToList();
        Assert.True(posted.Count == 2 && posted[1].TryGetProperty("SignedPackages", out _), string.Join("\n", posted));
        var signed = posted[1].GetProperty("SignedPackages")[0].GetProperty("SignedImages").EnumerateArray().ToList();
        Assert.Equal(2, signed.Count);
        foreach (var image in signed)
        {
            var check = _ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream("contract"u8.ToArray()),
                new MemoryStream(Convert.FromBase64String(image.GetProperty("Signature").GetString())));
            Assert.True(Assert.Single(check.Signers).IsValidSign);
        }
    }
}
