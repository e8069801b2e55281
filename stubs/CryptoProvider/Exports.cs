// Stand-in for the native crypto provider: the managed bodies of the CryptoAPI-style exports that
// native/txcryptoapi.c forwards. Handles are numbers of this table; certificate contexts are real
// native CERT_CONTEXT/CERT_INFO blocks, as the library reads them from memory.
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using ComFileTime = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    /// <summary>The error of signing and encryption once the trial has ended (no licence is valid).</summary>
    private const int LicenceExpired = 1627;
    private const int NteBadHash = unchecked((int)0x80090002);
    private const int NteBadAlgId = unchecked((int)0x80090008);
    private const int NteBadType = unchecked((int)0x8009000A);
    private const int NteNoKey = unchecked((int)0x8009000D);
    private const int NteBadKeyset = unchecked((int)0x80090016);
    private const int NteExists = unchecked((int)0x8009000F);
    private const int NteBadSignature = unchecked((int)0x80090006);
    private const int NteBadUid = unchecked((int)0x80090001);
    private const int NteFail = unchecked((int)0x80090020);
    private const int CryptENotFound = unchecked((int)0x80092004);
    private const int ScardWWrongChv = unchecked((int)0x8010006B);
    private const int EInvalidArg = unchecked((int)0x80070057);
    private const int ErrorMoreData = 234;
    private const int ErrorNoMoreItems = 259;

    [ThreadStatic] private static int _lastError;
    private static bool _initialized;
    private static long _nextHandle = 0x1000;
    private static readonly object Sync = new();
    private static readonly Dictionary<nint, object> Handles = new();
    private static readonly Dictionary<nint, CertContext> Contexts = new();

    private sealed class Provider
    {
        public int Type;
        public string Container;
        public AsymmetricCipherKeyPair Key;
        /// <summary>The reader a context was opened on (\\.\reader\container), and its enumeration position.</summary>
        public string Reader;
        public int Next;
        /// <summary>The container password given with PP_SIGNATURE_PIN or PP_KEYEXCHANGE_PIN.</summary>
        public string Pin;
        /// <summary>The curve of the keys made in this context (PP_DHOID), when set.</summary>
        public string DhOid;
    }
    private sealed class HashState { public int AlgId; public IDigest Digest; public byte[] Value; public Provider Provider; }
    private sealed class KeyState
    {
        public AsymmetricKeyParameter Public;
        public AsymmetricKeyParameter Private;
        /// <summary>Symmetric key (GOST 28147-89 session key or agreed key-encryption key).</summary>
        public byte[] Secret;
        public byte[] Iv;
        /// <summary>The container of a user key.</summary>
        public string Container;
        public int Mode = 4;
        public IBufferedCipher Cipher;
        /// <summary>A key made with CRYPT_PREGEN: its curve (KP_DHOID) is set before its private value (KP_X).</summary>
        public bool Pregen;
        public string CurveOid;
        /// <summary>The context a user key was taken from (its container password).</summary>
        public Provider Owner;
    }
    private sealed class Store { public string Dir; public List<nint> Contexts = new(); }


    private sealed class CertContext
    {
        public byte[] Raw;
        public X509Certificate Certificate;
        public nint Pointer;
        public nint Info;
        public int References;
        public readonly List<nint> Blocks = new();
        /// <summary>The key container bound to the context (CERT_KEY_PROV_INFO_PROP_ID), if set.</summary>
        public string Container;
    }

    private static nint Add(object value)
    {
        lock (Sync)
        {
            var handle = (nint)(++_nextHandle);
            Handles[handle] = value;
            return handle;
        }
    }

    private static T Get<T>(nint handle) where T : class
    {
        lock (Sync) return Handles.TryGetValue(handle, out var value) ? value as T : null;
    }

    private static nint Remove(nint handle)
    {
        lock (Sync) return Handles.Remove(handle) ? 1 : Fail(NteBadUid);
    }

    private static nint Fail(int error)
    {
        _lastError = error;
        return 0;
    }

    /// <summary>Runs an export body; an exception becomes a failed call instead of crossing into native code.</summary>
    private static nint Run(Func<nint> body)
    {
        try
        {
            return body();
        }
        catch (Exception)
        {
            return Fail(NteFail);
        }
    }

    private static string Ansi(nint p) => p == 0 ? null : Marshal.PtrToStringUTF8(p);

    /// <summary>Copies a result into a caller buffer with the CryptoAPI size protocol (null buffer asks the size).</summary>
    private static nint Output(byte[] data, nint buffer, int* length)
    {
        if (buffer == 0)
        {
            *length = data.Length;
            return 1;
        }

        if (*length < data.Length)
        {
            *length = data.Length;
            return Fail(ErrorMoreData);
        }

        Marshal.Copy(data, 0, buffer, data.Length);
        *length = data.Length;
        return 1;
    }

    private static byte[] Bytes(nint p, nint length)
    {
        var data = new byte[(int)length];
        if (length > 0) Marshal.Copy(p, data, 0, data.Length);
        return data;
    }

    // ---- start-up --------------------------------------------------------------------------------

    [UnmanagedCallersOnly]
    private static nint Tx_CryptoInitialized(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        _initialized ? 1 : 0;

    [UnmanagedCallersOnly]
    private static nint Tx_InitializeCrypto(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            CryptoProviderStandIn.EnsureDefaultIdentity();
            _initialized = true;
            return 1;
        });

    [UnmanagedCallersOnly]
    private static nint Tx_DeinitializeCrypto(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11)
    {
        _initialized = false;
        return 0;
    }

    [UnmanagedCallersOnly]
    private static nint Tx_GetLastError(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        _lastError;

    // ---- provider contexts -----------------------------------------------------------------------

    private static string ContainerName(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        var trimmed = name.TrimEnd('\\');
        var slash = trimmed.LastIndexOf('\\');
        return slash >= 0 ? trimmed[(slash + 1)..] : trimmed;
    }

    /// <summary>The reader of a fully qualified container name (\\.\reader\container), or null.</summary>
    private static string ReaderName(string name) =>
        name != null && name.StartsWith(@"\\.\") ? name[4..].Split('\\')[0] : null;

    /// <summary>(phProv, container, provider name, type, flags, PIN callback, context)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptAcquireContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var flags = (uint)a4;
            var name = Ansi(a1);
            var provider = new Provider { Type = (int)a3, Reader = ReaderName(name) };
            // A reader's own context (\\.\reader\) holds no container: it enumerates the reader's.
            var container = provider.Reader != null && name.TrimEnd('\\').Length == provider.Reader.Length + 4 ? null : ContainerName(name);
            if (provider.Reader != null && container == null && (flags & 0x10) == 0)
            {
                *(nint*)a0 = Add(provider);
                return 1;
            }

            *(nint*)a0 = 0;
            if ((flags & 0x10) != 0)
            {
                if (container == null || !KeyStorage.ContainerExists(container)) return Fail(NteBadKeyset);
                KeyStorage.DeleteContainer(container);
                return 1;
            }

            if ((flags & 0xF0000000) == 0xF0000000)
            {
                *(nint*)a0 = Add(provider);
                return 1;
            }

            container ??= CryptoProviderStandIn.DefaultContainer;
            if ((flags & 0x8) != 0)
            {
                if (KeyStorage.ContainerExists(container)) return Fail(NteExists);
                if (provider.Reader == TokenName && !TokenLogin(a5, a6)) return 0;
                provider.Container = container;
                *(nint*)a0 = Add(provider);
                return 1;
            }

            if (provider.Reader == TokenName && !TokenLogin(a5, a6)) return 0;
            provider.Key = KeyStorage.LoadContainer(container);
            if (provider.Key == null) return Fail(NteBadKeyset);
            provider.Container = container;
            *(nint*)a0 = Add(provider);
            return 1;
        });

    [UnmanagedCallersOnly]
    private static nint CryptReleaseContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Remove(a0);

    [UnmanagedCallersOnly]
    private static nint CryptContextAddRef(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Get<Provider>(a0) != null ? 1 : Fail(NteBadUid);

    /// <summary>(hProv, param, pbData, pdwDataLen, flags). Parameter 158 is the licence: never valid here.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptGetProvParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if (provider == null) return Fail(NteBadUid);
            byte[] data;
            switch ((int)a1)
            {
                case 4:
                    data = Encoding.ASCII.GetBytes("Stand-in GOST R 34.10-2012 provider\0");
                    break;
                case 5:
                    data = BitConverter.GetBytes(0x0500);
                    break;
                case 6:
                    if (provider.Container == null) return Fail(NteBadKeyset);
                    data = Encoding.ASCII.GetBytes(provider.Container + "\0");
                    break;
                case 36:
                    if (provider.Container == null) return Fail(NteBadKeyset);
                    data = Encoding.ASCII.GetBytes((provider.Reader == TokenName ? "SCARD\\" + TokenSerial + "\\" : "HDIMAGE\\\\")
                                                   + provider.Container + "\0");
                    break;
                case 2:
                {
                    // The containers of the reader: the token's on the token, the others elsewhere.
                    if (((int)a4 & 1) != 0) provider.Next = 0;
                    TokenCertificates();
                    var containers = KeyStorage.Containers().Where(c => IsTokenKey(c) == (provider.Reader == TokenName)).ToArray();
                    if (provider.Next >= containers.Length) return Fail(ErrorNoMoreItems);
                    data = Encoding.ASCII.GetBytes(containers[provider.Next] + "\0");
                    if (a2 != 0 && *(int*)a3 >= data.Length) provider.Next++;
                    _lastError = 0;
                    break;
                }
                case 115:
                    if (provider.Container == null) return Fail(NteBadKeyset);
                    data = Encoding.ASCII.GetBytes("\\\\.\\HDIMAGE\\" + provider.Container + "\0");
                    break;
                case 114:
                    // The readers with their media: the token (nickname, reader name, media serial).
                    if (((int)a4 & 1) != 0) provider.Next = 0;
                    if (provider.Next > 0) return Fail(ErrorNoMoreItems);
                    data = Encoding.ASCII.GetBytes(TokenName + "\0" + TokenName + "\0" + "standin_" + TokenSerial + "\0");
                    if (a2 != 0 && *(int*)a3 >= data.Length) provider.Next++;
                    break;
                case 106:
                case 107:
                    // The parameter set (curve) of the container's keys.
                    if (provider.Key?.Public is not ECPublicKeyParameters { Parameters: ECNamedDomainParameters curve }) return Fail(NteNoKey);
                    data = Encoding.ASCII.GetBytes(curve.Name.Id + "\0");
                    break;
                case 158:
                    // Licence validation: the stand-in has no licence and makes none.
                    return Fail(NteFail);
                default:
                    return Fail(NteBadType);
            }

            return Output(data, a2, (int*)a3);
        });

    /// <summary>(hProv, param, pbData, flags): the container password (PP_*_PIN) and the curve of new keys (PP_DHOID).</summary>
    [UnmanagedCallersOnly]
    private static nint CryptSetProvParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if (provider == null) return Fail(NteBadUid);
            if ((int)a1 is 32 or 33) provider.Pin = Ansi(a2);
            if ((int)a1 == 107) provider.DhOid = Ansi(a2);
            return 1;
        });

    // ---- hashes ----------------------------------------------------------------------------------

    private static IDigest CreateDigest(int algId) => algId switch
    {
        0x801E => new Gost3411Digest(),
        0x8021 => new Gost3411_2012_256Digest(),
        0x8022 => new Gost3411_2012_512Digest(),
        _ => null
    };

    /// <summary>(hProv, algId, hKey, flags, phHash)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptCreateHash(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if (provider == null) return Fail(NteBadUid);
            var digest = CreateDigest((int)a1);
            if (digest == null) return Fail(NteBadAlgId);
            *(nint*)a4 = Add(new HashState { AlgId = (int)a1, Digest = digest, Provider = provider });
            return 1;
        });

    /// <summary>(hHash, pbData, dwDataLen, flags)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptHashData(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var hash = Get<HashState>(a0);
            if (hash == null || hash.Value != null) return Fail(NteBadHash);
            var data = Bytes(a1, (int)a2);
            hash.Digest.BlockUpdate(data, 0, data.Length);
            return 1;
        });

    private static byte[] HashValue(HashState hash)
    {
        if (hash.Value == null)
        {
            hash.Value = new byte[hash.Digest.GetDigestSize()];
            hash.Digest.DoFinal(hash.Value, 0);
        }

        return hash.Value;
    }

    /// <summary>(hHash, param, pbData, pdwDataLen, flags): 1 algorithm, 2 value, 4 size.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptGetHashParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var hash = Get<HashState>(a0);
            if (hash == null) return Fail(NteBadHash);
            return (int)a1 switch
            {
                1 => Output(BitConverter.GetBytes(hash.AlgId), a2, (int*)a3),
                2 => Output(HashValue(hash), a2, (int*)a3),
                4 => Output(BitConverter.GetBytes(hash.Digest.GetDigestSize()), a2, (int*)a3),
                _ => Fail(NteBadType)
            };
        });

    /// <summary>(hHash, param, pbData, flags): sets a computed hash value to be signed.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptSetHashParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var hash = Get<HashState>(a0);
            if (hash == null) return Fail(NteBadHash);
            if ((int)a1 != 2) return Fail(NteBadType);
            hash.Value = Bytes(a2, hash.Digest.GetDigestSize());
            return 1;
        });

    [UnmanagedCallersOnly]
    private static nint CryptDestroyHash(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Remove(a0);

    // ---- signatures and keys ---------------------------------------------------------------------

    /// <summary>
    /// GOST R 34.10 signature of the hash value in the provider's byte order: s||r reversed, as the
    /// library reverses it back to s||r for XML signatures.
    /// </summary>
    internal static byte[] SignHashValue(ECPrivateKeyParameters key, byte[] hashValue)
    {
        var signer = new ECGost3410Signer();
        signer.Init(true, new ParametersWithRandom(key, new SecureRandom()));
        var rs = signer.GenerateSignature(hashValue);
        var size = (key.Parameters.N.BitLength + 7) / 8;
        var signature = new byte[size * 2];
        rs[1].ToByteArrayUnsigned().CopyTo(signature, size - rs[1].ToByteArrayUnsigned().Length);
        rs[0].ToByteArrayUnsigned().CopyTo(signature, 2 * size - rs[0].ToByteArrayUnsigned().Length);
        Array.Reverse(signature);
        return signature;
    }

    internal static bool VerifyHashValue(ECPublicKeyParameters key, byte[] hashValue, byte[] signature)
    {
        var sr = (byte[])signature.Clone();
        Array.Reverse(sr);
        var size = sr.Length / 2;
        var s = new BigInteger(1, sr, 0, size);
        var r = new BigInteger(1, sr, size, size);
        var verifier = new ECGost3410Signer();
        verifier.Init(false, key);
        return verifier.VerifySignature(hashValue, r, s);
    }

    /// <summary>(hHash, keySpec, description, flags, pbSignature, pdwSigLen)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptSignHash(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (CryptoProviderStandIn.TrialEnded()) return Fail(LicenceExpired);
            var hash = Get<HashState>(a0);
            if (hash == null) return Fail(NteBadHash);
            if (hash.Provider.Key == null) return Fail(NteNoKey);
            var key = (ECPrivateKeyParameters)hash.Provider.Key.Private;
            var size = (key.Parameters.N.BitLength + 7) / 8 * 2;
            if (a4 == 0)
            {
                *(int*)a5 = size;
                return 1;
            }

            return Output(SignHashValue(key, HashValue(hash)), a4, (int*)a5);
        });

    /// <summary>(hHash, pbSignature, dwSigLen, hPubKey, description, flags)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptVerifySignature(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var hash = Get<HashState>(a0);
            var key = Get<KeyState>(a3);
            if (hash == null || key == null) return Fail(NteBadUid);
            return VerifyHashValue((ECPublicKeyParameters)key.Public, HashValue(hash), Bytes(a1, (int)a2))
                ? 1
                : Fail(NteBadSignature);
        });

    /// <summary>
    /// (hProv, encoding, pInfo, phKey): a public key from a native CERT_PUBLIC_KEY_INFO. As the provider,
    /// it refuses an encoding type without X509_ASN_ENCODING (E_INVALIDARG).
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptImportPublicKeyInfo(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (((int)a1 & 0xFFFF) != 1) return Fail(EInvalidArg);
            var info = Marshal.PtrToStructure<CERT_PUBLIC_KEY_INFO>(a2);
            var parameters = Bytes(info.Algorithm.Parameters.pbData, info.Algorithm.Parameters.cbData);
            var algorithm = parameters.Length > 0
                ? new AlgorithmIdentifier(new DerObjectIdentifier(info.Algorithm.pszObjId), Asn1Object.FromByteArray(parameters))
                : new AlgorithmIdentifier(new DerObjectIdentifier(info.Algorithm.pszObjId));
            var spki = new SubjectPublicKeyInfo(algorithm, Bytes(info.PublicKey.pbData, info.PublicKey.cbData));
            *(nint*)a3 = Add(new KeyState { Public = PublicKeyOf(spki) });
            return 1;
        });

    /// <summary>
    /// The key of a SubjectPublicKeyInfo. A GOST R 34.10-2012 key may name its curve alone (a one-element
    /// parameter sequence, as OpenSSL writes a tc26 key); its digest then follows from the key's size.
    /// </summary>
    internal static AsymmetricKeyParameter PublicKeyOf(SubjectPublicKeyInfo spki)
    {
        var oid = spki.Algorithm.Algorithm;
        if (oid.Id.StartsWith("1.2.643.7.1.1.1.") && spki.Algorithm.Parameters is Asn1Sequence { Count: 1 } parameters)
            spki = new SubjectPublicKeyInfo(new AlgorithmIdentifier(oid, new DerSequence(parameters[0],
                new DerObjectIdentifier(oid.Id == "1.2.643.7.1.1.1.2" ? "1.2.643.7.1.1.2.3" : "1.2.643.7.1.1.2.2"))), spki.PublicKey.GetBytes());
        return PublicKeyFactory.CreateKey(spki);
    }

    /// <summary>(hProv, keySpec, phUserKey)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptGetUserKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if (provider?.Key == null) return Fail(NteNoKey);
            *(nint*)a2 = Add(new KeyState { Public = provider.Key.Public, Private = provider.Key.Private, Container = provider.Container, Owner = provider });
            return 1;
        });

    [UnmanagedCallersOnly]
    private static nint CryptDestroyKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        a0 == 0 ? 1 : Remove(a0);

    // ---- certificates and stores -----------------------------------------------------------------

    private static nint Alloc(CertContext context, byte[] data)
    {
        var p = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
        Marshal.Copy(data, 0, p, data.Length);
        context.Blocks.Add(p);
        return p;
    }

    private static ComFileTime FileTime(DateTime time)
    {
        var value = time.ToFileTimeUtc();
        return new ComFileTime { dwLowDateTime = (int)(value & 0xFFFFFFFF), dwHighDateTime = (int)(value >> 32) };
    }

    /// <summary>A native certificate context (one reference) for the encoded certificate.</summary>
    private static nint CreateContext(byte[] raw)
    {
        var certificate = new X509CertificateParser().ReadCertificate(raw);
        var context = new CertContext { Raw = raw, Certificate = certificate, References = 1 };
        var spki = certificate.CertificateStructure.SubjectPublicKeyInfo;
        // The blob holds the INTEGER contents (with its sign byte), least significant byte first.
        var serial = certificate.SerialNumber.ToByteArray();
        Array.Reverse(serial);
        var algParams = spki.Algorithm.Parameters?.GetDerEncoded() ?? Array.Empty<byte>();
        var publicKey = spki.PublicKey.GetBytes();
        var issuer = certificate.IssuerDN.GetDerEncoded();
        var subject = certificate.SubjectDN.GetDerEncoded();
        var info = new CERT_INFO
        {
            dwVersion = certificate.Version - 1,
            SerialNumber = new CRYPTOAPI_BLOB { cbData = serial.Length, pbData = Alloc(context, serial) },
            SignatureAlgorithm = new CRYPT_ALGORITHM_IDENTIFIER(certificate.SigAlgOid),
            Issuer = new CRYPTOAPI_BLOB { cbData = issuer.Length, pbData = Alloc(context, issuer) },
            NotBefore = FileTime(certificate.NotBefore),
            NotAfter = FileTime(certificate.NotAfter),
            Subject = new CRYPTOAPI_BLOB { cbData = subject.Length, pbData = Alloc(context, subject) },
            SubjectPublicKeyInfo = new CERT_PUBLIC_KEY_INFO
            {
                Algorithm = new CRYPT_ALGORITHM_IDENTIFIER(spki.Algorithm.Algorithm.Id)
                {
                    Parameters = new CRYPTOAPI_BLOB { cbData = algParams.Length, pbData = Alloc(context, algParams) }
                },
                PublicKey = new CRYPT_BIT_BLOB { cbData = publicKey.Length, pbData = Alloc(context, publicKey) }
            }
        };
        context.Info = Marshal.AllocHGlobal(Marshal.SizeOf<CERT_INFO>());
        Marshal.StructureToPtr(info, context.Info, false);
        var cert = new CERT_CONTEXT
        {
            dwCertEncodingType = 0x10001,
            pbCertEncoded = Alloc(context, raw),
            cbCertEncoded = raw.Length,
            pCertInfo = context.Info
        };
        context.Pointer = Marshal.AllocHGlobal(Marshal.SizeOf<CERT_CONTEXT>());
        Marshal.StructureToPtr(cert, context.Pointer, false);
        lock (Sync) Contexts[context.Pointer] = context;
        return context.Pointer;
    }

    private static CertContext Context(nint pointer)
    {
        lock (Sync) return Contexts.TryGetValue(pointer, out var context) ? context : null;
    }

    private static void Release(nint pointer)
    {
        CertContext context;
        lock (Sync)
        {
            if (!Contexts.TryGetValue(pointer, out context) || --context.References > 0) return;
            Contexts.Remove(pointer);
        }

        Marshal.DestroyStructure<CERT_INFO>(context.Info);
        Marshal.FreeHGlobal(context.Info);
        Marshal.FreeHGlobal(context.Pointer);
        context.Blocks.ForEach(Marshal.FreeHGlobal);
    }

    private static nint AddRef(nint pointer)
    {
        lock (Sync)
        {
            if (!Contexts.TryGetValue(pointer, out var context)) return Fail(CryptENotFound);
            context.References++;
            return pointer;
        }
    }

    private static nint OpenStore(long flags, string name) => OpenStore(KeyStorage.StoreDirectory(flags, name));

    private static nint OpenStore(string dir)
    {
        var store = new Store { Dir = dir };
        foreach (var file in Directory.EnumerateFiles(store.Dir, "*.cer").OrderBy(f => f))
            store.Contexts.Add(CreateContext(File.ReadAllBytes(file)));
        return Add(store);
    }

    /// <summary>(provider, encoding, hProv, flags, pvPara): system stores (provider 10) by name.</summary>
    [UnmanagedCallersOnly]
    private static nint CertOpenStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if ((int)a0 == 1) return OpenMessageStore(a4);
            if ((int)a0 != 10 || a4 == 0) return Fail(NteBadType);
            return OpenStore((uint)a3, WideAt(a4));
        });

    /// <summary>(hProv, name): the current user's store of that name.</summary>
    [UnmanagedCallersOnly]
    private static nint CertOpenSystemStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() => OpenStore(0x10000, Ansi(a1)));

    [UnmanagedCallersOnly]
    private static nint CertCloseStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var store = Get<Store>(a0);
            if (store == null) return 1;
            store.Contexts.ForEach(Release);
            return Remove(a0);
        });

    /// <summary>(hStore, pPrev): the next certificate; the previous one is released.</summary>
    [UnmanagedCallersOnly]
    private static nint CertEnumCertificatesInStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var store = Get<Store>(a0);
            if (store == null) return Fail(NteBadUid);
            var index = a1 == 0 ? 0 : store.Contexts.IndexOf(a1) + 1;
            if (a1 != 0) Release(a1);
            if (index >= store.Contexts.Count) return Fail(CryptENotFound);
            return AddRef(store.Contexts[index]);
        });

    /// <summary>(hStore, encoding, findFlags, findType, pvFindPara, pPrev): by SHA-1 thumbprint or subject text.</summary>
    [UnmanagedCallersOnly]
    private static nint CertFindCertificateInStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var store = Get<Store>(a0);
            if (store == null) return Fail(NteBadUid);
            var start = a5 == 0 ? 0 : store.Contexts.IndexOf(a5) + 1;
            if (a5 != 0) Release(a5);
            Func<CertContext, bool> match = (int)a3 switch
            {
                0 => _ => true,
                0x10000 => c =>
                {
                    var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(a4);
                    return System.Security.Cryptography.SHA1.HashData(c.Raw).AsSpan().SequenceEqual(Bytes(blob.pbData, blob.cbData));
                },
                0x80007 => c => c.Certificate.SubjectDN.ToString().Contains(Marshal.PtrToStringUni(a4) ?? ""),
                _ => null
            };
            if (match == null) return Fail(NteBadType);
            for (var i = start; i < store.Contexts.Count; i++)
                if (match(Context(store.Contexts[i])))
                    return AddRef(store.Contexts[i]);
            return Fail(CryptENotFound);
        });

    [UnmanagedCallersOnly]
    private static nint CertDuplicateCertificateContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() => AddRef(a0));

    [UnmanagedCallersOnly]
    private static nint CertFreeCertificateContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (a0 != 0) Release(a0);
            return 1;
        });

    /// <summary>(encoding, pbCertEncoded, cbCertEncoded)</summary>
    [UnmanagedCallersOnly]
    private static nint CertCreateCertificateContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() => CreateContext(Bytes(a1, (int)a2)));

    /// <summary>(hStore, pCertContext, disposition, ppStoreContext): writes the certificate into the store.</summary>
    [UnmanagedCallersOnly]
    private static nint CertAddCertificateContextToStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var store = Get<Store>(a0);
            var context = Context(a1);
            if (store == null || context == null) return Fail(NteBadUid);
            KeyStorage.AddCertificate(store.Dir, context.Raw, context.Container ?? KeyStorage.FindContainer(context.Raw));
            return 1;
        });

    /// <summary>(pCertContext, propId, flags, pvData): binds the key container of a CRYPT_KEY_PROV_INFO (property 2).</summary>
    [UnmanagedCallersOnly]
    private static nint CertSetCertificateContextProperty(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var context = Context(a0);
            if (context == null) return Fail(NteBadUid);
            if ((int)a1 != 2) return Fail(NteBadType);
            var info = Marshal.PtrToStructure<CRYPT_KEY_PROV_INFO>(a3);
            context.Container = ContainerName(Marshal.PtrToStringUni(info.pwszContainerName));
            return 1;
        });

    /// <summary>(encoding, pPublicKey1, pPublicKey2): the same key algorithm and key.</summary>
    [UnmanagedCallersOnly]
    private static nint CertComparePublicKeyInfo(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var first = Marshal.PtrToStructure<CERT_PUBLIC_KEY_INFO>(a1);
            var second = Marshal.PtrToStructure<CERT_PUBLIC_KEY_INFO>(a2);
            _lastError = 0;
            return first.Algorithm.pszObjId == second.Algorithm.pszObjId &&
                   Bytes(first.PublicKey.pbData, first.PublicKey.cbData).AsSpan()
                       .SequenceEqual(Bytes(second.PublicKey.pbData, second.PublicKey.cbData)) ? 1 : 0;
        });

    /// <summary>(pCertContext, propId, pvData, pcbData): property 2 is the key container (CRYPT_KEY_PROV_INFO).</summary>
    [UnmanagedCallersOnly]
    private static nint CertGetCertificateContextProperty(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var context = Context(a0);
            if (context == null) return Fail(NteBadUid);
            var container = (int)a1 == 2 ? context.Container ?? KeyStorage.FindContainer(context.Raw) : null;
            if (container == null) return Fail(CryptENotFound);
            var header = Marshal.SizeOf<CRYPT_KEY_PROV_INFO>();
            var wide = OperatingSystem.IsWindows() ? Encoding.Unicode : Encoding.UTF32;
            var name = wide.GetBytes(container + "\0");
            var provider = wide.GetBytes("Stand-in GOST R 34.10-2012 provider\0");
            var size = header + name.Length + provider.Length;
            if (a2 == 0 || *(int*)a3 < size)
            {
                *(int*)a3 = size;
                return a2 == 0 ? 1 : Fail(ErrorMoreData);
            }

            Marshal.Copy(name, 0, a2 + header, name.Length);
            Marshal.Copy(provider, 0, a2 + header + name.Length, provider.Length);
            Marshal.StructureToPtr(new CRYPT_KEY_PROV_INFO
            {
                pwszContainerName = a2 + header,
                pwszProvName = a2 + header + name.Length,
                dwProvType = 80,
                dwKeySpec = 1
            }, a2, false);
            *(int*)a3 = size;
            return 1;
        });

    /// <summary>(pCert, flags, reserved, phProv, pdwKeySpec, pfCallerFree, PIN callback, context)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptAcquireCertificatePrivateKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var context = Context(a0);
            if (context == null) return Fail(NteBadUid);
            var container = KeyStorage.FindContainer(context.Raw);
            var key = container == null ? null : KeyStorage.LoadContainer(container);
            if (key == null) return Fail(NteNoKey);
            *(nint*)a3 = Add(new Provider { Type = 80, Container = container, Key = key });
            if (a4 != 0) *(int*)a4 = 1;
            if (a5 != 0) *(int*)a5 = 0;
            return 1;
        });

    /// <summary>(pCert, type, flags, typePara, pszName, cchName): the common name, in code page 1251.</summary>
    [UnmanagedCallersOnly]
    private static nint CertGetNameString(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var context = Context(a0);
            if (context == null) return 1;
            var name = (a2 & 1) != 0 ? context.Certificate.IssuerDN : context.Certificate.SubjectDN;
            var cn = name.GetValueList(X509Name.CN).Cast<string>().FirstOrDefault() ?? name.ToString();
            var bytes = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1251)!.GetBytes(cn + "\0");
            if (a4 != 0) Marshal.Copy(bytes, 0, a4, Math.Min(bytes.Length, (int)a5));
            return bytes.Length;
        });

    /// <summary>(encoding, pName blob, strType, psz, cch): the name as "OID=value" text.</summary>
    [UnmanagedCallersOnly]
    private static nint CertNameToStr(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(a1);
            var name = X509Name.GetInstance(Asn1Object.FromByteArray(Bytes(blob.pbData, blob.cbData)));
            var text = string.Join(", ", name.GetOidList().Cast<DerObjectIdentifier>()
                .Zip(name.GetValueList().Cast<string>(), (oid, value) => oid.Id + "=" + value));
            var bytes = Encoding.UTF8.GetBytes(text + "\0");
            if (a3 != 0) Marshal.Copy(bytes, 0, a3, Math.Min(bytes.Length, (int)a4));
            return bytes.Length;
        });

    /// <summary>(encoding, pCertInfo, pbKeyUsage, cbKeyUsage): first byte of the key usage extension.</summary>
    [UnmanagedCallersOnly]
    private static nint CertGetIntendedKeyUsage(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            CertContext context;
            lock (Sync) context = Contexts.Values.FirstOrDefault(c => c.Info == a1);
            var usage = context?.Certificate.GetKeyUsage();
            if (usage == null) return 0;
            byte value = 0;
            for (var i = 0; i < 8 && i < usage.Length; i++)
                if (usage[i]) value |= (byte)(0x80 >> i);
            *(byte*)a2 = value;
            return 1;
        });

    /// <summary>
    /// (pCertContext, flags, pUsage, pcbUsage): the extended key usages of the certificate's extension as a
    /// CERT_ENHKEY_USAGE, its array of pointers and their ANSI OIDs in the caller's buffer; none when it has none.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CertGetEnhancedKeyUsage(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var context = Context(a0);
            if (context == null) return Fail(NteBadUid);
            var oids = (context.Certificate.GetExtendedKeyUsage() ?? []).Select(q => Encoding.ASCII.GetBytes(q.Id + "\0")).ToArray();
            var header = Marshal.SizeOf<CERT_ENHKEY_USAGE>();
            var data = new byte[header + oids.Length * IntPtr.Size + oids.Sum(q => q.Length)];
            if (a2 != 0 && *(int*)a3 >= data.Length)
            {
                BitConverter.GetBytes(oids.Length).CopyTo(data, 0);
                BitConverter.GetBytes((long)(a2 + header)).CopyTo(data, IntPtr.Size);
                var offset = header + oids.Length * IntPtr.Size;
                for (var i = 0; i < oids.Length; offset += oids[i].Length, i++)
                {
                    BitConverter.GetBytes((long)(a2 + offset)).CopyTo(data, header + i * IntPtr.Size);
                    oids[i].CopyTo(data, offset);
                }
            }

            return Output(data, a2, (int*)a3);
        });

    /// <summary>
    /// (encoding, structType, pbEncoded, cbEncoded, flags, pvStructInfo, pcbStructInfo): the private key usage
    /// period ({E36FC6F5-…}) as CPCERT_PRIVATEKEY_USAGE_PERIOD, pointers to the FILETIMEs that follow it.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptDecodeObject(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (a1 <= 0xFFFF || Ansi(a1) != "{E36FC6F5-4880-4CB7-BA51-1FCD92CA1453}") return Fail(NteBadType);
            var period = PrivateKeyUsagePeriod.GetInstance(Asn1Object.FromByteArray(Bytes(a2, (int)a3)));
            var times = new[] { period.NotBefore, period.NotAfter };
            var data = new byte[2 * IntPtr.Size + 2 * 8];
            for (var i = 0; i < 2; i++)
            {
                if (times[i] == null) continue;
                if (a5 != 0) BitConverter.GetBytes((long)(a5 + 2 * IntPtr.Size + i * 8)).CopyTo(data, i * IntPtr.Size);
                BitConverter.GetBytes(times[i].ToDateTime().ToFileTimeUtc()).CopyTo(data, 2 * IntPtr.Size + i * 8);
            }

            return Output(data, a5, (int*)a6);
        });

    // ---- registration ----------------------------------------------------------------------------

    private static (string, nint) E(string name,
        delegate* unmanaged<nint, nint, nint, nint, nint, nint, nint, nint, nint, nint, nint, nint, nint> function) =>
        (name, (nint)function);

    internal static IEnumerable<(string Name, nint Function)> Table() => new[]
    {
        E("Tx_CryptoInitialized", &Tx_CryptoInitialized),
        E("Tx_InitializeCrypto", &Tx_InitializeCrypto),
        E("Tx_DeinitializeCrypto", &Tx_DeinitializeCrypto),
        E("Tx_GetLastError", &Tx_GetLastError),
        E("CryptAcquireContext", &CryptAcquireContext),
        E("CryptReleaseContext", &CryptReleaseContext),
        E("CryptContextAddRef", &CryptContextAddRef),
        E("CryptGetProvParam", &CryptGetProvParam),
        E("CryptSetProvParam", &CryptSetProvParam),
        E("CryptCreateHash", &CryptCreateHash),
        E("CryptHashData", &CryptHashData),
        E("CryptGetHashParam", &CryptGetHashParam),
        E("CryptSetHashParam", &CryptSetHashParam),
        E("CryptDestroyHash", &CryptDestroyHash),
        E("CryptSignHash", &CryptSignHash),
        E("CryptVerifySignature", &CryptVerifySignature),
        E("CryptImportPublicKeyInfo", &CryptImportPublicKeyInfo),
        E("CryptGetUserKey", &CryptGetUserKey),
        E("CryptDestroyKey", &CryptDestroyKey),
        E("CertOpenStore", &CertOpenStore),
        E("CertOpenSystemStore", &CertOpenSystemStore),
        E("CertCloseStore", &CertCloseStore),
        E("CertEnumCertificatesInStore", &CertEnumCertificatesInStore),
        E("CertFindCertificateInStore", &CertFindCertificateInStore),
        E("CertDuplicateCertificateContext", &CertDuplicateCertificateContext),
        E("CertFreeCertificateContext", &CertFreeCertificateContext),
        E("CertCreateCertificateContext", &CertCreateCertificateContext),
        E("CertAddCertificateContextToStore", &CertAddCertificateContextToStore),
        E("CertGetCertificateContextProperty", &CertGetCertificateContextProperty),
        E("CryptAcquireCertificatePrivateKey", &CryptAcquireCertificatePrivateKey),
        E("CertGetNameString", &CertGetNameString),
        E("CertNameToStr", &CertNameToStr),
        E("CertGetIntendedKeyUsage", &CertGetIntendedKeyUsage),
        E("CertGetEnhancedKeyUsage", &CertGetEnhancedKeyUsage),
        E("CryptDecodeObject", &CryptDecodeObject),
        E("CryptMsgOpenToEncode", &CryptMsgOpenToEncode),
        E("CryptMsgOpenToDecode", &CryptMsgOpenToDecode),
        E("CryptMsgUpdate", &CryptMsgUpdate),
        E("CryptMsgGetParam", &CryptMsgGetParam),
        E("CryptMsgControl", &CryptMsgControl),
        E("CryptMsgClose", &CryptMsgClose),
        E("CertGetSubjectCertificateFromStore", &CertGetSubjectCertificateFromStore),
        E("CryptEncodeObject", &CryptEncodeObject),
        E("CryptGenKey", &CryptGenKey),
        E("CryptExportPublicKeyInfo", &CryptExportPublicKeyInfo),
        E("CryptSignAndEncodeCertificate", &CryptSignAndEncodeCertificate),
        E("CryptExportKey", &CryptExportKey),
        E("CryptImportKey", &CryptImportKey),
        E("CryptSetKeyParam", &CryptSetKeyParam),
        E("CryptGetKeyParam", &CryptGetKeyParam),
        E("CryptEncrypt", &CryptEncrypt),
        E("CryptDecrypt", &CryptDecrypt),
        E("CertAlgIdToOID", &CertAlgIdToOID),
        E("CertGetCertificateChain", &CertGetCertificateChain),
        E("CertFreeCertificateChain", &CertFreeCertificateChain),
        E("CryptQueryObject", &CryptQueryObject),
        E("CertFreeCRLContext", &CertFreeCRLContext),
        E("CertFindExtension", &CertFindExtension),
        E("GetTokenStorages", &GetTokenStorages),
        E("GetFirstTokenCertificate", &GetFirstTokenCertificate),
        E("TokenAcquireContext", &TokenAcquireContext),
        E("TokenFindKeyById", &TokenFindKeyById),
        E("TokenGenerateKeyPair", &TokenGenerateKeyPair),
        E("TokenCreateCSR", &TokenCreateCSR),
        E("CryptEncryptMessage", &CryptEncryptMessage),
        E("CertSetCertificateContextProperty", &CertSetCertificateContextProperty),
        E("CertComparePublicKeyInfo", &CertComparePublicKeyInfo),
        E("OpenSingleTokenStore", &OpenSingleTokenStore),
        E("TokenInstallCertificate", &TokenInstallCertificate),
        E("TokenDeleteObjectsExceptForOne", &TokenDeleteObjectsExceptForOne),
    };

    private static readonly Dictionary<int, nint> AlgOids = new();

    /// <summary>(algId): the OID of a key algorithm as a static ANSI string, or null.</summary>
    [UnmanagedCallersOnly]
    private static nint CertAlgIdToOID(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var oid = (int)a0 switch
            {
                0x2E49 or 0xAA46 or 0xAA47 => "1.2.643.7.1.1.1.1",
                0x2E3D or 0xAA42 or 0xAA43 => "1.2.643.7.1.1.1.2",
                0x2E23 or 0xAA24 or 0xAA25 => "1.2.643.2.2.19",
                _ => null
            };
            if (oid == null) return Fail(NteBadAlgId);
            lock (Sync)
            {
                if (!AlgOids.TryGetValue((int)a0, out var p)) AlgOids[(int)a0] = p = Marshal.StringToHGlobalAnsi(oid);
                return p;
            }
        });
}
