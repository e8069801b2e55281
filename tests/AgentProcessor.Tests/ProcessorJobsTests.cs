using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using CryptoProvider.StandIn;
using IxdeTro.Interface.Base;
using Microsoft.Extensions.Configuration;
using Helpers.Business;
using Helpers.Interfaces.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Processor;
using Processor.Interfaces;
using Processor.Interfaces.Exceptions;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.Services;
using TA.Domain.Enums.Crypto;
using TA.IxdeTro.Wrapper;
using TA.Services.Interfaces.LoggingProvider;
using TA.Services.Interfaces.Proxy;
using TA.Services.LoggingProvider;
using TA.Services.Interfaces.Proxy.Models;
using TA.Services.Interfaces.TokenOperations;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.ContainerNameRequest;
using TA.Ui.Interfaces.Models;
using Telbenix.SystemData;
using Transport.Interfaces;
using Transport.Interfaces.Details;
using Transport.Interfaces.DTO;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;

namespace AgentProcessor.Tests;

/// <summary>
/// Requests of the agent's clients, picked by method name and answered as the processor does, over
/// the crypto provider stand-in.
/// </summary>
public class ProcessorJobsTests : IClassFixture<ProcessorJobsTests.Agent>
{
    public sealed class Version : IAgentVersionInfo
    {
        public string CurrentVersion => "3.1.4";
        public int ProtocolVersion => 1;
    }

    /// <summary>What the agent's host gives the processor: its windows, the token driver check, statistics.</summary>
    public sealed class Host : IUiOperation, IContainerNameHandler, ITokenDriverService, IStatisticsCollector,
        IInitialProxy, IPasswordHandler, IBelsaNiaSerializer
    {
        public Task<string> SelectDirectoryByUser(string description) => Task.FromResult(string.Empty);
        public void QueueNotification(NotificationInfo notificationInfo) { }
        public Task ShowMasterAgentUnavailableErrorWindow() => Task.CompletedTask;
        public Task ShowCpLicenseExpiredWindow() => Task.CompletedTask;
        public Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate) => Task.CompletedTask;
        public Task ShowWindowWrapper(Func<Task> showWindowFunc) => showWindowFunc();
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
    }

    public sealed class Agent : IDisposable
    {
        private readonly string _home = Directory.CreateTempSubdirectory("processor-tests").FullName;

        public Agent()
        {
            CryptoProviderStandIn.Install(_home);
            IxdeTroFactoryWrapper.Initialize();
            NLog.LogManager.Configuration ??= new NLog.Config.LoggingConfiguration();
            var services = new ServiceCollection();
            var host = new Host();
            TA.IxdeTro.Integration.IxdeTroIntegrationInfrastructure.Deploy(services);
            ProcessorInfrastructure.Deploy(services);
            services.AddTxSystemData()
                .AddLogging()
                .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["CrossCryptoSettings:TspServerAddress"] = "http://127.0.0.1:19304/",
                    ["CrossCryptoSettings:DisableCheckPrivateKeyDateValidity"] = "true"
                }).Build())
                .AddSingleton<IInitialProxy>(host)
                .AddSingleton<IAgentVersionInfo, Version>()
                .AddSingleton<IUiOperation>(host)
                .AddSingleton<IContainerNameHandler>(host)
                .AddSingleton<IPasswordHandler>(host)
                .AddSingleton<IBelsaNiaSerializer>(host)
                .AddSingleton<IAgentLogProvider, AgentLogProviderNLog>()
                .AddSingleton<IApplicationLocker>(new ApplicationLocker(Path.Combine(_home, "agent.lock")))
                .AddSingleton<IHostApplicationLifetime, Microsoft.Extensions.Hosting.Internal.ApplicationLifetime>()
                .AddSingleton<ITokenDriverService>(host)
                .AddSingleton<IStatisticsCollector>(host);
            Provider = services.BuildServiceProvider();
        }

        public ServiceProvider Provider { get; }

        public void Dispose()
        {
            Provider.Dispose();
            IxdeTroFactoryWrapper.DeInitialize();
            Directory.Delete(_home, true);
        }
    }

    private readonly Agent _agent;

    public ProcessorJobsTests(Agent agent) => _agent = agent;

    /// <summary>A client's request through the processor, as the agent's endpoints pass it on.</summary>
    private async Task<JsonElement> Call(object request)
    {
        using var scope = _agent.Provider.CreateScope();
        var processor = scope.ServiceProvider.GetRequiredService<IProcessor>();
        var answer = await processor.Process(new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(request)), "trace-1",
            CancellationToken.None);
        answer.Position = 0;
        return JsonDocument.Parse(answer).RootElement.Clone();
    }

    private string Thumbprint()
    {
        using var scope = _agent.Provider.CreateScope();
        return scope.ServiceProvider.GetRequiredService<IIxdeTro>().OpenStore(StoreLocation.CurrentUser)
            .GetAllCertificates().Single().Thumbprint;
    }

    private static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task GetVersion_AnswersTheAgentVersion()
    {
        var answer = await Call(new { MethodName = "GetVersion" });

        Assert.Equal("3.1.4", answer.GetProperty("version").GetString());
    }

    [Fact]
    public async Task MrCalcHash_AnswersTheGostHashOfTheContent()
    {
        var message = "012345678901234567890123456789012345678901234567890123456789012";

        var answer = await Call(new { MethodName = "mrcalchash", content = B64(message) });

        Assert.Equal("9D151EEFD8590B89DAA6BA6CB74AF9275DD051026BB149A452FD84E5E57B5500",
            Convert.ToHexString(Convert.FromBase64String(answer.GetProperty("hash_content").GetString()!)));
    }

    [Fact]
    public async Task MrSign_ThenMrCheckSign_TellsAGoodSignatureFromATamperedContent()
    {
        var thumb = Thumbprint();
        var signed = await Call(new { MethodName = "MrSign", content = B64("contract"), cert_thumb = thumb, sign_format = "Ds" });
        var signature = signed.GetProperty("sign_content").GetString();

        var good = await Call(new { MethodName = "MrCheckSign", content = B64("contract"), sgn_content = signature });
        var bad = await Call(new { MethodName = "MrCheckSign", content = B64("contract!"), sgn_content = signature });

        Assert.True(good.GetProperty("isSignOK").GetBoolean());
        Assert.Equal(thumb, good.GetProperty("sgnsInfo")[0].GetProperty("sgnCertThumb").GetString());
        Assert.False(bad.GetProperty("isSignOK").GetBoolean());
    }

    [Fact]
    public async Task MrSign_WithoutAFormat_IsTimeStampedByTheTsaAndVerifies()
    {
        using var tsa = new TspServer.StandIn.TspServerStandIn("http://127.0.0.1:19304/");
        var signed = await Call(new { MethodName = "MrSign", content = B64("contract"), cert_thumb = Thumbprint() });
        var signature = signed.GetProperty("sign_content").GetString();

        var check = await Call(new { MethodName = "MrCheckSign", content = B64("contract"), sgn_content = signature });

        Assert.True(check.GetProperty("isSignOK").GetBoolean(), check.ToString());
        var signer = new Org.BouncyCastle.Cms.CmsSignedData(Convert.FromBase64String(signature)).GetSignerInfos().GetSigners().Single();
        Assert.NotNull(signer.UnsignedAttributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken]);
    }

    [Fact]
    public async Task EncryptData_ThenDecryptData_GivesTheContentBack()
    {
        var thumb = Thumbprint();
        var encrypted = await Call(new
        {
            MethodName = "EncryptData", base64Content = B64("secret"), recipientCertificateThumbprint = thumb,
            senderCertificateThumbprint = thumb
        });

        var decrypted = await Call(new
        {
            MethodName = "DecryptData",
            base64EncryptedContent = encrypted.GetProperty("base64EncryptedData").GetString(),
            base64SessionKey = encrypted.GetProperty("base64SessionKey").GetString(),
            base64InitializationVector = encrypted.GetProperty("base64InitializationVector").GetString(),
            recipientCertificateThumbprint = thumb, senderCertificateThumbprint = thumb
        });

        Assert.NotEqual(B64("secret"), encrypted.GetProperty("base64EncryptedData").GetString());
        Assert.Equal(B64("secret"), decrypted.GetProperty("decryptedData").GetString());
    }

    [Fact]
    public async Task GetCertificatesFromStore_ListsTheStoreCertificates()
    {
        var answer = await Call(new { MethodName = "GetCertificatesFromStore" });

        var cert = Assert.Single(answer.GetProperty("certificates").EnumerateArray());
        Assert.Equal(Thumbprint(), cert.GetProperty("thumb").GetString());
    }

    [Fact]
    public async Task UnknownMethodAndEmptyContent_AreAnsweredAsErrors()
    {
        var unknown = await Call(new { MethodName = "NoSuchMethod" });
        var empty = await Call(new { MethodName = "MrSign", content = "", cert_thumb = Thumbprint(), sign_format = "Ds" });

        Assert.Equal(typeof(MethodHandlerNotFoundException).ToString(), unknown.GetProperty("category").GetString());
        Assert.Contains("trace-1", unknown.GetProperty("errorInfo").GetString());
        Assert.Equal(typeof(ArgumentException).ToString(), empty.GetProperty("category").GetString());
        Assert.False(string.IsNullOrEmpty(empty.GetProperty("error").GetString()));
    }
}
