// Stand-in for the native crypto provider (the CSP library behind NativeLibs.General.CryptoApi). It keeps
// its own key containers and certificate stores in a directory, makes its own GOST R 34.10-2012 keys and
// self-signed certificates, and does the hashing, signing and verifying with BouncyCastle. Licence
// validation always answers that no valid licence is installed; once its trial has ended, signing and
// encryption fail with error 1627.
using System.Runtime.InteropServices;
using System.Text;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CryptoProvider.StandIn;

/// <summary>Loads the forwarding library and registers the managed exports with it.</summary>
public static unsafe class CryptoProviderStandIn
{
    private static readonly object Sync = new();
    private static bool _installed;

    /// <summary>Directory of the containers (keys/) and stores (stores/&lt;location&gt;/&lt;name&gt;/).</summary>
    public static string Home { get; private set; }

    /// <summary>
    /// Makes the stand-in answer the provider calls of this process. The home directory comes from the
    /// argument, else TXCRYPTO_STANDIN_HOME, else a folder under the temporary directory.
    /// </summary>
    public static void Install(string home = null)
    {
        lock (Sync)
        {
            Home = home ?? Environment.GetEnvironmentVariable("TXCRYPTO_STANDIN_HOME")
                ?? Path.Combine(Path.GetTempPath(), "txcrypto-standin");
            if (_installed) return;
            var path = Path.Combine(AppContext.BaseDirectory, "libtxcryptoapi.so");
            var library = NativeLibrary.Load(path);
            var register = (delegate* unmanaged<byte*, nint, int>)NativeLibrary.GetExport(library, "StandIn_Register");
            foreach (var (name, function) in Exports.Table())
            {
                var bytes = Encoding.ASCII.GetBytes(name + "\0");
                fixed (byte* p = bytes)
                {
                    if (register(p, function) == 0)
                        throw new InvalidOperationException($"The stand-in library has no export {name}");
                }
            }

            _installed = true;
        }
    }

    /// <summary>
    /// The user PIN of the stand-in token, asked through the library's PIN callback when the token is
    /// opened; null (the default, unless TXCRYPTO_STANDIN_TOKEN_PIN names one) asks none.
    /// </summary>
    public static string TokenPin { get; set; } = Environment.GetEnvironmentVariable("TXCRYPTO_STANDIN_TOKEN_PIN");

    /// <summary>Days the provider works on trial, with no licence, from its first use.</summary>
    public const int TrialDays = 90;

    /// <summary>
    /// Whether the trial has ended: its first use is the date (yyyy-MM-dd) in first-use in the home directory;
    /// a home without one gets today's there. No licence is ever valid here, so after the
    /// trial signing and encryption fail.
    /// </summary>
    internal static bool TrialEnded()
    {
        var firstUse = Path.Combine(Home, "first-use");
        if (!File.Exists(firstUse)) File.WriteAllText(firstUse, DateTime.UtcNow.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
        var started = DateTime.ParseExact(File.ReadAllText(firstUse).Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        return DateTime.UtcNow.Date - started > TimeSpan.FromDays(TrialDays);
    }

    /// <summary>Name of the container that holds the stand-in's default signer key.</summary>
    public const string DefaultContainer = "standin-signer";

    /// <summary>
    /// Makes sure the current user's My store holds a certificate with a key: on first use a key
    /// pair is generated in <see cref="DefaultContainer"/> and a self-signed certificate issued for it.
    /// </summary>
    internal static void EnsureDefaultIdentity()
    {
        lock (Sync)
        {
            var store = KeyStorage.StoreDirectory(0x10000, "My");
            if (Directory.EnumerateFiles(store, "*.cer").Any()) return;
            var key = KeyStorage.CreateContainer(DefaultContainer);
            var certificate = KeyStorage.IssueSelfSigned(key, "CN=Stand-in signer,O=Stand-in", 1);
            KeyStorage.AddCertificate(store, certificate.GetEncoded(), DefaultContainer);
            KeyStorage.AddCertificate(KeyStorage.ContainerDirectory(DefaultContainer), certificate.GetEncoded(), DefaultContainer);
        }
    }
}

/// <summary>Files of the stand-in: PKCS#8 keys per container and DER certificates per store.</summary>
internal static class KeyStorage
{
    private static readonly SecureRandom Random = new();

    public static string StoreDirectory(long locationFlags, string name)
    {
        var location = (locationFlags & 0x20000) != 0 ? "LocalMachine" : "CurrentUser";
        var dir = Path.Combine(CryptoProviderStandIn.Home, "stores", location, name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    private static string KeyPath(string container)
    {
        var dir = Path.Combine(CryptoProviderStandIn.Home, "keys");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, string.Concat(container.Split(Path.GetInvalidFileNameChars())) + ".key");
    }

    /// <summary>GOST R 34.10-2012 (256) parameters, curve tc26 set A.</summary>
    public static ECGost3410Parameters Parameters256() => Parameters(RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA.Id);

    /// <summary>GOST R 34.10 parameters of a named curve (OID), with the hash of its key size.</summary>
    public static ECGost3410Parameters Parameters(string curveOid)
    {
        var curve = new Org.BouncyCastle.Asn1.DerObjectIdentifier(curveOid);
        var domain = ECGost3410NamedCurves.GetByOid(curve) ?? throw new ArgumentException("Unknown curve " + curveOid);
        return new ECGost3410Parameters(new ECNamedDomainParameters(curve, domain), curve,
            domain.N.BitLength > 256 ? RosstandartObjectIdentifiers.id_tc26_gost_3411_12_512 : RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null);
    }

    public static AsymmetricCipherKeyPair CreateContainer(string container)
    {
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(Parameters256(), Random));
        var pair = generator.GenerateKeyPair();
        SaveContainer(container, (ECPrivateKeyParameters)pair.Private);
        return pair;
    }

    /// <summary>Writes the private key into the container (PKCS#8); the password, when given, protects it.</summary>
    public static void SaveContainer(string container, ECPrivateKeyParameters key, string password = null)
    {
        File.WriteAllBytes(KeyPath(container), PrivateKeyInfoFactory.CreatePrivateKeyInfo(key).GetDerEncoded());
        if (!string.IsNullOrEmpty(password)) File.WriteAllText(Path.ChangeExtension(KeyPath(container), ".pin"), PasswordHash(password));
    }

    private static string PasswordHash(string password) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(password)));

    /// <summary>Whether the password opens the container: a container made without one takes any.</summary>
    public static bool PasswordOpens(string container, string password)
    {
        var pin = Path.ChangeExtension(KeyPath(container), ".pin");
        return !File.Exists(pin) || File.ReadAllText(pin) == PasswordHash(password ?? "");
    }

    public static bool ContainerExists(string container) => File.Exists(KeyPath(container));

    /// <summary>A key pair that is not stored (ephemeral keys of key agreement).</summary>
    public static AsymmetricCipherKeyPair CreateEphemeral(string curveOid = null)
    {
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(curveOid == null ? Parameters256() : Parameters(curveOid), Random));
        return generator.GenerateKeyPair();
    }

    public static AsymmetricCipherKeyPair LoadContainer(string container)
    {
        var path = KeyPath(container);
        if (!File.Exists(path)) return null;
        var priv = (ECPrivateKeyParameters)PrivateKeyFactory.CreateKey(File.ReadAllBytes(path));
        var q = priv.Parameters.G.Multiply(priv.D).Normalize();
        return new AsymmetricCipherKeyPair(new ECPublicKeyParameters("ECGOST3410", q, priv.Parameters), priv);
    }

    public static void DeleteContainer(string container)
    {
        File.Delete(KeyPath(container));
        File.Delete(Path.ChangeExtension(KeyPath(container), ".pin"));
        Directory.Delete(ContainerDirectory(container), true);
    }

    /// <summary>The names of the stored containers.</summary>
    public static string[] Containers()
    {
        var dir = Path.Combine(CryptoProviderStandIn.Home, "keys");
        return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.key").Select(Path.GetFileNameWithoutExtension).Order().ToArray() : [];
    }

    /// <summary>The directory of the certificate kept in a container (KP_CERTIFICATE).</summary>
    public static string ContainerDirectory(string container)
    {
        var dir = Path.Combine(CryptoProviderStandIn.Home, "containers", string.Concat(container.Split(Path.GetInvalidFileNameChars())));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>The certificate kept in the container, else the one linked to it (in a store or on the token), or null.</summary>
    public static byte[] CertificateOf(string container)
    {
        var own = Directory.EnumerateFiles(ContainerDirectory(container), "*.cer").FirstOrDefault();
        if (own != null) return File.ReadAllBytes(own);
        var link = Directory.EnumerateFiles(CryptoProviderStandIn.Home, "*.container", SearchOption.AllDirectories)
            .FirstOrDefault(f => File.ReadAllText(f).Trim() == container);
        return link == null ? null : File.ReadAllBytes(Path.ChangeExtension(link, ".cer"));
    }

    public static X509Certificate IssueSelfSigned(AsymmetricCipherKeyPair key, string subject, int years)
    {
        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(new BigInteger(64, Random));
        generator.SetIssuerDN(new X509Name(subject));
        generator.SetSubjectDN(new X509Name(subject));
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(years));
        generator.SetPublicKey(key.Public);
        generator.AddExtension(X509Extensions.KeyUsage, true,
            new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment | KeyUsage.KeyAgreement));
        // A self-signed certificate names its own key as the authority's, as the agent's re-enrolment
        // check (LoadAllCerts) asks for an AuthorityKeyIdentifier.
        var keyId = SubjectKeyIdentifier.CreateSha1KeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.Public));
        generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, keyId);
        generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifier(keyId.GetKeyIdentifier()));
        return generator.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", key.Private));
    }

    /// <summary>Adds the certificate to the store directory, linked to its key container when given.</summary>
    public static string AddCertificate(string storeDir, byte[] raw, string container)
    {
        var thumb = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(raw));
        File.WriteAllBytes(Path.Combine(storeDir, thumb + ".cer"), raw);
        if (container != null)
            File.WriteAllText(Path.Combine(storeDir, thumb + ".container"), container);
        return thumb;
    }

    /// <summary>The container linked to a certificate in any store, or null.</summary>
    public static string FindContainer(byte[] raw)
    {
        var thumb = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(raw));
        var root = Path.Combine(CryptoProviderStandIn.Home, "stores");
        if (!Directory.Exists(root)) return null;
        var link = Directory.EnumerateFiles(root, thumb + ".container", SearchOption.AllDirectories).FirstOrDefault();
        return link == null ? null : File.ReadAllText(link).Trim();
    }
}
