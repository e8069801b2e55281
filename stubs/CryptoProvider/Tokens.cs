// Stand-in for the native crypto provider: its token calls, over one stand-in token in slot 0. The token
// is initialized on first use: a GOST R 34.10-2012 key pair is made in its container and a self-signed
// certificate for it is kept on the token (token/ in the home directory), not in a certificate store.
// Keys generated on the token are marked there too; its certificate requests take the OpenSSL-style
// name, value and extension strings that the library passes (ASN1:..., DER:hex, keyUsage lists).
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.X509;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const ulong TokenSlot = 0;
    private const uint TokenType = 1;
    private const string TokenName = "Stand-in token";
    private const string TokenSerial = "5741ND1N";
    private const string TokenContainer = "standin-token-signer";

    /// <summary>The certificates on the token, made with the token's key on first use.</summary>
    private static string[] TokenCertificates()
    {
        lock (Sync)
        {
            var dir = Path.Combine(CryptoProviderStandIn.Home, "token");
            Directory.CreateDirectory(dir);
            if (!Directory.EnumerateFiles(dir, "*.cer").Any())
            {
                var key = KeyStorage.CreateContainer(TokenContainer);
                var certificate = KeyStorage.IssueSelfSigned(key, "CN=Stand-in token holder,O=Stand-in", 1);
                KeyStorage.AddCertificate(dir, certificate.GetEncoded(), TokenContainer);
            }

            return Directory.GetFiles(dir, "*.cer").Order().ToArray();
        }
    }

    /// <summary>
    /// (pvStorages, pcbData): the token storages as a Storages header, its StorageInfo array and their UTF-8
    /// strings, all in the caller's buffer (a null buffer asks the size).
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint GetTokenStorages(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            TokenCertificates();
            var strings = new[] { TokenName, TokenName, TokenSerial, "1.0" }.Select(s => Encoding.UTF8.GetBytes(s + "\0")).ToArray();
            var header = Marshal.SizeOf<Storages>();
            var entry = Marshal.SizeOf<StorageInfo>();
            var size = header + entry + strings.Sum(s => s.Length);
            var length = (int*)a1;
            if (a0 == 0 || *length < size)
            {
                *length = size;
                return a0 == 0 ? 1 : Fail(ErrorMoreData);
            }

            var free = a0 + header + entry;
            var pointers = new nint[strings.Length];
            for (var i = 0; i < strings.Length; i++)
            {
                Marshal.Copy(strings[i], 0, free, strings[i].Length);
                pointers[i] = free;
                free += strings[i].Length;
            }

            Marshal.StructureToPtr(new Storages { Count = 1, StorageInfo = a0 + header }, a0, false);
            Marshal.StructureToPtr(new StorageInfo
            {
                TokenInfo = new TokenInfo { SlotId = TokenSlot, TokenType = TokenType },
                FormatType = IxdeTro.Interface.Data.InternalAbstract.TokenFormatType.Pkcs11,
                TokenName = pointers[0],
                TokenLabel = pointers[1],
                SerialNumber = pointers[2],
                TokenVersion = pointers[3]
            }, a0 + header, false);
            *length = size;
            return 1;
        });

    /// <summary>(pTokenInfo): a certificate context of the first certificate on the token in that slot.</summary>
    [UnmanagedCallersOnly]
    private static nint GetFirstTokenCertificate(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var token = Marshal.PtrToStructure<TokenInfo>(a0);
            if (token.SlotId != TokenSlot) return Fail(CryptENotFound);
            var certificates = TokenCertificates();
            return certificates.Length == 0 ? Fail(CryptENotFound) : CreateContext(File.ReadAllBytes(certificates[0]));
        });

    private static string TokenKeyMark(string id) =>
        Path.Combine(CryptoProviderStandIn.Home, "token", string.Concat(id.Split(Path.GetInvalidFileNameChars())) + ".key");

    /// <summary>Whether the key container lives on the token.</summary>
    private static bool IsTokenKey(string id) => id == TokenContainer || File.Exists(TokenKeyMark(id));

    /// <summary>(phProv, pTokenInfo, pinCallback, context): a provider context on the token in that slot.</summary>
    [UnmanagedCallersOnly]
    private static nint TokenAcquireContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (Marshal.PtrToStructure<TokenInfo>(a1).SlotId != TokenSlot) return Fail(NteBadKeyset);
            TokenCertificates();
            if (!TokenLogin(a2, a3)) return 0;
            *(nint*)a0 = Add(new Provider { Type = 80, Reader = TokenName });
            return 1;
        });

    private const int ScardWCancelledByUser = unchecked((int)0x8010006E);
    private const int ScardWChvBlocked = unchecked((int)0x8010006C);
    private const uint PinTries = 10;

    /// <summary>
    /// Logs in to the token with the user PIN (CryptoProviderStandIn.TokenPin) asked through the library's
    /// PIN callback (pCallback, context): a wrong PIN is asked again with the tries left, a refused prompt
    /// fails with SCARD_W_CANCELLED_BY_USER and the last wrong try with SCARD_W_CHV_BLOCKED.
    /// </summary>
    private static bool TokenLogin(nint callback, nint context)
    {
        if (CryptoProviderStandIn.TokenPin == null) return true;
        if (callback == 0) return Refuse(ScardWCancelledByUser);
        var ask = (delegate* unmanaged[Cdecl]<nint, nint, byte*, int>)callback;
        var parameters = Marshal.AllocHGlobal(Marshal.SizeOf<CryptoNativeDelegate.PinRequestParams>());
        var pin = new byte[256];
        try
        {
            for (var left = PinTries; left > 0; left--)
            {
                Marshal.StructureToPtr(new CryptoNativeDelegate.PinRequestParams
                {
                    nTokenType = CryptoNativeDelegate.TokenType.RuToken, bWrongLastInput = left < PinTries,
                    nMaxPinLen = 32, nInputTryLeft = left, nMaxTryCount = PinTries
                }, parameters, false);
                Array.Clear(pin);
                int given;
                fixed (byte* p = pin) given = ask(context, parameters, p);
                if (given == 0) return Refuse(ScardWCancelledByUser);
                if (Encoding.ASCII.GetString(pin, 0, Array.IndexOf(pin, (byte)0)) == CryptoProviderStandIn.TokenPin) return true;
            }

            return Refuse(ScardWChvBlocked);
        }
        finally
        {
            Marshal.FreeHGlobal(parameters);
        }

        static bool Refuse(int error) => Fail(error) != 0;
    }

    /// <summary>(hProv, keyId, phKey or null): whether the token holds a key with that id (and its handle).</summary>
    [UnmanagedCallersOnly]
    private static nint TokenFindKeyById(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var id = Ansi(a1);
            var pair = IsTokenKey(id) ? KeyStorage.LoadContainer(id) : null;
            if (pair == null) return Fail(NteBadKeyset);
            if (a2 != 0) *(nint*)a2 = Add(new KeyState { Public = pair.Public, Private = pair.Private, Container = id });
            return 1;
        });

    /// <summary>(hProv, algId, keyId, phKey): a new GOST R 34.10-2012 (256) key pair on the token.</summary>
    [UnmanagedCallersOnly]
    private static nint TokenGenerateKeyPair(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var id = Ansi(a2);
            if (Get<Provider>(a0)?.Reader != TokenName) return Fail(NteBadUid);
            if ((int)a1 != 0xAA47) return Fail(NteBadAlgId);
            if (IsTokenKey(id)) return Fail(NteExists);
            var pair = KeyStorage.CreateContainer(id);
            File.WriteAllText(TokenKeyMark(id), id);
            *(nint*)a3 = Add(new KeyState { Public = pair.Public, Private = pair.Private, Container = id });
            return 1;
        });

    /// <summary>(pTokenInfo): a store of the certificates on the token in that slot.</summary>
    [UnmanagedCallersOnly]
    private static nint OpenSingleTokenStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (Marshal.PtrToStructure<TokenInfo>(a0).SlotId != TokenSlot) return Fail(CryptENotFound);
            TokenCertificates();
            return OpenStore(Path.Combine(CryptoProviderStandIn.Home, "token"));
        });

    /// <summary>(hProv, keyId, pCertContext): writes the certificate onto the token with the id of its key.</summary>
    [UnmanagedCallersOnly]
    private static nint TokenInstallCertificate(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var id = Ansi(a1);
            var context = Context(a2);
            if (Get<Provider>(a0)?.Reader != TokenName || context == null) return Fail(NteBadUid);
            var pair = IsTokenKey(id) ? KeyStorage.LoadContainer(id) : null;
            if (pair == null) return Fail(NteBadKeyset);
            if (!SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).PublicKey.Equals(context.Certificate.CertificateStructure.SubjectPublicKeyInfo.PublicKey))
                return Fail(NteBadKeyset);
            KeyStorage.AddCertificate(Path.Combine(CryptoProviderStandIn.Home, "token"), context.Raw, id);
            return 1;
        });

    /// <summary>(hProv, keyId): removes every key and certificate on the token but those with that id.</summary>
    [UnmanagedCallersOnly]
    private static nint TokenDeleteObjectsExceptForOne(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var id = Ansi(a1);
            if (Get<Provider>(a0)?.Reader != TokenName) return Fail(NteBadUid);
            if (!IsTokenKey(id)) return Fail(NteBadKeyset);
            var dir = Path.Combine(CryptoProviderStandIn.Home, "token");
            foreach (var link in Directory.GetFiles(dir, "*.container").Where(f => File.ReadAllText(f).Trim() != id))
            {
                File.Delete(Path.ChangeExtension(link, ".cer"));
                File.Delete(link);
            }

            foreach (var other in KeyStorage.Containers().Where(c => c != id && IsTokenKey(c)))
            {
                KeyStorage.DeleteContainer(other);
                File.Delete(TokenKeyMark(other));
            }

            return 1;
        });

    /// <summary>
    /// (hKey, names, nameCount, attributes, attributeCount, extensions, extensionCount, ppRequest, pcbRequest):
    /// a PKCS#10 request signed with the token key. Names and extensions are arrays of UTF-8 strings,
    /// name/value in turn; a value may name its string type (NUMERICSTRING:, IA5STRING:, PRINTABLESTRING:).
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint TokenCreateCSR(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (CryptoProviderStandIn.TrialEnded()) return Fail(LicenceExpired);
            var key = Get<KeyState>(a0);
            if (key?.Private == null) return Fail(NteNoKey);
            string At(nint array, int i) => Marshal.PtrToStringUTF8(((nint*)array)[i]);
            var rdns = new Asn1EncodableVector();
            for (var i = 0; i + 1 < (int)a2; i += 2)
                rdns.Add(new DerSet((Asn1Encodable)new DerSequence(new DerObjectIdentifier(At(a1, i)), TypedString(At(a1, i + 1)))));
            var extensions = new X509ExtensionsGenerator();
            for (var i = 0; i + 1 < (int)a6; i += 2)
            {
                var value = At(a5, i + 1);
                var critical = value.StartsWith("critical,");
                if (critical) value = value["critical,".Length..];
                var (oid, der) = At(a5, i) switch
                {
                    "keyUsage" => (X509Extensions.KeyUsage, new KeyUsage(value.Split(',').Sum(u => KeyUsageBits[u.Trim()])).GetEncoded()),
                    "extendedKeyUsage" => (X509Extensions.ExtendedKeyUsage,
                        new DerSequence(value.Split(',').Select(u => (Asn1Encodable)new DerObjectIdentifier(u.Trim())).ToArray()).GetEncoded()),
                    var name => (new DerObjectIdentifier(name), ExtensionValue(value))
                };
                extensions.AddExtension(oid, critical, der);
            }

            var attributes = extensions.IsEmpty ? new DerSet()
                : new DerSet(new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new DerSet(extensions.Generate())));
            var csr = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(
                new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", key.Private),
                X509Name.GetInstance(new DerSequence(rdns)), key.Public, attributes).GetEncoded();
            var request = Marshal.AllocHGlobal(csr.Length);
            Marshal.Copy(csr, 0, request, csr.Length);
            *(nint*)a7 = request;
            *(int*)a8 = csr.Length;
            return 1;
        });

    private static readonly Dictionary<string, int> KeyUsageBits = new()
    {
        ["digitalSignature"] = KeyUsage.DigitalSignature, ["nonRepudiation"] = KeyUsage.NonRepudiation,
        ["keyEncipherment"] = KeyUsage.KeyEncipherment, ["dataEncipherment"] = KeyUsage.DataEncipherment,
        ["keyAgreement"] = KeyUsage.KeyAgreement, ["keyCertSign"] = KeyUsage.KeyCertSign, ["cRLSign"] = KeyUsage.CrlSign
    };

    private static Asn1Encodable TypedString(string value)
    {
        var colon = value.IndexOf(':');
        return (colon < 0 ? "" : value[..colon]) switch
        {
            "NUMERICSTRING" => new DerNumericString(value[(colon + 1)..]),
            "IA5STRING" => new DerIA5String(value[(colon + 1)..]),
            "PRINTABLESTRING" => new DerPrintableString(value[(colon + 1)..]),
            "UTF8STRING" => new DerUtf8String(value[(colon + 1)..]),
            _ => new DerUtf8String(value)
        };
    }

    /// <summary>An extension value: DER:hex, or ASN1:type:value with its [sections] on the following lines.</summary>
    private static byte[] ExtensionValue(string value)
    {
        if (value.StartsWith("DER:")) return Convert.FromHexString(value[4..].Replace(":", ""));
        if (!value.StartsWith("ASN1:")) throw new FormatException("Unknown extension value " + value);
        var lines = value.Split('\n');
        var sections = new Dictionary<string, List<string>>();
        List<string> current = null;
        foreach (var line in lines.Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0))
        {
            if (line.StartsWith('[')) sections[line.Trim('[', ']').Trim()] = current = new List<string>();
            else current?.Add(line[(line.IndexOf('=') + 1)..].Trim());
        }

        return Asn1Value(lines[0][5..], sections).ToAsn1Object().GetEncoded(Asn1Encodable.Der);
    }

    private static Asn1Encodable Asn1Value(string spec, Dictionary<string, List<string>> sections)
    {
        var colon = spec.IndexOf(':');
        var (type, value) = colon < 0 ? (spec, "") : (spec[..colon], spec[(colon + 1)..]);
        return type.ToUpperInvariant() switch
        {
            // FORMAT:UTF8 or FORMAT:ASCII: the text after the comma is taken as it stands.
            "FORMAT" => Asn1Value(value[(value.IndexOf(',') + 1)..], sections),
            "SEQUENCE" or "SEQ" => new DerSequence(sections[value].Select(f => Asn1Value(f, sections)).ToArray()),
            "SET" => new DerSet(sections[value].Select(f => Asn1Value(f, sections)).ToArray()),
            "OID" or "OBJECT" => new DerObjectIdentifier(value),
            "INTEGER" or "INT" => new DerInteger(new Org.BouncyCastle.Math.BigInteger(value)),
            "BOOLEAN" or "BOOL" => DerBoolean.GetInstance(value is "TRUE" or "true" or "Y" or "YES"),
            "UTF8STRING" or "UTF8" => new DerUtf8String(value),
            "PRINTABLESTRING" or "PRINTABLE" => new DerPrintableString(value),
            "IA5STRING" or "IA5" => new DerIA5String(value),
            "NUMERICSTRING" or "NUMERIC" => new DerNumericString(value),
            _ => throw new FormatException("Unknown ASN1 type " + type)
        };
    }
}
