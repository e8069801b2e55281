using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using TA.Ui.Interfaces.Icon;

namespace AgentStart.Tests;

/// <summary>
/// The crypto jobs a client sends to the running agent: JSON posted to its loopback HTTP endpoint,
/// answered by the processor over the provider stand-in.
/// </summary>
public class JobsOverTransportTests : IClassFixture<JobsOverTransportTests.Agent>
{
    /// <summary>
    /// The provider stand-in of this test process keeps its keys and stores in a fresh folder, so the
    /// store holds just the certificate it makes on first start.
    /// </summary>
    [ModuleInitializer]
    internal static void StandInHome()
    {
        if (Environment.GetEnvironmentVariable("TXCRYPTO_STANDIN_HOME") == null)
            Environment.SetEnvironmentVariable("TXCRYPTO_STANDIN_HOME", Directory.CreateTempSubdirectory("agent-jobs").FullName);
    }

    private sealed class Icon : INotifyIcon
    {
        public void AppendModeInfo(bool isTerminal, string masterVersion) { }
        public void TurnOnTrayIcon() { }
        public void TurnOffTrayIcon() { }
        public void Remove() { }
        public void UpdateToolTip(string text) { }
        public void InitServiceCollection(IServiceProvider serviceProvider) { }
    }

    public sealed class Agent : IAsyncLifetime
    {
        private readonly TA.Ui.Platform.Unix.ServiceAgentInitialization _server = new(new Icon());

        public HttpClient Client { get; private set; }

        /// <summary>Its own ports (this group's range): the default ports are shared by the host tests' servers.</summary>
        public async Task InitializeAsync()
        {
            await _server.TryStartServerAgent("--AgentPorts:HttpPort=19301", "--AgentPorts:HttpsPort=19302", "--AgentPorts:WssPort=19303");
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_server.Ports!.ActualHttpPort}/") };
        }

        public async Task DisposeAsync()
        {
            Client.Dispose();
            await _server.Server!.StopAsync();
        }
    }

    private readonly Agent _agent;

    public JobsOverTransportTests(Agent agent) => _agent = agent;

    /// <summary>The request as clients write it (MethodName, and the DTOs' own names).</summary>
    private async Task<JsonElement> Post(object request)
    {
        HttpResponseMessage response = await _agent.Client.PostAsJsonAsync("", request, JsonSerializerOptions.Default);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.Clone();
    }

    private async Task<string> Thumbprint()
    {
        var answer = await Post(new { MethodName = "GetCertificatesFromStore" });
        return answer.GetProperty("certificates")[0].GetProperty("thumb").GetString();
    }

    private static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task Attached_and_detached_signatures_made_by_the_agent_verify_and_a_changed_content_does_not()
    {
        var thumb = await Thumbprint();

        var attached = await Post(new { MethodName = "MrSignAttach", content = B64("order 17"), cert_thumb = thumb });
        var detached = await Post(new { MethodName = "MrSign", content = B64("order 17"), cert_thumb = thumb, sign_format = "Ds" });
        var attachedCheck = await Post(new
        {
            MethodName = "VerifySignatureAttachedPkcs7", contentB64 = attached.GetProperty("sign_content").GetString(),
            signContentB64 = B64("-")
        });
        var signature = detached.GetProperty("sign_content").GetString();
        var good = await Post(new { MethodName = "CheckSignature", base64Content = B64("order 17"), base64Signature = signature, signerCertificateThumbprint = thumb });
        var bad = await Post(new { MethodName = "CheckSignature", base64Content = B64("order 18"), base64Signature = signature, signerCertificateThumbprint = thumb });

        Assert.True(attachedCheck.GetProperty("isSignOK").GetBoolean());
        Assert.Equal(thumb, attachedCheck.GetProperty("sgnsInfo")[0].GetProperty("sgnCertThumb").GetString());
        Assert.True(good.GetProperty("correct").GetBoolean());
        Assert.False(bad.GetProperty("correct").GetBoolean());
    }

    [Fact]
    public async Task A_signature_made_over_a_hash_verifies_against_that_hash_only()
    {
        var thumb = await Thumbprint();
        var hash = (await Post(new { MethodName = "MrCalcHashThumb", content = B64("act 3"), cert_thumb = thumb })).GetProperty("hash_content").GetString();
        var other = (await Post(new { MethodName = "MrCalcHashThumb", content = B64("act 4"), cert_thumb = thumb })).GetProperty("hash_content").GetString();

        var signed = await Post(new { MethodName = "MrSignByHash", content = hash, cert_thumb = thumb, sign_format = "Ds" });
        var good = await Post(new { MethodName = "MrCheckSignByHash", hash_content = hash, sign_content = signed.GetProperty("sign_content").GetString() });
        var bad = await Post(new { MethodName = "MrCheckSignByHash", hash_content = other, sign_content = signed.GetProperty("sign_content").GetString() });

        Assert.True(good.GetProperty("isSignOK").GetBoolean(), good.ToString());
        Assert.Equal(thumb, good.GetProperty("sgnsInfo")[0].GetProperty("sgnCertThumb").GetString());
        Assert.False(bad.GetProperty("isSignOK").GetBoolean(), bad.ToString());
    }

    [Fact]
    public async Task The_token_is_listed_among_the_storages_and_its_certificate_found_on_it()
    {
        var storages = await Post(new { MethodName = "GetStoragesInfo" });
        // The token is seen twice: as a reader of the provider and through its own library (with its slot).
        var tokens = storages.GetProperty("storages").EnumerateArray().Where(s => s.GetProperty("type").GetInt32() == 4).ToList();
        var token = Assert.Single(tokens, s => s.GetProperty("tokenInfo").ValueKind == JsonValueKind.Object);

        var found = await Post(new { MethodName = "FindExistingCertificateInToken", tokenInfo = token.GetProperty("tokenInfo") });

        Assert.Equal(2, tokens.Count);
        Assert.Equal("Stand-in token", token.GetProperty("shortName").GetString());
        Assert.True(DateTime.Parse(found.GetProperty("result").GetString()) > DateTime.Now.AddMonths(11), found.ToString());
    }

    [Fact]
    public async Task A_certificate_in_a_token_container_is_offered_until_it_is_installed_in_the_personal_store()
    {
        var offered = await Post(new { MethodName = "GetUninstalledTokenCertificates" });
        var certificate = Assert.Single(offered.GetProperty("certificates").EnumerateArray());

        var installed = await Post(new
        {
            MethodName = "InstallTokenCertificates", certInfo = new
            {
                thumb = certificate.GetProperty("thumb").GetString(),
                publicKey = certificate.GetProperty("publicKeyBodyInBase64").GetString(),
                containerName = certificate.GetProperty("containerName").GetString()
            }
        });
        var after = await Post(new { MethodName = "GetUninstalledTokenCertificates" });

        Assert.Equal("standin-token-signer", certificate.GetProperty("containerName").GetString());
        Assert.True(installed.GetProperty("installStatus").GetBoolean(), installed.ToString());
        Assert.Empty(after.GetProperty("certificates").EnumerateArray());
    }

    [Fact]
    public async Task MrEncrypt_then_MrDecrypt_gives_the_content_back()
    {
        var thumb = await Thumbprint();

        var encrypted = await Post(new { MethodName = "MrEncrypt", content = B64("secret"), publicKeysArrayThumb = new[] { thumb } });
        var envelope = encrypted.GetProperty("enc_content").GetString();
        var decrypted = await Post(new { MethodName = "MrDecrypt", enc_content = envelope, cert_thumb = thumb });

        // Base16 (1) has the whole message encoded at once (DER) instead of streamed (BER).
        var der = await Post(new { MethodName = "MrEncrypt", content = B64("secret"), publicKeysArrayThumb = new[] { thumb }, encodingType = 1 });
        var derDecrypted = await Post(new { MethodName = "MrDecrypt", enc_content = der.GetProperty("enc_content").GetString(), cert_thumb = thumb });

        Assert.DoesNotContain("secret", Encoding.UTF8.GetString(Convert.FromBase64String(envelope)));
        Assert.Equal(B64("secret"), decrypted.GetProperty("dec_content").GetString());
        Assert.Equal(B64("secret"), derDecrypted.GetProperty("dec_content").GetString());
    }

    [Fact]
    public async Task Content_is_hashed_with_the_algorithm_of_the_certificate_named_by_thumbprint_or_serial_number()
    {
        var cert = (await Post(new { MethodName = "LoadAllCerts" })).GetProperty("certDescriptions")[0];

        var gost = await Post(new { MethodName = "Gost3411GetHash", data = B64("invoice 5") });
        var byThumb = await Post(new { MethodName = "MrCalcHashThumb", content = B64("invoice 5"), cert_thumb = cert.GetProperty("thumb").GetString() });
        var bySerial = await Post(new { MethodName = "MrCalcHashCert", content = B64("invoice 5"), cert = cert.GetProperty("serialNumber").GetString() });

        Assert.Equal(32, Convert.FromBase64String(gost.GetProperty("hash").GetString()).Length);
        Assert.Equal(gost.GetProperty("hash").GetString(), byThumb.GetProperty("hash_content").GetString());
        Assert.Equal(gost.GetProperty("hash").GetString(), bySerial.GetProperty("hash_content").GetString());
    }

    [Fact]
    public async Task The_store_certificate_is_listed_for_re_enrolment_and_handed_out_by_thumbprint()
    {
        var thumb = await Thumbprint();

        var all = await Post(new { MethodName = "LoadAllCerts" });
        var byThumb = await Post(new { MethodName = "GetCertificateByThumb", selectedThumb = thumb });

        var described = Assert.Single(all.GetProperty("certDescriptions").EnumerateArray(), c => c.GetProperty("thumb").GetString() == thumb);
        Assert.StartsWith("Stand-in", described.GetProperty("cn").GetString());
        Assert.False(string.IsNullOrEmpty(described.GetProperty("authorityKeyIdentifier").GetString()));
        Assert.Equal(thumb, Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(
            Convert.FromBase64String(byThumb.GetProperty("certContentInB64").GetString()))));
    }
}
