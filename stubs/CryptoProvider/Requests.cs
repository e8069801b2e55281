// Stand-in for the native crypto provider: key generation in a new container and the DER encoders of
// the CryptoAPI structures a certificate request is built from (names, extensions, key usage, enhanced
// key usage, S/MIME capabilities, attributes, PKCS#10 request signed with the container's key).
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private static Encoding Wide => OperatingSystem.IsWindows() ? Encoding.Unicode : Encoding.UTF32;

    /// <summary>(hProv, algId, flags, phKey): a new key pair in the provider's new container.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptGenKey(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if ((int)a1 == 0x661E)
            {
                *(nint*)a3 = Add(new KeyState { Secret = SecureRandom.GetNextBytes(Random, 32), Iv = SecureRandom.GetNextBytes(Random, 8) });
                return 1;
            }

            if (provider != null && (int)a1 != 1 && (int)a1 != 2)
            {
                // An ephemeral key pair for key agreement, on the curve set with PP_DHOID; with CRYPT_PREGEN
                // only its curve is taken now and its private value made later (KP_X).
                if (((int)a2 & 0x40) != 0)
                {
                    *(nint*)a3 = Add(new KeyState { Pregen = true, CurveOid = provider.DhOid });
                    return 1;
                }

                var pair = KeyStorage.CreateEphemeral(provider.DhOid);
                *(nint*)a3 = Add(new KeyState { Public = pair.Public, Private = pair.Private });
                return 1;
            }

            if (provider?.Container == null) return Fail(NteBadKeyset);
            provider.Key = KeyStorage.CreateContainer(provider.Container);
            if (!string.IsNullOrEmpty(provider.Pin))
                KeyStorage.SaveContainer(provider.Container, (ECPrivateKeyParameters)provider.Key.Private, provider.Pin);
            *(nint*)a3 = Add(new KeyState { Public = provider.Key.Public, Private = provider.Key.Private });
            return 1;
        });

    /// <summary>(hProv, keySpec, encoding, pInfo, pcbInfo): CERT_PUBLIC_KEY_INFO of the container key.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptExportPublicKeyInfo(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var provider = Get<Provider>(a0);
            if (provider?.Key == null) return Fail(NteNoKey);
            var spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(provider.Key.Public);
            var oid = Encoding.ASCII.GetBytes(spki.Algorithm.Algorithm.Id + "\0");
            var parameters = spki.Algorithm.Parameters.GetEncoded(Asn1Encodable.Der);
            var key = spki.PublicKey.GetBytes();
            var header = Marshal.SizeOf<CERT_PUBLIC_KEY_INFO>();
            var size = header + oid.Length + parameters.Length + key.Length;
            var length = (int*)a4;
            if (a3 == 0 || *length < size)
            {
                *length = size;
                return a3 == 0 ? 1 : Fail(ErrorMoreData);
            }

            var p = a3 + header;
            Marshal.Copy(oid, 0, p, oid.Length);
            Marshal.Copy(parameters, 0, p + oid.Length, parameters.Length);
            Marshal.Copy(key, 0, p + oid.Length + parameters.Length, key.Length);
            // CERT_PUBLIC_KEY_INFO: { pszObjId, { cbData, pbData } } { cbData, pbData, cUnusedBits }
            *(nint*)a3 = p;
            *(int*)(a3 + IntPtr.Size) = parameters.Length;
            *(nint*)(a3 + 2 * IntPtr.Size) = p + oid.Length;
            *(int*)(a3 + 3 * IntPtr.Size) = key.Length;
            *(nint*)(a3 + 4 * IntPtr.Size) = p + oid.Length + parameters.Length;
            *(int*)(a3 + 5 * IntPtr.Size) = 0;
            *length = size;
            return 1;
        });

    private static string OidAt(nint p) => Marshal.PtrToStringAnsi(p);

    private static byte[] Blob(nint blob) => Bytes(*(nint*)(blob + IntPtr.Size), *(int*)blob);

    /// <summary>A CERT_RDN_VALUE of the given type as an ASN.1 string.</summary>
    private static Asn1Encodable NameValue(int type, byte[] value) => type switch
    {
        3 => new DerNumericString(Encoding.ASCII.GetString(value)),
        4 => new DerPrintableString(Encoding.ASCII.GetString(value)),
        7 => new DerIA5String(Encoding.ASCII.GetString(value)),
        13 => new DerUtf8String(Wide.GetString(value).TrimEnd('\0')),
        _ => new DerUtf8String(Encoding.UTF8.GetString(value))
    };

    /// <summary>X509_NAME from CERT_NAME_INFO { cRDN, rgRDN -> CERT_RDN { cRDNAttr, rgRDNAttr -> CERT_RDN_ATTR } }.</summary>
    private static Asn1Encodable EncodeName(nint info)
    {
        var name = Marshal.PtrToStructure<CERT_NAME_INFO>(info);
        var rdns = new Asn1EncodableVector();
        for (var i = 0; i < name.cRDN; i++)
        {
            var rdn = Marshal.PtrToStructure<CERT_RDN>(name.rgRDN + i * Marshal.SizeOf<CERT_RDN>());
            var set = new Asn1EncodableVector();
            for (var j = 0; j < rdn.cRDNAttr; j++)
            {
                var attr = Marshal.PtrToStructure<CERT_RDN_ATTR>(rdn.rgRDNAttr + j * Marshal.SizeOf<CERT_RDN_ATTR>());
                set.Add(new DerSequence(new DerObjectIdentifier(attr.pszObjId),
                    NameValue(attr.dwValueType, Bytes(attr.Value.pbData, attr.Value.cbData))));
            }

            rdns.Add(new DerSet(set));
        }

        return new DerSequence(rdns);
    }

    /// <summary>X509_EXTENSIONS from CERT_EXTENSIONS of CERT_EXTENSION_Unsafe entries.</summary>
    private static Asn1Encodable EncodeExtensions(nint info)
    {
        var extensions = Marshal.PtrToStructure<CERT_EXTENSIONS>(info);
        var items = new Asn1EncodableVector();
        for (var i = 0; i < extensions.cExtension; i++)
        {
            var extension = Marshal.PtrToStructure<CERT_EXTENSION_Unsafe>(extensions.rgExtension + i * Marshal.SizeOf<CERT_EXTENSION_Unsafe>());
            var entry = new Asn1EncodableVector(new DerObjectIdentifier(OidAt(extension.pszObjId)));
            if (extension.fCritical != 0) entry.Add(DerBoolean.True);
            entry.Add(new DerOctetString(Bytes(extension.Value.pbData, extension.Value.cbData)));
            items.Add(new DerSequence(entry));
        }

        return new DerSequence(items);
    }

    /// <summary>The DER of a CryptoAPI structure, by its numeric or OID struct type.</summary>
    private static byte[] Encode(nint structType, nint info)
    {
        if ((ulong)structType < 0x10000)
        {
            return (int)structType switch
            {
                5 => EncodeExtensions(info).GetEncoded(Asn1Encodable.Der),
                6 => NameValue(*(int*)info, Blob(info + IntPtr.Size)).ToAsn1Object().GetEncoded(Asn1Encodable.Der),
                7 => EncodeName(info).GetEncoded(Asn1Encodable.Der),
                12 => EncodeAltNames(Marshal.PtrToStructure<CERT_ALT_NAME_INFO>(info)),
                14 => EncodeKeyUsage(Marshal.PtrToStructure<CRYPT_BIT_BLOB>(info)),
                22 => EncodeAttribute(Marshal.PtrToStructure<CRYPT_ATTRIBUTE>(info)),
                27 => new DerInteger(*(int*)info).GetEncoded(Asn1Encodable.Der),
                42 => EncodeSmimeCapabilities(Marshal.PtrToStructure<CRYPT_SMIME_CAPABILITIES>(info)),
                64 => EncodeTemplate(info),
                _ => null
            };
        }

        switch (Ansi(structType))
        {
            case "2.5.29.37":
                return EncodeEnhancedKeyUsage(Marshal.PtrToStructure<CERT_ENHKEY_USAGE>(info));
            case "1.2.840.113549.1.9.5":
                return new Org.BouncyCastle.Asn1.Cms.Time(DateTime.FromFileTimeUtc(*(long*)info)).GetEncoded(Asn1Encodable.Der);
            case "1.3.6.1.4.1.311.13.2.2":
            {
                // CRYPT_CSP_PROVIDER { dwKeySpec, pwszProviderName, Signature }
                var provider = Marshal.PtrToStructure<CRYPT_CSP_PROVIDER>(info);
                return new DerSequence(new DerInteger(provider.dwKeySpec), new DerBmpString(WideAt(provider.pwszProviderName)),
                    new DerBitString(Bytes(provider.Signature.pbData, provider.Signature.cbData))).GetEncoded(Asn1Encodable.Der);
            }
            case "1.3.6.1.4.1.311.13.2.1":
            {
                // CRYPT_ENROLLMENT_NAME_VALUE_PAIR { pwszName, pwszValue }
                var pair = Marshal.PtrToStructure<CRYPT_ENROLLMENT_NAME_VALUE_PAIR>(info);
                return new DerSequence(new DerBmpString(WideAt(pair.pwszName)), new DerBmpString(WideAt(pair.pwszValue)))
                    .GetEncoded(Asn1Encodable.Der);
            }
            default:
                return null;
        }
    }

    /// <summary>A zero-terminated wide string (wchar_t: UTF-16 on Windows, UTF-32 elsewhere).</summary>
    private static string WideAt(nint p)
    {
        var width = Wide == Encoding.Unicode ? 2 : 4;
        var length = 0;
        while (width == 2 ? *(ushort*)(p + length) != 0 : *(int*)(p + length) != 0) length += width;
        return Wide.GetString((byte*)p, length);
    }

    /// <summary>
    /// X509_ALTERNATE_NAME from CERT_ALT_NAME_INFO: its string entries (e-mail, DNS name, URL), each
    /// CERT_ALT_NAME_* choice being the GeneralName tag plus one.
    /// </summary>
    private static byte[] EncodeAltNames(CERT_ALT_NAME_INFO info)
    {
        var names = new GeneralName[info.cAltEntry];
        for (var i = 0; i < names.Length; i++)
        {
            var entry = Marshal.PtrToStructure<CERT_ALT_NAME_ENTRY>(info.rgAltEntry + i * Marshal.SizeOf<CERT_ALT_NAME_ENTRY>());
            names[i] = new GeneralName(entry.dwAltNameChoice - 1, WideAt(entry.Value.pwszDNSName));
        }

        return new GeneralNames(names).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>PKCS_ATTRIBUTE: the attribute's OID and its values, each given DER-encoded.</summary>
    private static byte[] EncodeAttribute(CRYPT_ATTRIBUTE attribute)
    {
        var values = new Asn1EncodableVector();
        for (var i = 0; i < attribute.cValue; i++)
        {
            var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(attribute.rgValue + i * Marshal.SizeOf<CRYPTOAPI_BLOB>());
            values.Add(Asn1Object.FromByteArray(Bytes(blob.pbData, blob.cbData)));
        }

        return new DerSequence(new DerObjectIdentifier(Ansi(attribute.pszObjId)), new DerSet(values)).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>X509_KEY_USAGE from its CRYPT_BIT_BLOB (first byte digitalSignature.., second decipherOnly).</summary>
    private static byte[] EncodeKeyUsage(CRYPT_BIT_BLOB bits)
    {
        var bytes = Bytes(bits.pbData, bits.cbData);
        var usage = 0;
        for (var i = 0; i < Math.Min(bytes.Length, 2); i++) usage |= bytes[i] << (8 * i);
        return new KeyUsage(usage).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>szOID_ENHANCED_KEY_USAGE from CERT_ENHKEY_USAGE: its OIDs in a sequence.</summary>
    private static byte[] EncodeEnhancedKeyUsage(CERT_ENHKEY_USAGE usage)
    {
        var oids = new Asn1EncodableVector();
        for (var i = 0; i < usage.cUsageIdentifier; i++)
            oids.Add(new DerObjectIdentifier(OidAt(*(nint*)(usage.rgpszUsageIdentifier + i * IntPtr.Size))));
        return new DerSequence(oids).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>PKCS_SMIME_CAPABILITIES from CRYPT_SMIME_CAPABILITIES: each capability's OID and its parameters, if any.</summary>
    private static byte[] EncodeSmimeCapabilities(CRYPT_SMIME_CAPABILITIES capabilities)
    {
        var items = new Asn1EncodableVector();
        for (var i = 0; i < capabilities.cCapability; i++)
        {
            var capability = Marshal.PtrToStructure<CRYPT_SMIME_CAPABILITY>(capabilities.rgCapability + i * Marshal.SizeOf<CRYPT_SMIME_CAPABILITY>());
            var item = new Asn1EncodableVector(new DerObjectIdentifier(capability.pszObjId));
            if (capability.Parameters.cbData > 0) item.Add(Asn1Object.FromByteArray(Bytes(capability.Parameters.pbData, capability.Parameters.cbData)));
            items.Add(new DerSequence(item));
        }

        return new DerSequence(items).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>X509_CERTIFICATE_TEMPLATE from CERT_TEMPLATE_EXT.</summary>
    private static byte[] EncodeTemplate(nint info)
    {
        var template = Marshal.PtrToStructure<CERT_TEMPLATE_EXT>(info);
        var items = new Asn1EncodableVector(new DerObjectIdentifier(template.pszObjId), new DerInteger(template.dwMajorVersion));
        if (template.fMinorVersion) items.Add(new DerInteger(template.dwMinorVersion));
        return new DerSequence(items).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>(encoding, structType, pvStructInfo, pbEncoded, pcbEncoded)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptEncodeObject(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var encoded = Encode(a1, a2);
            return encoded == null ? Fail(NteBadType) : Output(encoded, a3, (int*)a4);
        });

    /// <summary>
    /// (hProv, keySpec, encoding, structType, pvStructInfo, pSignatureAlgorithm, pvHashAuxInfo, pbEncoded,
    /// pcbEncoded): a PKCS#10 request (struct type 4) signed with the provider's key.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptSignAndEncodeCertificate(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (CryptoProviderStandIn.TrialEnded()) return Fail(LicenceExpired);
            var provider = Get<Provider>(a0);
            if (provider?.Key == null) return Fail(NteNoKey);
            if ((int)a3 != 4) return Fail(NteBadType);
            var request = Marshal.PtrToStructure<CERT_REQUEST_INFO>(a4);
            var subject = X509Name.GetInstance(Asn1Object.FromByteArray(Bytes(request.Subject.pbData, request.Subject.cbData)));
            var attributes = new Asn1EncodableVector();
            for (var i = 0; i < request.cAttribute; i++)
            {
                var attribute = Marshal.PtrToStructure<CRYPT_ATTRIBUTE>(request.rgAttribute + i * Marshal.SizeOf<CRYPT_ATTRIBUTE>());
                var values = new Asn1EncodableVector();
                for (var j = 0; j < attribute.cValue; j++)
                    values.Add(Asn1Object.FromByteArray(Blob(attribute.rgValue + j * Marshal.SizeOf<CRYPTOAPI_BLOB>())));
                attributes.Add(new BcAttribute(new DerObjectIdentifier(Ansi(attribute.pszObjId)), new DerSet(values)));
            }

            var signatureOid = Ansi(*(nint*)a5);
            var algorithmName = signatureOid == "1.2.643.7.1.1.3.3"
                ? "GOST3411-2012-512WITHECGOST3410-2012-512"
                : "GOST3411-2012-256WITHECGOST3410-2012-256";
            var csr = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(new Asn1SignatureFactory(algorithmName, provider.Key.Private),
                subject, provider.Key.Public, new DerSet(attributes));
            return Output(csr.GetEncoded(), a7, (int*)a8);
        });
}
