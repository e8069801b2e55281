using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Legacy;
using QuataVik.Services;

namespace QuataVik.Tests;

/// <summary>The start's rules: which mode a link names, how options are read, how the S3 keys are decrypted.</summary>
public sealed class RuntimeRulesTests
{
    [Theory]
    [InlineData("torterex:sign dGVzdA==", "ProcessSign")]
    [InlineData("torterex://check", "Check")]
    [InlineData("TORTEREX:ereceptnew%20abc", "ProcessPrescriptionNew")]
    [InlineData("torterex:pos", "ProcessFiskalPro")]
    public void A_link_names_the_mode_of_its_command(string link, string expected)
    {
        Assert.True(ProtocolCommandRegistry.TryGetModeFromUri(link, out var mode));
        Assert.Equal(Enum.Parse<ModeFlag>(expected), mode);
    }

    [Theory]
    [InlineData("torterex:unknown")]
    [InlineData("torterex:")]
    [InlineData("https://sign")]
    [InlineData(null)]
    public void Other_text_names_no_mode(string? link)
    {
        Assert.False(ProtocolCommandRegistry.TryGetModeFromUri(link, out _));
        Assert.False(ProtocolCommandRegistry.IsCheckOrTestUri(link));
    }

    [Fact]
    public void Options_are_read_in_both_forms_and_numbers_kept_in_range()
    {
        string[] args = ["--automation=probe", "--automation-timeout-seconds", "900", "--automation-delay-ms", "x"];

        Assert.Equal("probe", CliArgumentReader.GetStringArgument(args, "--automation"));
        Assert.Equal(300, CliArgumentReader.GetIntArgument(args, "--automation-timeout-seconds", 45, 1, 300));
        Assert.Equal(500, CliArgumentReader.GetIntArgument(args, "--automation-delay-ms", 500, 0, 60000));
        Assert.Null(CliArgumentReader.GetStringArgument(["--automation-uri"], "--automation-uri"));
    }

    [Fact]
    public void A_key_encrypted_for_the_device_certificate_decrypts_and_anything_else_does_not()
    {
        using var rsa = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=device", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var cipher = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes("s3-secret-ů"), RSAEncryptionPadding.OaepSHA256));

        Assert.Equal("s3-secret-ů", ClientCertificateManager.DecryptString(certificate, cipher));
        Assert.Null(ClientCertificateManager.DecryptString(certificate, "not base64"));
        Assert.Null(ClientCertificateManager.DecryptString(certificate, Convert.ToBase64String(new byte[256])));
        Assert.Equal(string.Empty, ClientCertificateManager.DecryptString(certificate, ""));
    }
}
