using System.Security.Cryptography.X509Certificates;
using System.Text;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Crypto.Tests;

/// <summary>The crypto jobs through IIxdeTro as IxdeTroFactory builds it, over the provider stand-in.</summary>
public class CryptoJobsTests : IClassFixture<CryptoJobsTests.Library>
{
    public sealed class Settings : ICrossCryptoSettings
    {
        public string TspServerAddress => "http://127.0.0.1:9/tsp";
        public StoreLocation? StoreLocationDefault { get; set; } = StoreLocation.CurrentUser;
        public int? MaxFileSizeInMemory => 1 << 20;
        public string TempFilePath => Path.GetTempPath();
        public bool? DisableCheckPrivateKeyDateValidity => true;
        public IProxySettings ProxySettings => null;
    }

    /// <summary>
    /// The library built as the agent builds it, with the user's answers to its container name questions and
    /// token PIN prompts (the token's PIN unless answers are queued).
    /// </summary>
    public sealed class Library : IDisposable, ICrossCryptoContainerNameEnquirer, ICrossCryptoTokenLogon
    {
        private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("crypto-tests");

        public Library()
        {
            CryptoProviderStandIn.Install(_home.FullName);
            CryptoProviderStandIn.TokenPin = "12345678";
            IxdeTroFactory.Initialize();
            IxdeTro = IxdeTroFactory.Create(Settings, this, this);
        }

        public Settings Settings { get; } = new();

        public IIxdeTro IxdeTro { get; }

        public List<string> AskedNames { get; } = new();

        public string EnquireContainerName(string previousContainerName)
        {
            AskedNames.Add(previousContainerName);
            return previousContainerName;
        }

        public Queue<RequestResult> PinAnswers { get; } = new();
        public List<RequestParams> PinRequests { get; } = new();

        public Func<RequestParams, RequestResult> OnPinCodeRequest => request =>
        {
            PinRequests.Add(request);
            return PinAnswers.Count > 0 ? PinAnswers.Dequeue() : new RequestResult { InputSuccess = true, PinCode = "12345678" };
        };

        public void Dispose()
        {
            IxdeTroFactory.DeInitialize();
            _home.Delete(true);
        }
    }

    private readonly IIxdeTro _ixdeTro;
    private readonly Library _library;

    public CryptoJobsTests(Library library) => (_library, _ixdeTro) = (library, library.IxdeTro);

    [Fact]
    public void Hash_GostR3411_2012_256_OfRfc6986Message()
    {
        var message = Encoding.ASCII.GetBytes("012345678901234567890123456789012345678901234567890123456789012");

        var hash = _ixdeTro.Hash.CalcHash(new MemoryStream(message), HashAlgorithm.Gost_R3411_12_256);

        Assert.Equal("9D151EEFD8590B89DAA6BA6CB74AF9275DD051026BB149A452FD84E5E57B5500", Convert.ToHexString(hash));

        var block = _ixdeTro.Hash.InitHashByBlock(HashAlgorithm.Gost_R3411_12_256);
        Assert.True(_ixdeTro.Hash.HashBlockData(block, new MemoryStream(message, 0, 20)));
        Assert.True(_ixdeTro.Hash.HashBlockData(block, new MemoryStream(message, 20, message.Length - 20)));
        Assert.Equal(hash, _ixdeTro.Hash.GetHash(block, true));
    }

    [Fact]
    public void StoreListing_ReturnsTheProviderCertificates()
    {
        var certificates = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().ToList();

        var certificate = Assert.Single(certificates);
        Assert.Contains("CN=Stand-in signer", certificate.Subject);
        Assert.Equal("1.2.643.7.1.1.1.1", certificate.PublicKey.Oid.Value);
        Assert.Equal("Stand-in signer", certificate.CompanyName);
        Assert.Equal(certificate.Thumbprint, certificate.RootThumb, ignoreCase: true);

        var validator = _ixdeTro.CreateValidator(new IxdeTro.Interface.Models.Validators.CommonValidatorParams
        {
            CheckTimeValidity = true,
            CheckChain = true
        });
        Assert.Single(_ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates(validator));
    }

    [Fact]
    public void SignData_ThenVerifyWithTheCertificateKey()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var content = Encoding.UTF8.GetBytes("document to sign");
        using var signature = new MemoryStream();

        _ixdeTro.Sign.Raw.SignData(new MemoryStream(content), signature, certificate);

        var digest = new Gost3411_2012_256Digest();
        digest.BlockUpdate(content, 0, content.Length);
        var hash = new byte[32];
        digest.DoFinal(hash, 0);
        Assert.True(Verify(certificate, hash, signature.ToArray()));
        hash[0] ^= 1;
        Assert.False(Verify(certificate, hash, signature.ToArray()));
    }

    [Fact]
    public void SignPkcs7Detached_ThenVerify()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var content = Encoding.UTF8.GetBytes("contract text");
        using var signature = new MemoryStream();

        _ixdeTro.Sign.Pkcs7.Sign(new MemoryStream(content), signature, certificate);

        signature.Position = 0;
        var result = _ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream(content), signature);
        var signer = Assert.Single(result.Signers);
        Assert.True(signer.IsValidSign);
        Assert.Equal(certificate.Thumbprint, signer.SignerCert.Thumbprint);

        signature.Position = 0;
        var tampered = _ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream(Encoding.UTF8.GetBytes("contract text!")), signature);
        Assert.False(Assert.Single(tampered.Signers).IsValidSign);
    }

    [Fact]
    public void EncryptPkcs7_ThenDecrypt()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var content = Encoding.UTF8.GetBytes("secret payload");
        using var encrypted = new MemoryStream();

        _ixdeTro.Encrypt.Pkcs7.Encrypt(new MemoryStream(content), encrypted, new[] { certificate },
            cryptType: CryptType.BerEncoding, algorithm: CryptAlgorithm.GOST_R_3411_2012256);

        Assert.False(encrypted.ToArray().AsSpan().IndexOf(content) >= 0);
        encrypted.Position = 0;
        using var decrypted = new MemoryStream();
        _ixdeTro.Decrypt.Pkcs7.Decrypt(encrypted, decrypted, out var recipient);
        Assert.Equal(content, decrypted.ToArray());
        Assert.Equal(certificate.SerialNumber, recipient.SerialNumber, ignoreCase: true);
    }

    [Fact]
    public void EncryptRaw_ThenDecrypt()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var content = Encoding.UTF8.GetBytes(new string('x', 40000) + "tail");
        using var encrypted = new MemoryStream();

        var keys = _ixdeTro.Encrypt.Raw.EncryptData(new MemoryStream(content), encrypted, certificate, certificate);

        Assert.NotEqual(content, encrypted.ToArray());
        encrypted.Position = 0;
        using var decrypted = new MemoryStream();
        _ixdeTro.Decrypt.Raw.Decrypt(encrypted, decrypted, certificate, certificate, keys);
        Assert.Equal(content, decrypted.ToArray());
    }

    [Fact]
    public void EncryptXml_ThenDecrypt()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var document = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><doc><item>secret</item></doc>");
        using var encrypted = new MemoryStream();

        _ixdeTro.Encrypt.Xml.Encrypt(new MemoryStream(document), encrypted, certificate);

        Assert.DoesNotContain("secret", Encoding.UTF8.GetString(encrypted.ToArray()));
        encrypted.Position = 0;
        using var decrypted = new MemoryStream();
        _ixdeTro.Decrypt.Xml.Decrypt(encrypted, decrypted);
        Assert.Contains("<item>secret</item>", Encoding.UTF8.GetString(decrypted.ToArray()));
    }

    [Fact]
    public void CertificateRequest_IsSignedWithTheNewContainerKey()
    {
        var result = _ixdeTro.ReenroleManager.CreateCertificateRequest(new CertRequestParams
        {
            DN = "2.5.4.3=Request Test,2.5.4.4=Tester,2.5.4.6=RU",
            LocalProvider = CspType.CryptoPro_GostR3410_2012_256,
            EKU = "1.3.6.1.5.5.7.3.2",
            Password = ""
        });

        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(result.BdRequest);
        Assert.True(request.Verify());
        var subject = request.GetCertificationRequestInfo().Subject.ToString();
        Assert.Contains("CN=Request Test", subject);
        Assert.Contains("C=RU", subject);
        Assert.False(string.IsNullOrEmpty(result.ContainerName));
    }

    [Fact]
    public void CertificateRequest_WithSeveralEkus_CarriesKeyUsageAndAllOfThem()
    {
        var result = _ixdeTro.ReenroleManager.CreateCertificateRequest(new CertRequestParams
        {
            DN = "2.5.4.3=Request Test", LocalProvider = CspType.CryptoPro_GostR3410_2012_256,
            EKU = "1.3.6.1.5.5.7.3.2,1.3.6.1.5.5.7.3.4", Password = ""
        });

        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(result.BdRequest);
        var extensions = request.GetRequestedExtensions();
        Assert.True(request.Verify());
        Assert.Equal(Org.BouncyCastle.Asn1.X509.KeyUsage.DigitalSignature | Org.BouncyCastle.Asn1.X509.KeyUsage.NonRepudiation
            | Org.BouncyCastle.Asn1.X509.KeyUsage.KeyEncipherment | Org.BouncyCastle.Asn1.X509.KeyUsage.DataEncipherment,
            Org.BouncyCastle.Asn1.X509.KeyUsage.FromExtensions(extensions).IntValue);
        Assert.Equal(new[] { "1.3.6.1.5.5.7.3.2", "1.3.6.1.5.5.7.3.4" },
            Org.BouncyCastle.Asn1.X509.ExtendedKeyUsage.FromExtensions(extensions).GetAllUsages().Select(u => u.Id));
    }

    [Fact]
    public void CertificateRequest_WithAltNamesAndMonths_TheIssuedCertificateSignsAndTakesEnvelopes()
    {
        var request = _ixdeTro.ReenroleManager.CreateCertificateRequest(new CertRequestParams
        {
            DN = "2.5.4.3=Agent Host,2.5.4.4=Хостов", LocalProvider = CspType.CryptoPro_GostR3410_2012_256, EKU = "1.3.6.1.5.5.7.3.2,1.3.6.1.5.5.7.3.1",
            Password = "", Months = 15, StoreLocation = StoreLocation.LocalMachine,
            AltNames = new List<KeyValuePair<string, string>> { new("DNS", "agent.example.test") }
        });

        var csr = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(request.BdRequest);
        var altNames = Org.BouncyCastle.Asn1.X509.GeneralNames.FromExtensions(csr.GetRequestedExtensions(),
            Org.BouncyCastle.Asn1.X509.X509Extensions.SubjectAlternativeName);
        Assert.Equal("agent.example.test", Assert.Single(altNames.GetNames()).Name.ToString());
        var period = csr.GetCertificationRequestInfo().Attributes.Cast<Org.BouncyCastle.Asn1.Asn1Encodable>()
            .Select(Org.BouncyCastle.Asn1.Cms.Attribute.GetInstance).Single(a => a.AttrType.Id == "1.3.6.1.4.1.311.13.2.1");
        Assert.Equal(new[] { "CpRaCertPeriod=15", "CpRaCertPeriodUnits=Months" }, period.AttrValues.Cast<Org.BouncyCastle.Asn1.Asn1Sequence>()
            .Select(pair => $"{Org.BouncyCastle.Asn1.DerBmpString.GetInstance(pair[0])}={Org.BouncyCastle.Asn1.DerBmpString.GetInstance(pair[1])}"));

        var certificate = _ixdeTro.CreateCertByPublicKeyBase64(Convert.ToBase64String(Issue(request.BdRequest)));
        _ixdeTro.ReenroleManager.InstallCertificate(new InstallCertificateParams
        {
            Certificate = certificate, ContainerName = request.ContainerName, LocalProvider = CspType.CryptoPro_GostR3410_2012_256,
            Password = "", StoreLocation = StoreLocation.LocalMachine
        });

        var content = Encoding.UTF8.GetBytes("signed and sealed for the agent host");
        using var signature = new MemoryStream();
        _ixdeTro.Sign.Pkcs7.Sign(new MemoryStream(content), signature, certificate);
        signature.Position = 0;
        Assert.True(Assert.Single(_ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream(content), signature).Signers).IsValidSign);
        using var encrypted = new MemoryStream();
        _ixdeTro.Encrypt.Pkcs7.Encrypt(new MemoryStream(content), encrypted, new[] { certificate },
            cryptType: CryptType.BerEncoding, algorithm: CryptAlgorithm.GOST_R_3411_2012256);
        encrypted.Position = 0;
        using var decrypted = new MemoryStream();
        _library.Settings.StoreLocationDefault = StoreLocation.LocalMachine;
        try
        {
            _ixdeTro.Decrypt.Pkcs7.Decrypt(encrypted, decrypted, out _);
        }
        finally
        {
            _library.Settings.StoreLocationDefault = StoreLocation.CurrentUser;
        }

        Assert.Equal(content, decrypted.ToArray());
    }

    [Fact]
    public void CreateContainerDublicate_CopiesTheKey_TheCopySignsForTheOriginalCertificate()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();

        var copy = _ixdeTro.ReenroleManager.CreateContainerDublicate(new CreateContainerDublicateParams
        {
            ContainerName = @"\\.\REGISTRY\" + CryptoProviderStandIn.DefaultContainer,
            LocalProvider = CspType.CryptoPro_GostR3410_2012_256,
            Password = ""
        });
        _ixdeTro.ReenroleManager.InstallCertificate(new InstallCertificateParams
        {
            Certificate = certificate, ContainerName = copy, LocalProvider = CspType.CryptoPro_GostR3410_2012_256, Password = ""
        });

        Assert.Equal(CryptoProviderStandIn.DefaultContainer + "1", copy);
        using var signature = new MemoryStream();
        _ixdeTro.Sign.Pkcs7.Sign(new MemoryStream(Encoding.UTF8.GetBytes("signed by the copy")), signature, certificate);
        signature.Position = 0;
        var result = _ixdeTro.VerifySign.Pkcs7.VerifyDetached(new MemoryStream(Encoding.UTF8.GetBytes("signed by the copy")), signature);
        Assert.True(Assert.Single(result.Signers).IsValidSign);
    }

    [Fact]
    public void BackupKey_CopiesTheKeyUnderTheConfirmedNameAndItsPassword()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();

        _ixdeTro.ReenroleManager.BackupKey(new BackupKeyParams
        {
            ContainerName = @"\\.\REGISTRY\" + CryptoProviderStandIn.DefaultContainer, StorageName = "REGISTRY", BackupCount = 7,
            SenderPassword = "", ResponderPassword = "backup-pin", LocalProvider = CspType.CryptoPro_GostR3410_2012_256
        });

        var backup = CryptoProviderStandIn.DefaultContainer + ".007";
        Assert.Contains(backup, _library.AskedNames);
        var wrongPin = Assert.IsType<IxdeTro.Interface.Exceptions.IxdeTroException>(Assert.Throws<IxdeTro.Interface.Exceptions.IxdeTroException>(() =>
            _ixdeTro.ReenroleManager.InstallCertificate(new InstallCertificateParams
            {
                Certificate = certificate, ContainerName = backup, LocalProvider = CspType.CryptoPro_GostR3410_2012_256, Password = "wrong"
            })).InnerException);
        Assert.Equal(unchecked((int)0x8010006B), wrongPin.CryptoErrorCode);
        _ixdeTro.ReenroleManager.InstallCertificate(new InstallCertificateParams
        {
            Certificate = certificate, ContainerName = backup, LocalProvider = CspType.CryptoPro_GostR3410_2012_256, Password = "backup-pin"
        });
    }

    [Fact]
    public void InstallCertificate_OnTheToken_LeavesTheIssuedCertificateThereAlone()
    {
        var token = _ixdeTro.ReenroleManager.GetStoragesInfo(CspType.Undefined).First(s => s.TokenInfo != null).TokenInfo;
        var request = _ixdeTro.ReenroleManager.CreateCertificateRequest(new TokenCertRequestParams
        {
            DN = "2.5.4.3=Token Holder,2.5.4.4=Petrov,1.2.643.100.4=7701234567", TokenInfo = token,
            LocalProvider = CspType.CryptoPro_GostR3410_2012_256, EKU = "1.3.6.1.5.5.7.3.2", AltNames = new List<KeyValuePair<string, string>>()
        });
        var issued = _ixdeTro.CreateCertByPublicKeyBase64(Convert.ToBase64String(Issue(request.BdRequest)));

        _ixdeTro.ReenroleManager.InstallCertificate(new InstallCertificateParams
        {
            Certificate = issued, ContainerName = request.ContainerName, TokenInfo = token, RemoveOtherFromToken = true,
            LocalProvider = CspType.CryptoPro_GostR3410_2012_256
        });

        Assert.Equal(issued.Thumbprint, _ixdeTro.ReenroleManager.FindExistingCertificateInToken(token).Thumbprint);
    }

    [Fact]
    public void CertificateRequest_OnTheTokenReader_AWrongPinAskedAgainAndRefused_IsCancelledByTheUser()
    {
        _library.PinRequests.Clear();
        _library.PinAnswers.Enqueue(new RequestResult { InputSuccess = true, PinCode = "0000" });
        _library.PinAnswers.Enqueue(new RequestResult { InputSuccess = false });

        var error = Assert.Throws<IxdeTro.Interface.Exceptions.IxdeTroException>(() => _ixdeTro.ReenroleManager.CreateCertificateRequest(
            new CertRequestParams
            {
                DN = "2.5.4.3=Pin Test,2.5.4.4=Sidorov", StorageName = "Stand-in token", LocalProvider = CspType.CryptoPro_GostR3410_2012_256,
                EKU = "1.3.6.1.5.5.7.3.2", Password = ""
            }));

        var cancelled = Assert.IsType<IxdeTro.Interface.Exceptions.IxdeTroException>(error.InnerException);
        Assert.Equal(IxdeTro.Interface.Exceptions.ErrorCodes.UserCanceledWorkException, cancelled.ErrorCode);
        Assert.Equal(new[] { false, true }, _library.PinRequests.Select(r => r.WrongLastInput));
        Assert.Equal(new uint[] { 10, 9 }, _library.PinRequests.Select(r => r.InputTryLeft));
    }

    [Fact]
    public void SignXml_ThenVerify()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var document = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><doc xmlns:a=\"urn:a\"><a:item>1</a:item></doc>");
        using var signed = new MemoryStream();

        _ixdeTro.Sign.Xml.Sign(new MemoryStream(document), signed, new IxdeTro.Interface.Data.XmlSigner { Certificate = certificate });

        signed.Position = 0;
        var result = _ixdeTro.VerifySign.Xml.Verify(signed);
        Assert.True(Assert.Single(result.Signers).IsValidSign);

        var tampered = Encoding.UTF8.GetString(signed.ToArray()).Replace("<a:item>1</a:item>", "<a:item>2</a:item>");
        Assert.Throws<IxdeTro.Interface.Exceptions.TxArgumentException>(
            () => _ixdeTro.VerifySign.Xml.Verify(new MemoryStream(Encoding.UTF8.GetBytes(tampered))));
    }

    [Fact]
    public void SignSoap_ThenVerify()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var envelope = Encoding.UTF8.GetBytes(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
            "xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" +
            "<S:Header/><S:Body wsu:Id=\"body\"><request>42</request></S:Body></S:Envelope>");
        using var signed = new MemoryStream();

        _ixdeTro.Sign.Soap.Sign(new MemoryStream(envelope), signed,
            new[] { new IxdeTro.Interface.Data.SoapXmlSigner { Certificate = certificate, Id = "body", Actor = "http://smev.gosuslugi.ru/actors/smev" } });

        signed.Position = 0;
        var result = _ixdeTro.VerifySign.Soap.Verify(signed);
        Assert.True(Assert.Single(result.Signers).IsValidSign);

        var tampered = Encoding.UTF8.GetString(signed.ToArray()).Replace("<request>42</request>", "<request>43</request>");
        Assert.Throws<IxdeTro.Interface.Exceptions.TxArgumentException>(
            () => _ixdeTro.VerifySign.Soap.Verify(new MemoryStream(Encoding.UTF8.GetBytes(tampered))));
    }

    [Fact]
    public void SignXml_OfADocumentAboveTheInMemoryLimit_KeepsItsCyrillicText()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var text = "№" + new string('я', 600_000);
        var document = Encoding.UTF8.GetBytes($"<?xml version=\"1.0\" encoding=\"utf-8\"?><doc><item>{text}</item></doc>");
        using var signed = new MemoryStream();

        _ixdeTro.Sign.Xml.Sign(new MemoryStream(document), signed, new IxdeTro.Interface.Data.XmlSigner { Certificate = certificate });

        Assert.Contains($"<item>{text}</item>", Encoding.UTF8.GetString(signed.ToArray()));
    }

    [Fact]
    public void VerifySoap_OfASignatureWithTwoReferences_RefusesAChangeBehindTheSecond()
    {
        var certificate = _ixdeTro.OpenStore(StoreLocation.CurrentUser).GetAllCertificates().Single();
        var envelope = Encoding.UTF8.GetBytes(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
            "xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><S:Header>" +
            "<wsu:Timestamp wsu:Id=\"ts\"><wsu:Created>2026-12-14T10:00:00Z</wsu:Created></wsu:Timestamp></S:Header>" +
            "<S:Body wsu:Id=\"body\"><request>42</request></S:Body></S:Envelope>");
        var ds = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
        ds.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
        System.Xml.XmlDocument SignedFor(string id)
        {
            using var signed = new MemoryStream();
            _ixdeTro.Sign.Soap.Sign(new MemoryStream(envelope), signed,
                new[] { new IxdeTro.Interface.Data.SoapXmlSigner { Certificate = certificate, Id = id, Actor = "urn:actor" } });
            var result = new System.Xml.XmlDocument { PreserveWhitespace = true };
            result.Load(new MemoryStream(signed.ToArray()));
            return result;
        }
        // The body's signature gets the timestamp's reference too, and is signed again over the two.
        var document = SignedFor("body");
        var signedInfo = document.SelectSingleNode("//ds:SignedInfo", ds)!;
        signedInfo.AppendChild(document.ImportNode(SignedFor("ts").SelectSingleNode("//ds:Reference", ds)!, true));
        var signedInfoDocument = new System.Xml.XmlDocument { PreserveWhitespace = true };
        signedInfoDocument.AppendChild(signedInfoDocument.ImportNode(signedInfo, true));
        var c14n = new System.Security.Cryptography.Xml.XmlDsigC14NTransform();
        c14n.LoadInput(signedInfoDocument);
        using var signature = new MemoryStream();
        _ixdeTro.Sign.Raw.SignData((Stream)c14n.GetOutput(typeof(Stream)), signature, certificate);
        document.SelectSingleNode("//ds:SignatureValue", ds)!.InnerText = Convert.ToBase64String(signature.ToArray().Reverse().ToArray());
        Assert.True(Assert.Single(_ixdeTro.VerifySign.Soap.Verify(new MemoryStream(Encoding.UTF8.GetBytes(document.OuterXml))).Signers).IsValidSign);

        var tampered = document.OuterXml.Replace("2026-12-14T10:00:00Z", "2026-12-15T10:00:00Z");
        Assert.Throws<IxdeTro.Interface.Exceptions.TxArgumentException>(
            () => _ixdeTro.VerifySign.Soap.Verify(new MemoryStream(Encoding.UTF8.GetBytes(tampered))));
    }

    [Fact]
    public void CspVersion_NamesTheProvider()
    {
        var version = _ixdeTro.GetCspVersion(CspType.CryptoPro_GostR3410_2012_256);

        Assert.StartsWith("Stand-in", version.ProvName);
        Assert.Equal(5u, version.MajorVer);
    }

    [Fact]
    public void ValidateLicense_WithoutLicence_IsNotValid()
    {
        Assert.False(_ixdeTro.ValidateLicense(CspType.CryptoPro_GostR3410_2012_256).IsValid);
    }

    [Fact]
    public void ValidateCrl_RefusesACertificateThatTheListAtItsDistributionPointRevokes()
    {
        const string url = "http://127.0.0.1:19310/ca.crl";
        using var key = System.Security.Cryptography.ECDsa.Create();
        var request = new CertificateRequest("CN=Revoked", key,
            System.Security.Cryptography.HashAlgorithmName.SHA256);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(new[] { url }));
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        var list = new CertificateRevocationListBuilder();
        list.AddEntry(certificate, DateTimeOffset.UtcNow.AddHours(-1), X509RevocationReason.KeyCompromise);
        var crl = list.Build(certificate, 1, DateTimeOffset.UtcNow.AddDays(7), System.Security.Cryptography.HashAlgorithmName.SHA256);
        using var server = new System.Net.HttpListener { Prefixes = { "http://127.0.0.1:19310/" } };
        server.Start();
        var served = Task.Run(() =>
        {
            var context = server.GetContext();
            context.Response.OutputStream.Write(crl);
            context.Response.Close();
        });

        var revoked = _ixdeTro.IxdeTroCertificateOperations.ValidateCrl(
            _ixdeTro.CreateCertByPublicKeyBase64(Convert.ToBase64String(certificate.RawData)), X509RevocationMode.Online);
        var parsed = _ixdeTro.CrlManager.GetCrlByBin(Encoding.ASCII.GetBytes(System.Security.Cryptography.PemEncoding.WriteString("X509 CRL", crl)));

        served.Wait();
        Assert.False(revoked);
        Assert.Equal(1, parsed.X509CrlEntries[certificate.SerialNumber].ReasonCode);
        Assert.Equal("CN=Revoked", parsed.IssuerName);
        Assert.Equal("Base CRL", parsed.Type);
    }

    /// <summary>
    /// A certificate for the key of a PKCS#10 request, issued by a CA of the test's own; the key's parameters
    /// name its curve alone, as OpenSSL writes a tc26 key.
    /// </summary>
    private static byte[] Issue(byte[] request)
    {
        var csr = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(request);
        var ca = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator("ECGOST3410");
        ca.Init(new ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Rosstandart.RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA, new SecureRandom()));
        var issuer = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
        issuer.SetSerialNumber(BigInteger.ValueOf(7));
        issuer.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Test CA"));
        issuer.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
        issuer.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        issuer.SetNotAfter(DateTime.UtcNow.AddYears(1));
        var key = csr.GetCertificationRequestInfo().SubjectPublicKeyInfo;
        issuer.SetSubjectPublicKeyInfo(new Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(
            key.Algorithm.Algorithm, new Org.BouncyCastle.Asn1.DerSequence(((Org.BouncyCastle.Asn1.Asn1Sequence)key.Algorithm.Parameters)[0])),
            key.PublicKey.GetBytes()));
        return issuer.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory(
            "GOST3411-2012-256WITHECGOST3410-2012-256", ca.GenerateKeyPair().Private)).GetEncoded();
    }

    /// <summary>GOST R 34.10-2012 check of a provider signature (s||r, reversed) with the certificate's key.</summary>
    private static bool Verify(X509Certificate2 certificate, byte[] hash, byte[] signature)
    {
        var key = (ECPublicKeyParameters)PublicKeyFactory.CreateKey(
            Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(certificate.PublicKey.ExportSubjectPublicKeyInfo()));
        var sr = (byte[])signature.Clone();
        Array.Reverse(sr);
        var verifier = new ECGost3410Signer();
        verifier.Init(false, key);
        return verifier.VerifySignature(hash, new BigInteger(1, sr, 32, 32), new BigInteger(1, sr, 0, 32));
    }
}
