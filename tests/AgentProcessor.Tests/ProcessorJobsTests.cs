using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface.Base;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Processor;
using Processor.Interfaces;
using Processor.Interfaces.Exceptions;
using Processor.Interfaces.Support;
using Processor.Support;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;

namespace AgentProcessor.Tests;

/// <summary>
/// Requests of the agent's clients, picked by method name and answered as the processor does, over
/// the crypto provider stand-in.
/// </summary>
public class ProcessorJobsTests : IClassFixture<ProcessorJobsTests.Agent>
{
    private static readonly string[] Handlers =
    [
        "GetVersionHandler", "MrCalcHashHandler", "MrSignHandler", "MrCheckSignHandler", "EncryptDataHandler",
        "DecryptDataHandler", "GetCertificatesFromStoreHandler"
    ];

    public sealed class Settings : ICrossCryptoSettings
    {
        public string TspServerAddress => "http://127.0.0.1:9/tsp";
        public StoreLocation? StoreLocationDefault => StoreLocation.CurrentUser;
        public int? MaxFileSizeInMemory => 1 << 20;
        public string TempFilePath => Path.GetTempPath();
        public bool? DisableCheckPrivateKeyDateValidity => true;
        public IProxySettings ProxySettings => null;
    }

    public sealed class Version : IAgentVersionInfo
    {
        public string CurrentVersion => "3.1.4";
        public int ProtocolVersion => 1;
    }

    public sealed class Agent : IDisposable
    {
        private readonly string _home = Directory.CreateTempSubdirectory("processor-tests").FullName;

        public Agent()
        {
            CryptoProviderStandIn.Install(_home);
            IxdeTroFactory.Initialize();
            var services = new ServiceCollection();
            TA.IxdeTro.Integration.IxdeTroIntegrationInfrastructure.Deploy(services);
            services
                .AddLogging()
                .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build())
                .AddSingleton<ICrossCryptoSettings, Settings>()
                .AddSingleton<IAgentVersionInfo, Version>()
                .AddScoped<IIxdeTro>(p => IxdeTroFactory.Create(p.GetRequiredService<ICrossCryptoSettings>()))
                .AddScoped<IDoclinerStatus, DoclinerStatus>()
                .AddScoped<ICertificateLicenseInfo, CertificateLicenseInfo>()
                .AddScoped<IProcessorSupport, ProcessorSupport>();
            foreach (var type in typeof(ProcessorSupport).Assembly.GetTypes().Where(t => Handlers.Contains(t.Name)))
            {
                services.AddScoped(typeof(IProcessHandlerBase), p => ActivatorUtilities.CreateInstance(p, type));
            }

            Telbenix.Optimization.Infrastructure.Deploy(services);
            Telbenix.Optimization.Base64Converter.Infrastructure.Deploy(services);
            Telbenix.Optimization.JsonToStreamOperations.Infrastructure.Deploy(services);
            Provider = services.BuildServiceProvider();
        }

        public ServiceProvider Provider { get; }

        public void Dispose()
        {
            Provider.Dispose();
            IxdeTroFactory.DeInitialize();
            Directory.Delete(_home, true);
        }
    }

    private readonly Agent _agent;

    public ProcessorJobsTests(Agent agent) => _agent = agent;

    /// <summary>The processor's way: method name, handler, input type, handler call, answer.</summary>
    private async Task<JsonElement> Call(object request)
    {
        using var scope = _agent.Provider.CreateScope();
        var json = scope.ServiceProvider.GetRequiredService<IJsonToStreamOperations>();
        var support = scope.ServiceProvider.GetRequiredService<IProcessorSupport>();
        var input = new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(request));

        var handler = support.GetProcessorHandler(await support.RetrieveMethodName(input));
        var dto = await json.DeserializeObject(input, handler.InputType);
        var task = (Task)handler.HandlerMainMethodInfo.Invoke(handler.Handler, [dto, new AdditionalRequestParams()])!;
        await task;
        var answer = await json.SerializeObject(task.GetType().GetProperty("Result")!.GetValue(task)!);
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
    public async Task UnknownMethodAndEmptyContent_AreRefused()
    {
        await Assert.ThrowsAsync<MethodHandlerNotFoundException>(() => Call(new { MethodName = "NoSuchMethod" }));
        await Assert.ThrowsAsync<ArgumentException>(
            () => Call(new { MethodName = "MrSign", content = "", cert_thumb = Thumbprint(), sign_format = "Ds" }));
    }
}
