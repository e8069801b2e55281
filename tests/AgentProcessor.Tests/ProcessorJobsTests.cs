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
using NLog.Extensions.Logging;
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
using Telbenix.SystemData.Abstractions.CryptoAdapter;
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
[Collection("Crypto provider")]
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
        public List<DateTime> ExpiryWindows { get; } = new();
        public Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate)
        {
            ExpiryWindows.Add(expirationDate);
            return Task.CompletedTask;
        }
        public Task ShowWindowWrapper(Func<Task> showWindowFunc) => showWindowFunc();
        public string ReceiveContainerName(string previousContainerName) => previousContainerName;
        public bool ValidateTokenDriver(CryptoProviderType cryptoProvider = CryptoProviderType.CryptoPro) => true;
        public System.Collections.Concurrent.ConcurrentQueue<(string, MethodCallResultType)> Calls { get; } = new();
        public void AddMethod(string methodName, TimeSpan elapsedTime, MethodCallResultType methodCallResultType) =>
            Calls.Enqueue((methodName, methodCallResultType));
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
            // The agent's log as its NLog.config writes it: one file, from Info up.
            var log = new NLog.Config.LoggingConfiguration();
            log.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new NLog.Targets.FileTarget("file") { FileName = LogFile });
            NLog.LogManager.Configuration = log;
            Provider = Build(Host = new Host());
        }

        public string LogFile => Path.Combine(_home, "Log", "agent.log");

        /// <summary>The processor's container as the agent's host builds it, with these settings added.</summary>
        public ServiceProvider Build(Host host, params (string Key, string Value)[] settings)
        {
            var services = new ServiceCollection();
            TA.IxdeTro.Integration.IxdeTroIntegrationInfrastructure.Deploy(services);
            ProcessorInfrastructure.Deploy(services);
            services.AddTxSystemData()
                .AddLogging(b => b.AddNLog())
                .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["CrossCryptoSettings:TspServerAddress"] = "http://127.0.0.1:19304/",
                    ["CrossCryptoSettings:DisableCheckPrivateKeyDateValidity"] = "true"
                }).AddInMemoryCollection(settings.Select(s => KeyValuePair.Create(s.Key, (string?)s.Value))).Build())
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
            return services.BuildServiceProvider();
        }

        public ServiceProvider Provider { get; }
        public Host Host { get; }

        public void Dispose()
        {
            Provider.Dispose();
            IxdeTroFactoryWrapper.DeInitialize();
            NLog.LogManager.Configuration = null;
            Directory.Delete(_home, true);
        }
    }

    private readonly Agent _agent;

    public ProcessorJobsTests(Agent agent) => _agent = agent;

    /// <summary>A client's request through the processor, as the agent's endpoints pass it on.</summary>
    private async Task<JsonElement> Call(object request, string traceId = "trace-1", IServiceProvider provider = null)
    {
        using var scope = (provider ?? _agent.Provider).CreateScope();
        var processor = scope.ServiceProvider.GetRequiredService<IProcessor>();
        var answer = await processor.Process(new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(request)), traceId,
            CancellationToken.None);
        answer.Position = 0;
        return JsonDocument.Parse(answer).RootElement.Clone();
    }

    private string Thumbprint()
    {
        using var scope = _agent.Provider.CreateScope();
        return scope.ServiceProvider.GetRequiredService<IIxdeTro>().OpenStore(StoreLocation.CurrentUser)
            .GetAllCertificates().Single(c => c.Subject.Contains("Stand-in signer")).Thumbprint;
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

        Assert.Contains(answer.GetProperty("certificates").EnumerateArray(), c => c.GetProperty("thumb").GetString() == Thumbprint());
    }

    [Fact]
    public async Task GetUninstalledTokenCertificates_WithAStoreThatCannotBeOpened_AnswersTheStoreError()
    {
        var store = Directory.CreateDirectory(Path.Combine(CryptoProviderStandIn.Home, "stores", "CurrentUser", "Damaged"));
        File.WriteAllText(Path.Combine(store.FullName, "damaged.cer"), "not a certificate");

        var answer = await Call(new { MethodName = "GetUninstalledTokenCertificates", StoreName = "Damaged" });

        Assert.False(answer.TryGetProperty("certificates", out _), answer.ToString());
        Assert.Contains("Не удалось открыть хранилище сертификатов", answer.GetProperty("error").GetString());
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

    [Fact]
    public async Task CreateCertificateRequest_OnTheToken_MakesTheKeyThereAndSignsTheRequestWithIt()
    {
        var answer = await Call(new
        {
            MethodName = "CreateCertificateRequest", dn = "2.5.4.3=Token Holder,2.5.4.4=Ivanov,1.2.643.100.4=7701234567,2.5.4.6=RU",
            localProvider = 80, eku = "1.3.6.1.5.5.7.3.2", altNames = Array.Empty<object>(), tokenInfo = new { slotId = 0, tokenType = 1 }
        });

        Assert.True(answer.TryGetProperty("bdRequest", out _), answer.ToString());
        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(Convert.FromBase64String(answer.GetProperty("bdRequest").GetString()));
        var container = Encoding.UTF8.GetString(Convert.FromBase64String(answer.GetProperty("containerName").GetString())).Split("||")[0];
        var subject = (Org.BouncyCastle.Asn1.Asn1Sequence)request.GetCertificationRequestInfo().Subject.ToAsn1Object();
        var inn = ((Org.BouncyCastle.Asn1.Asn1Sequence)((Org.BouncyCastle.Asn1.Asn1Set)subject[2])[0])[1];
        var extensions = request.GetRequestedExtensions();
        Assert.True(request.Verify());
        Assert.StartsWith("ivanov_7701234567_", container);
        Assert.IsType<Org.BouncyCastle.Asn1.DerNumericString>(inn);
        Assert.Equal("СКЗИ Рутокен ЭЦП", Org.BouncyCastle.Asn1.DerUtf8String.GetInstance(
            extensions.GetExtension(new("1.2.643.100.111")).GetParsedValue()).GetString());
        Assert.Contains("1.3.6.1.5.5.7.3.2", extensions.GetExtension(new("1.3.6.1.4.1.311.21.7")).GetParsedValue().ToString());
    }

    [Fact]
    public async Task GetExtVersionAndGetCspVersion_AnswerTheAgentAndProviderVersions()
    {
        var agent = await Call(new { MethodName = "GetExtVersion" });
        var csp = await Call(new { MethodName = "GetCspVersion" });

        Assert.Equal("3.1.4", agent.GetProperty("result").GetString());
        Assert.StartsWith("Stand-in", csp.GetProperty("name").GetString());
        Assert.Equal(5, csp.GetProperty("major").GetInt32());
    }

    /// <summary>Without the provider's configuration tool on the machine, its licence is not vouched for.</summary>
    [Fact]
    public async Task TestMethod_ReportsTheProviderVersionAndNoValidLicence()
    {
        var answer = await Call(new { MethodName = "TestMethod", checkCp = true, localCspType = "80" });

        Assert.StartsWith("5.", answer.GetProperty("cpVersion").GetString());
        Assert.Equal("Не удалось проверить валидность лицензии Крипто-Про!", answer.GetProperty("cryptoLicense").GetString());
    }

    [Fact]
    public async Task CreateCertificateRequest_ThenInstallCertificate_TheIssuedCertificateSignsWithTheRequestKey()
    {
        var requested = await Call(new
        {
            MethodName = "CreateCertificateRequest", dn = "2.5.4.3=Re-enrolled,2.5.4.4=Petrov", localProvider = 80,
            eku = "1.3.6.1.5.5.7.3.2", altNames = Array.Empty<object>(), password = ""
        });
        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(Convert.FromBase64String(requested.GetProperty("bdRequest").GetString()));
        var ca = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator("ECGOST3410");
        ca.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(
            Org.BouncyCastle.Asn1.Rosstandart.RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA, new Org.BouncyCastle.Security.SecureRandom()));
        var issuer = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
        issuer.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(7));
        issuer.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Test CA"));
        issuer.SetSubjectDN(request.GetCertificationRequestInfo().Subject);
        issuer.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        issuer.SetNotAfter(DateTime.UtcNow.AddYears(1));
        issuer.SetPublicKey(request.GetPublicKey());
        var issued = issuer.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory(
            "GOST3411-2012-256WITHECGOST3410-2012-256", ca.GenerateKeyPair().Private)).GetEncoded();

        var installed = await Call(new
        {
            MethodName = "InstallCertificate", base64Cert = Convert.ToBase64String(issued),
            containerNameBase64 = requested.GetProperty("containerName").GetString(), localCspType = 80, password = ""
        });
        var thumb = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(issued));
        var signed = await Call(new { MethodName = "MrSign", content = B64("act"), cert_thumb = thumb, sign_format = "Ds" });
        var check = await Call(new { MethodName = "MrCheckSign", content = B64("act"), sgn_content = signed.GetProperty("sign_content").GetString() });

        Assert.True(string.IsNullOrEmpty(installed.GetProperty("callBackResult").GetString()), installed.ToString());
        Assert.True(check.GetProperty("isSignOK").GetBoolean(), check.ToString());
        Assert.Equal(thumb, check.GetProperty("sgnsInfo")[0].GetProperty("sgnCertThumb").GetString());
    }

    [Fact]
    public async Task DeleteContainerFromCsp_RemovesTheRequestContainerAndReportsOneThatIsGone()
    {
        var requested = await Call(new
        {
            MethodName = "CreateCertificateRequest", dn = "2.5.4.3=Withdrawn,2.5.4.4=Sidorov", localProvider = 80,
            eku = "1.3.6.1.5.5.7.3.2", altNames = Array.Empty<object>(), password = ""
        });
        var container = requested.GetProperty("containerName").GetString();

        var deleted = await Call(new { MethodName = "DeleteContainerFromCsp", localCspType = 80, containerName = container });
        var again = await Call(new { MethodName = "DeleteContainerFromCsp", localCspType = 80, containerName = container });

        Assert.True(string.IsNullOrEmpty(deleted.GetProperty("result").GetString()), deleted.ToString());
        Assert.Contains("Не удалось удалить контейнер", again.GetProperty("result").GetString());
    }

    [Fact]
    public async Task Statistics_CountASuccessAndAnUnsupportedMethodAlsoAsAFailure()
    {
        await Call(new { MethodName = "GetExtVersion" });
        await Call(new { MethodName = "NoSuchStatMethod" });

        Assert.Contains(("GetExtVersion", MethodCallResultType.Success), _agent.Host.Calls);
        Assert.Equal(new[] { MethodCallResultType.Unsupported, MethodCallResultType.Failure },
            _agent.Host.Calls.Where(c => c.Item1 == "NoSuchStatMethod").Select(c => c.Item2));
    }

    [Fact]
    public async Task ActiveDelay_HoldsTheRequestAndACancelDuringItEndsTheRequestAsCanceled()
    {
        var config = _agent.Provider.GetRequiredService<IConfiguration>();
        config["DelayService:IsActive"] = "true";
        config["DelayService:MinimumDelaySec"] = config["DelayService:MaximumDelaySec"] = "1";
        try
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            await Call(new { MethodName = "GetVersion" });
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(0.9), watch.Elapsed.ToString());

            using var scope = _agent.Provider.CreateScope();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => scope.ServiceProvider.GetRequiredService<IProcessor>().Process(
                new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(new { MethodName = "GetCspVersion" })), "trace-2",
                new CancellationTokenSource(100).Token));
            Assert.Contains(("GetCspVersion", MethodCallResultType.Canceled), _agent.Host.Calls);
        }
        finally
        {
            config["DelayService:IsActive"] = "false";
        }
    }

    [Fact]
    public async Task AProcessedRequestAndItsAnswer_LandInTheAgentLog()
    {
        // A frequent web client method's body stays out of the Info log; extended logging shows it.
        await Call(new { MethodName = "GetVersion" }, "trace-info");
        var logging = _agent.Provider.GetRequiredService<IAgentLogProvider>();
        logging.SwitchGlobalLogLevel();
        try
        {
            await Call(new { MethodName = "GetVersion" }, "trace-log");
        }
        finally
        {
            logging.SwitchGlobalLogLevel();
        }
        NLog.LogManager.Flush();

        var log = File.ReadAllText(_agent.LogFile);
        Assert.DoesNotContain("Идентификатор запроса: [trace-info]. Запрос пришедший", log);
        Assert.Contains("Идентификатор запроса: [trace-log]. Запрос пришедший по websocket: '{\"MethodName\":\"GetVersion\"}'", log);
        Assert.Contains("Идентификатор запроса: [trace-log]. Ответ отправленный по websocket: '{\"version\":\"3.1.4\"", log);
    }

    /// <summary>A request too big for a log line is archived beside the log; a failed one even without extended logging.</summary>
    [Fact]
    public async Task AFailedRequestTooBigForTheLogLine_IsArchivedUnderRequestTrace()
    {
        using var provider = _agent.Build(new Host());
        ((Telbenix.Optimization.Config)provider.GetRequiredService<Telbenix.Optimization.Abstractions.IConfig>()).MaxFileSizeInMemory = 1024;
        var request = new { MethodName = "MrSign", content = B64(new string('a', 2048)), cert_thumb = "00", sign_format = "Ds" };

        var answer = await Call(request, "trace-big", provider);

        Assert.True(answer.TryGetProperty("error", out _), answer.ToString());
        var archive = Assert.Single(Directory.GetFiles(Path.Combine(Path.GetDirectoryName(_agent.LogFile)!, "RequestTrace", "trace-big"),
            "request.zip", SearchOption.AllDirectories));
        using var zip = System.IO.Compression.ZipFile.OpenRead(archive);
        Assert.Equal(JsonSerializer.Serialize(request), new StreamReader(zip.GetEntry("request.json")!.Open()).ReadToEnd());
    }

    /// <summary>
    /// After a signature with a key that has no licence of its own, at error level 6, the provider's licence is
    /// looked at: the cpconfig stand-in answers that none is valid, so no expiry window is raised.
    /// </summary>
    [Fact]
    public async Task CryptoProLicenceRefused_RaisesNoExpiryWindow()
    {
        Environment.SetEnvironmentVariable("CPCONFIG_STANDIN_HOME", Directory.CreateTempSubdirectory("cpconfig").FullName);
        var host = new Host();
        using var provider = _agent.Build(host, ("SystemData:CryptoProDir", Path.Combine(AppContext.BaseDirectory, "CpConfig")));
        var adapter = provider.GetRequiredService<ICryptoProInfoAdapter>();
        adapter.SetCurrentLicenseErrorLevel(6);

        await Call(new { MethodName = "MrSign", content = B64("contract"), cert_thumb = Thumbprint(), sign_format = "Ds" }, provider: provider);

        Assert.False(adapter.IsLicenseValid());
        Assert.Empty(host.ExpiryWindows);
    }

    [Fact]
    public async Task BackupKey_CopiesTheKeyUnderTheBackupPassword()
    {
        var certificate = await Call(new { MethodName = "GetCertificateByThumb", selectedThumb = Thumbprint() });
        var backup = await Call(new
        {
            MethodName = "BackupKey", containerNameBase64 = B64(@"\\.\REGISTRY\" + CryptoProviderStandIn.DefaultContainer),
            localCspType = 80, senderPwd = "", responderPwd = "backup-pin", backupCount = 5, StoreName = "REGISTRY"
        });
        Task<JsonElement> Install(string password) => Call(new
        {
            MethodName = "InstallCertificate", base64Cert = certificate.GetProperty("certContentInB64").GetString(),
            containerNameBase64 = B64(CryptoProviderStandIn.DefaultContainer + ".005"), localCspType = 80, password
        });

        Assert.True(string.IsNullOrEmpty(backup.GetProperty("callbackResult").GetString()), backup.ToString());
        Assert.False(string.IsNullOrEmpty((await Install("wrong")).GetProperty("callBackResult").GetString()));
        Assert.True(string.IsNullOrEmpty((await Install("backup-pin")).GetProperty("callBackResult").GetString()));
    }

    [Fact]
    public async Task SignXml_ThenVerifySignatureXml_TellsAGoodSignatureFromATamperedDocument()
    {
        var signed = await Call(new { MethodName = "SignXml", contentB64 = B64("<Document><Data>payment</Data></Document>"), cert_thumb = Thumbprint() });
        var document = Encoding.UTF8.GetString(Convert.FromBase64String(signed.GetProperty("sign_content").GetString()));

        var good = await Call(new { MethodName = "VerifySignatureXml", contentB64 = B64(document) });
        var bad = await Call(new { MethodName = "VerifySignatureXml", contentB64 = B64(document.Replace("payment", "payment!")) });

        Assert.True(good.GetProperty("isSignOK").GetBoolean(), good.ToString());
        Assert.Equal(Thumbprint(), good.GetProperty("sgnsInfo")[0].GetProperty("sgnCertThumb").GetString());
        Assert.Equal("Хэши не совпадают", bad.GetProperty("error").GetString());
    }

    [Fact]
    public async Task SignSoap_ThenVerifySignatureSoap_SignsTheBodyForTheActor()
    {
        const string envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Header/><s:Body wsu:Id=\"body\" " +
            "xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><Data>x</Data></s:Body></s:Envelope>";
        var signers = JsonSerializer.Serialize(new { xml_signers = new[] { new { thumb = Thumbprint(), actor = "urn:actor", id = "body" } } });

        var signed = await Call(new { MethodName = "SignSoap", contentB64 = B64(envelope), xml_signers = signers });
        var check = await Call(new { MethodName = "VerifySignatureSoap", contentB64 = signed.GetProperty("sign_content").GetString() });

        Assert.Contains("actor=\"urn:actor\"", Encoding.UTF8.GetString(Convert.FromBase64String(signed.GetProperty("sign_content").GetString())));
        Assert.True(check.GetProperty("isSignOK").GetBoolean(), check.ToString());
    }

    [Fact]
    public async Task EncryptSoap_ThenDecryptSoapOrDecryptSoapMy_GiveTheEnvelopeBack()
    {
        const string envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Header/><s:Body><Data>secret</Data></s:Body></s:Envelope>";
        var thumb = new[] { Thumbprint() };
        var encrypted = (await Call(new { MethodName = "EncryptSoap", content = B64(envelope), publicKeysArrayThumb = thumb, publicKeysArrayThumbSender = thumb }))
            .GetProperty("enc_content").GetString();

        var decrypted = await Call(new { MethodName = "DecryptSoap", content = encrypted, publicKeysArrayThumb = thumb });
        var decryptedMy = await Call(new { MethodName = "DecryptSoapMy", content = encrypted });

        Assert.DoesNotContain("secret", Encoding.UTF8.GetString(Convert.FromBase64String(encrypted)));
        Assert.Equal(B64(envelope), decrypted.GetProperty("dec_content").GetString());
        Assert.Equal(B64(envelope), decryptedMy.GetProperty("dec_content").GetString());
    }

    [Fact]
    public async Task MrCheckSignWithCert_TellsAGoodSignatureFromATamperedContent()
    {
        var thumb = new[] { Thumbprint() };
        var signature = (await Call(new { MethodName = "MrSign", content = B64("act"), cert_thumb = thumb[0], sign_format = "Ds" }))
            .GetProperty("sign_content").GetString();

        var good = await Call(new { MethodName = "MrCheckSignWithCert", content = B64("act"), sgn_content = signature, publicKeysArrayThumb = thumb });
        var bad = await Call(new { MethodName = "MrCheckSignWithCert", content = B64("act!"), sgn_content = signature, publicKeysArrayThumb = thumb });

        Assert.True(good.GetProperty("isSignOK").GetBoolean(), good.ToString());
        Assert.False(bad.GetProperty("isSignOK").GetBoolean());
    }

    [Fact]
    public async Task MrSignAttach_ThenMrUnpackSignedFileAndMrGetCertsInfoFromSign_GiveTheContentAndTheSigner()
    {
        var signed = (await Call(new { MethodName = "MrSignAttach", content = B64("contract"), cert_thumb = Thumbprint() }))
            .GetProperty("sign_content").GetString();

        var unpacked = await Call(new { MethodName = "MrUnpackSignedFile", sgn_data = signed });
        var signers = await Call(new { MethodName = "MrGetCertsInfoFromSign", signDataB64 = signed });

        Assert.Equal(B64("contract"), unpacked.GetProperty("unpack_data").GetString());
        Assert.Equal(Thumbprint(), signers.GetProperty("certificates")[0].GetProperty("thumb").GetString());
    }

    /// <summary>
    /// Raw content (a package signed from a download): the handler frees the output stream it made, a temporary
    /// file here, and leaves the caller's stream open for the next certificate.
    /// </summary>
    [Fact]
    public async Task SignXmlAndMrSignAttach_OnRawContent_FreeTheirOutputAndKeepTheCallersStream()
    {
        var temp = Directory.CreateTempSubdirectory("sign-raw").FullName;
        using var provider = _agent.Build(_agent.Host);
        var config = (Telbenix.Optimization.Config)provider.GetRequiredService<Telbenix.Optimization.Abstractions.IConfig>();
        config.MaxFileSizeInMemory = 0;
        config.TempFolderPath = temp;
        using var scope = provider.CreateScope();
        var support = scope.ServiceProvider.GetRequiredService<IProcessorSupport>();
        var raw = new AdditionalRequestParams { OperateLikeBase64 = false };
        var content = new MemoryStream(Encoding.UTF8.GetBytes("<Document><Data>payment</Data></Document>"));

        var xml = await ((IProcessHandler<Processor.Interfaces.DTO.Sign.SignXml.InputDto, Processor.Interfaces.DTO.Sign.SignXml.OutputDto>)
            support.GetProcessorHandler("SignXml").Handler).Handler(new() { MethodName = "SignXml", ContentB64 = content, CertThumb = Thumbprint() }, raw);
        xml.Dispose();
        var attach = await ((IProcessHandler<Processor.Interfaces.DTO.Sign.MrSignAttach.InputDto, Processor.Interfaces.DTO.Sign.MrSignAttach.OutputDto>)
            support.GetProcessorHandler("MrSignAttach").Handler).Handler(new() { MethodName = "MrSignAttach", Content = content, CertThumb = Thumbprint() }, raw);
        attach.Dispose();

        Assert.True(content.CanRead);
        Assert.Empty(Directory.GetFiles(temp));
        Directory.Delete(temp);
    }

    [Fact]
    public async Task MrEncrypt_ThenGetRecipientInfo_NamesTheRecipient()
    {
        var encrypted = await Call(new { MethodName = "MrEncrypt", content = B64("secret"), publicKeysArrayThumb = new[] { Thumbprint() } });

        var info = await Call(new { MethodName = "GetRecipientInfo", base64encryptedContent = encrypted.GetProperty("enc_content").GetString() });

        Assert.Equal("Stand-in signer", info.GetProperty("recipients")[0].GetProperty("issuer").GetString());
    }

    /// <summary>The certificate goes to the personal store, whatever store the request names, and is listed with its usages.</summary>
    [Fact]
    public async Task AddCertToStore_PutsTheCertificateIntoThePersonalStore_ANonCertificateIsRefused()
    {
        using var key = System.Security.Cryptography.ECDsa.Create();
        var partner = new CertificateRequest("CN=Added partner", key, System.Security.Cryptography.HashAlgorithmName.SHA256);
        partner.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            new System.Security.Cryptography.OidCollection { new("1.3.6.1.5.5.7.3.2"), new("1.3.6.1.5.5.7.3.4") }, false));
        using var certificate = partner.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

        var added = await Call(new { MethodName = "AddCertToStore", content = Convert.ToBase64String(certificate.RawData), StoreName = "AddressBook" });
        var refused = await Call(new { MethodName = "AddCertToStore", content = B64("not a certificate") });
        var store = await Call(new { MethodName = "GetCertificatesFromStore" });

        Assert.True(added.GetProperty("result").GetBoolean());
        Assert.False(refused.GetProperty("result").GetBoolean());
        var listed = Assert.Single(store.GetProperty("certificates").EnumerateArray(), c => c.GetProperty("thumb").GetString() == certificate.Thumbprint);
        Assert.Equal("1.3.6.1.5.5.7.3.2; 1.3.6.1.5.5.7.3.4; ", listed.GetProperty("eku").GetString());
    }
}
