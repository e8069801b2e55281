// Stand-in for the native crypto provider: key blobs and symmetric encryption. A PUBLICKEYBLOB is the
// blob header, the DER of the key parameters and the 64-byte key; importing it under an own private key
// gives the agreed key-encryption key. A SIMPLEBLOB carries a GOST 28147-89 session key wrapped under
// that key (with UKM and MAC). Data is encrypted with GOST 28147-89 in CFB (or CBC) mode.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const byte PublicKeyBlob = 6;
    private const byte SimpleBlob = 1;
    private const byte PrivateKeyBlob = 7;
    private const uint PublicKeyMagic = 0x3147414D;
    /// <summary>Gost28147-89-BlobParameters: SEQUENCE { encryptionParamSet }.</summary>
    private static readonly byte[] ParamSetDer = new DerSequence(new DerObjectIdentifier(ParamSetOid)).GetEncoded();

    private static byte[] ExportPublic(ECPublicKeyParameters key)
    {
        var spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key);
        var parameters = spki.Algorithm.Parameters.GetEncoded(Asn1Encodable.Der);
        var point = Asn1OctetString.GetInstance(Asn1Object.FromByteArray(spki.PublicKey.GetBytes())).GetOctets();
        var blob = new byte[16 + parameters.Length + point.Length];
        blob[0] = PublicKeyBlob;
        blob[1] = 0x20;
        BitConverter.GetBytes(spki.Algorithm.Algorithm.Id == "1.2.643.7.1.1.1.2" ? 0x2E3D : 0x2E49).CopyTo(blob, 4);
        BitConverter.GetBytes(PublicKeyMagic).CopyTo(blob, 8);
        BitConverter.GetBytes(point.Length * 8).CopyTo(blob, 12);
        parameters.CopyTo(blob, 16);
        point.CopyTo(blob, 16 + parameters.Length);
        return blob;
    }

    private static ECPublicKeyParameters ImportPublic(byte[] blob)
    {
        using var reader = new Asn1InputStream(blob.AsSpan(16).ToArray());
        var parameters = reader.ReadObject();
        var parametersLength = parameters.GetEncoded(Asn1Encodable.Der).Length;
        var point = blob.AsSpan(16 + parametersLength).ToArray();
        var spki = new SubjectPublicKeyInfo(
            new AlgorithmIdentifier(new DerObjectIdentifier(point.Length == 128 ? "1.2.643.7.1.1.1.2" : "1.2.643.7.1.1.1.1"), parameters),
            new DerOctetString(point).GetEncoded());
        return (ECPublicKeyParameters)PublicKeyFactory.CreateKey(spki);
    }

    private static byte[] WrapKey(byte[] kek, byte[] sessionKey)
    {
        var ukm = SecureRandom.GetNextBytes(Random, 8);
        var diversified = Digest("1.2.643.7.1.1.2.2", kek.Concat(ukm).ToArray());
        var blob = new byte[16 + 8 + 32 + 4 + ParamSetDer.Length];
        blob[0] = SimpleBlob;
        blob[1] = 0x20;
        BitConverter.GetBytes(0x661E).CopyTo(blob, 4);
        BitConverter.GetBytes(0x374A51FD).CopyTo(blob, 8);
        BitConverter.GetBytes(0x661E).CopyTo(blob, 12);
        ukm.CopyTo(blob, 16);
        Gost28147(true, diversified, sessionKey).CopyTo(blob, 24);
        Mac(diversified, sessionKey).CopyTo(blob, 56);
        ParamSetDer.CopyTo(blob, 60);
        return blob;
    }

    private static byte[] UnwrapKey(byte[] kek, byte[] blob)
    {
        var diversified = Digest("1.2.643.7.1.1.2.2", kek.Concat(blob.AsSpan(16, 8).ToArray()).ToArray());
        var sessionKey = Gost28147(false, diversified, blob.AsSpan(24, 32).ToArray());
        return Mac(diversified, sessionKey).AsSpan().SequenceEqual(blob.AsSpan(56, 4)) ? sessionKey : null;
    }

    /// <summary>
    /// A PRIVATEKEYBLOB: the blob header, UKM, the private value wrapped under the agreed key, its MAC and
    /// the DER of the key's curve OID.
    /// </summary>
    private static byte[] WrapPrivate(byte[] kek, ECPrivateKeyParameters key)
    {
        var size = (key.Parameters.N.BitLength + 7) / 8;
        var value = key.D.ToByteArrayUnsigned();
        var d = new byte[size];
        value.CopyTo(d, size - value.Length);
        var ukm = SecureRandom.GetNextBytes(Random, 8);
        var diversified = Digest("1.2.643.7.1.1.2.2", kek.Concat(ukm).ToArray());
        var curve = ((ECNamedDomainParameters)key.Parameters).Name.GetEncoded();
        var blob = new byte[16 + 8 + size + 4 + curve.Length];
        blob[0] = PrivateKeyBlob;
        blob[1] = 0x20;
        BitConverter.GetBytes(size > 32 ? 0xAA42 : 0xAA46).CopyTo(blob, 4);
        BitConverter.GetBytes(0x374A51FD).CopyTo(blob, 8);
        BitConverter.GetBytes(size * 8).CopyTo(blob, 12);
        ukm.CopyTo(blob, 16);
        Gost28147(true, diversified, d).CopyTo(blob, 24);
        Mac(diversified, d).CopyTo(blob, 24 + size);
        curve.CopyTo(blob, 28 + size);
        return blob;
    }

    /// <summary>The private key of a PRIVATEKEYBLOB, or null when the agreed key does not open it.</summary>
    private static ECPrivateKeyParameters UnwrapPrivate(byte[] kek, byte[] blob)
    {
        var size = BitConverter.ToInt32(blob, 12) / 8;
        var diversified = Digest("1.2.643.7.1.1.2.2", kek.Concat(blob.AsSpan(16, 8).ToArray()).ToArray());
        var d = Gost28147(false, diversified, blob.AsSpan(24, size).ToArray());
        if (!Mac(diversified, d).AsSpan().SequenceEqual(blob.AsSpan(24 + size, 4))) return null;
        var curve = DerObjectIdentifier.GetInstance(blob.AsSpan(28 + size).ToArray());
        return new ECPrivateKeyParameters("ECGOST3410", new Org.BouncyCastle.Math.BigInteger(1, d), KeyStorage.Parameters(curve.Id));
    }

    /// <summary>(hKey, hExpKey, blobType, flags, pbData, pdwDataLen)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptExportKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var key = Get<KeyState>(a0);
            if (key == null) return Fail(NteBadUid);
            switch ((int)a2)
            {
                case PublicKeyBlob:
                    if (key.Public is not ECPublicKeyParameters pub) return Fail(NteBadType);
                    return Output(ExportPublic(pub), a4, (int*)a5);
                case SimpleBlob:
                    var exchange = Get<KeyState>(a1);
                    if (key.Secret == null || exchange?.Secret == null) return Fail(NteBadType);
                    return Output(WrapKey(exchange.Secret, key.Secret), a4, (int*)a5);
                case PrivateKeyBlob:
                    // The private key leaves its container only wrapped, and only with the container's password.
                    var agreed = Get<KeyState>(a1);
                    if (key.Private is not ECPrivateKeyParameters priv || agreed?.Secret == null) return Fail(NteBadType);
                    if (key.Container != null && !KeyStorage.PasswordOpens(key.Container, key.Owner?.Pin)) return Fail(ScardWWrongChv);
                    return Output(WrapPrivate(agreed.Secret, priv), a4, (int*)a5);
                default:
                    return Fail(NteBadType);
            }
        });

    /// <summary>(hProv, pbData, dwDataLen, hPubKey, flags, phKey)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptImportKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var blob = Bytes(a1, (int)a2);
            var with = Get<KeyState>(a3);
            KeyState imported;
            if (blob[0] == PublicKeyBlob)
            {
                var pub = ImportPublic(blob);
                imported = with?.Private is ECPrivateKeyParameters own
                    ? new KeyState { Secret = AgreeKey(own, pub, Array.Empty<byte>()) }
                    : new KeyState { Public = pub };
            }
            else if (blob[0] == SimpleBlob)
            {
                if (with?.Secret == null) return Fail(NteNoKey);
                var sessionKey = UnwrapKey(with.Secret, blob);
                if (sessionKey == null) return Fail(NteBadKeyset);
                imported = new KeyState { Secret = sessionKey, Iv = new byte[8] };
            }
            else if (blob[0] == PrivateKeyBlob)
            {
                // The wrapped private key becomes the key of the context's (new) container.
                var provider = Get<Provider>(a0);
                if (with?.Secret == null || provider?.Container == null) return Fail(NteNoKey);
                var priv = UnwrapPrivate(with.Secret, blob);
                if (priv == null) return Fail(NteBadKeyset);
                KeyStorage.SaveContainer(provider.Container, priv, provider.Pin);
                provider.Key = KeyStorage.LoadContainer(provider.Container);
                imported = new KeyState { Public = provider.Key.Public, Private = priv, Container = provider.Container, Owner = provider };
            }
            else
            {
                return Fail(NteBadType);
            }

            *(nint*)a5 = Add(imported);
            return 1;
        });

    /// <summary>
    /// (hKey, param, pbData, flags): KP_IV (1), KP_PADDING (3), KP_MODE (4); KP_CERTIFICATE (26) of a user key
    /// writes the DER certificate into its container (containers/ in the home directory).
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptSetKeyParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var key = Get<KeyState>(a0);
            if (key?.Pregen == true)
            {
                // KP_DHOID names the curve; KP_X (no data) then makes the private value on it.
                if ((int)a1 == 106) key.CurveOid = Ansi(a2);
                else if ((int)a1 != 14) return Fail(NteBadType);
                else
                {
                    var pair = KeyStorage.CreateEphemeral(key.CurveOid);
                    (key.Public, key.Private, key.Pregen) = (pair.Public, pair.Private, false);
                }

                return 1;
            }

            if ((int)a1 == 26 && key?.Container != null)
            {
                if (!KeyStorage.PasswordOpens(key.Container, key.Owner?.Pin)) return Fail(ScardWWrongChv);
                // The length of the DER SEQUENCE from its header: short form, or 0x8n and n length bytes.
                var header = Bytes(a2, 6);
                var length = header[1] < 0x80 ? 2 + header[1]
                    : 2 + (header[1] & 0x7F) + header.Skip(2).Take(header[1] & 0x7F).Aggregate(0, (n, b) => (n << 8) | b);
                var dir = KeyStorage.ContainerDirectory(key.Container);
                foreach (var old in Directory.GetFiles(dir)) File.Delete(old);
                KeyStorage.AddCertificate(dir, Bytes(a2, length), key.Container);
                return 1;
            }

            if (key?.Secret == null) return Fail(NteBadUid);
            switch ((int)a1)
            {
                case 1: key.Iv = Bytes(a2, 8); break;
                case 3: break;
                case 4: key.Mode = *(int*)a2; break;
                case 7: break;
                default: return Fail(NteBadType);
            }

            key.Cipher = null;
            return 1;
        });

    /// <summary>(hKey, param, pbData, pdwDataLen, flags): KP_IV, KP_MODE, KP_ALGID, KP_BLOCKLEN; KP_DHOID of public keys.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptGetKeyParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var key = Get<KeyState>(a0);
            if ((int)a1 == 106 && key?.Public is ECPublicKeyParameters pub && pub.Parameters is ECNamedDomainParameters named)
                return Output(System.Text.Encoding.ASCII.GetBytes(named.Name.Id + "\0"), a2, (int*)a3);
            if ((int)a1 == 26 && key?.Container != null)
                return KeyStorage.CertificateOf(key.Container) is { } certificate ? Output(certificate, a2, (int*)a3) : Fail(CryptENotFound);
            if (key?.Secret == null) return Fail(NteBadUid);
            return (int)a1 switch
            {
                1 => Output(key.Iv, a2, (int*)a3),
                4 => Output(BitConverter.GetBytes(key.Mode), a2, (int*)a3),
                7 => Output(BitConverter.GetBytes(0x661E), a2, (int*)a3),
                8 => Output(BitConverter.GetBytes(64), a2, (int*)a3),
                _ => Fail(NteBadType)
            };
        });

    private static IBufferedCipher CipherOf(KeyState key, bool encrypt)
    {
        if (key.Cipher != null) return key.Cipher;
        IBufferedCipher cipher = key.Mode == 1
            ? new PaddedBufferedBlockCipher(new CbcBlockCipher(new Gost28147Engine()), new Pkcs7Padding())
            : new BufferedBlockCipher(new CfbBlockCipher(new Gost28147Engine(), 64));
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key.Secret), key.Iv));
        return key.Cipher = cipher;
    }

    /// <summary>Runs a block of data through the key's cipher in place; the final call finishes the stream.</summary>
    private static nint Crypt(nint hKey, bool encrypt, bool final, nint data, int* length, int capacity)
    {
        var key = Get<KeyState>(hKey);
        if (key?.Secret == null) return Fail(NteBadUid);
        var cipher = CipherOf(key, encrypt);
        var input = Bytes(data, *length);
        var output = final ? cipher.DoFinal(input) : cipher.ProcessBytes(input);
        output ??= Array.Empty<byte>();
        if (final) key.Cipher = null;
        if (output.Length > capacity)
        {
            *length = output.Length;
            return Fail(ErrorMoreData);
        }

        Marshal.Copy(output, 0, data, output.Length);
        *length = output.Length;
        return 1;
    }

    /// <summary>(hKey, hHash, final, flags, pbData, pdwDataLen, dwBufLen)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptEncrypt(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() => CryptoProviderStandIn.TrialEnded() ? Fail(LicenceExpired) : Crypt(a0, true, a2 != 0, a4, (int*)a5, (int)a6));

    /// <summary>(hKey, hHash, final, flags, pbData, pdwDataLen)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptDecrypt(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() => Crypt(a0, false, a2 != 0, a4, (int*)a5, *(int*)a5 + 16));
}
