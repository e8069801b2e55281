// Stand-in for the native crypto provider: certificate revocation lists. CryptQueryObject reads a CRL
// blob (binary, base64/PEM or ASCII hex) with BouncyCastle and lays it out as CRL_CONTEXT/CRL_INFO with
// its entries and extensions; CertFindExtension and CertFreeCRLContext work on such blocks.
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Utilities.Encoders;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const int CryptENoMatch = unchecked((int)0x80092009);

    /// <summary>Native blocks of each CRL context, freed with it.</summary>
    private static readonly Dictionary<nint, List<nint>> CrlBlocks = new();

    private static nint Block(List<nint> blocks, byte[] data)
    {
        var p = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
        Marshal.Copy(data, 0, p, data.Length);
        blocks.Add(p);
        return p;
    }

    private static nint Blob(List<nint> blocks, byte[] data, nint at)
    {
        Marshal.StructureToPtr(new CRYPTOAPI_BLOB { cbData = data.Length, pbData = Block(blocks, data) }, at, false);
        return at;
    }

    /// <summary>A CERT_EXTENSION array of the extensions (none: null).</summary>
    private static nint ExtensionArray(List<nint> blocks, X509Extensions extensions, out int count)
    {
        var oids = extensions?.GetExtensionOids() ?? Array.Empty<DerObjectIdentifier>();
        count = oids.Length;
        if (count == 0) return 0;
        var size = Marshal.SizeOf<CERT_EXTENSION>();
        var array = Block(blocks, new byte[count * size]);
        for (var i = 0; i < count; i++)
        {
            var extension = extensions.GetExtension(oids[i]);
            var item = array + i * size;
            *(nint*)item = Block(blocks, Encoding.ASCII.GetBytes(oids[i].Id + "\0"));
            *(int*)(item + Marshal.OffsetOf<CERT_EXTENSION>(nameof(CERT_EXTENSION.fCritical))) = extension.IsCritical ? 1 : 0;
            Blob(blocks, extension.Value.GetOctets(), item + Marshal.OffsetOf<CERT_EXTENSION>(nameof(CERT_EXTENSION.Value)));
        }

        return array;
    }

    private static long FileTimeOf(Time time) => time == null ? 0 : time.ToDateTime().ToUniversalTime().ToFileTimeUtc();

    /// <summary>The encoded CRL, taken as DER, else as base64 (with or without PEM lines), else as hex.</summary>
    private static CertificateList ReadCrl(byte[] data)
    {
        try
        {
            return CertificateList.GetInstance(Asn1Object.FromByteArray(data));
        }
        catch (Exception)
        {
            var text = string.Concat(Encoding.ASCII.GetString(data).Split('\n').Where(l => !l.StartsWith("-----")))
                .Replace("\r", "").Trim();
            try
            {
                return CertificateList.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(text)));
            }
            catch (FormatException)
            {
                return CertificateList.GetInstance(Asn1Object.FromByteArray(Hex.Decode(text.Replace(" ", ""))));
            }
        }
    }

    /// <summary>A native CRL context of the list (CRL_CONTEXT, CRL_INFO, CRL_ENTRY and CERT_EXTENSION arrays).</summary>
    private static nint CreateCrlContext(byte[] raw)
    {
        var crl = ReadCrl(raw);
        var tbs = crl.TbsCertList;
        var blocks = new List<nint>();
        var entries = tbs.GetRevokedCertificates();
        var entrySize = Marshal.SizeOf<CRL_ENTRY>();
        var entryArray = entries.Length == 0 ? 0 : Block(blocks, new byte[entries.Length * entrySize]);
        for (var i = 0; i < entries.Length; i++)
        {
            // The serial number blob holds the INTEGER contents, least significant byte first.
            var serial = entries[i].UserCertificate.Value.ToByteArray();
            Array.Reverse(serial);
            var extensions = ExtensionArray(blocks, entries[i].Extensions, out var count);
            var entry = new CRL_ENTRY
            {
                SerialNumber = new CRYPTOAPI_BLOB { cbData = serial.Length, pbData = Block(blocks, serial) },
                RevocationDate = FileTimeOf(entries[i].RevocationDate),
                cExtension = count,
                rgExtension = extensions
            };
            Marshal.StructureToPtr(entry, entryArray + i * entrySize, false);
        }

        var issuer = tbs.Issuer.GetEncoded(Asn1Encodable.Der);
        var crlExtensions = ExtensionArray(blocks, tbs.Extensions, out var crlExtensionCount);
        var info = new CRL_INFO
        {
            dwVersion = tbs.Version - 1,
            SignatureAlgorithm = new CRYPT_ALGORITHM_IDENTIFIER(tbs.Signature.Algorithm.Id),
            Issuer = new CRYPTOAPI_BLOB { cbData = issuer.Length, pbData = Block(blocks, issuer) },
            ThisUpdate = FileTimeOf(tbs.ThisUpdate),
            NextUpdate = FileTimeOf(tbs.NextUpdate),
            cCRLEntry = entries.Length,
            rgCRLEntry = entryArray,
            cExtension = crlExtensionCount,
            rgExtension = crlExtensions
        };
        var infoPointer = Marshal.AllocHGlobal(Marshal.SizeOf<CRL_INFO>());
        Marshal.StructureToPtr(info, infoPointer, false);
        var encoded = crl.GetEncoded(Asn1Encodable.Der);
        var context = Marshal.AllocHGlobal(Marshal.SizeOf<CRL_CONTEXT>());
        Marshal.StructureToPtr(new CRL_CONTEXT
        {
            dwCertEncodingType = 0x10001,
            pbCrlEncoded = Block(blocks, encoded),
            cbCrlEncoded = encoded.Length,
            pCrlInfo = infoPointer
        }, context, false);
        blocks.Add(infoPointer);
        lock (Sync) CrlBlocks[context] = blocks;
        return context;
    }

    /// <summary>
    /// (objectType, pvObject, contentFlags, formatFlags, flags, pdwEncoding, pdwContentType, pdwFormatType,
    /// phCertStore, phMsg, ppvContext): a CRL held in a blob (CERT_QUERY_OBJECT_BLOB) becomes a CRL context.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptQueryObject(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            const int blobObject = 2, crlContent = 1 << 3;
            if ((int)a0 != blobObject || ((int)a2 & crlContent) == 0 || a10 == 0) return Fail(CryptENoMatch);
            var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(a1);
            nint context;
            try
            {
                context = CreateCrlContext(Bytes(blob.pbData, blob.cbData));
            }
            catch (Exception)
            {
                return Fail(CryptENoMatch);
            }

            if (a6 != 0) *(int*)a6 = 3; // CERT_QUERY_CONTENT_CRL
            *(nint*)a10 = context;
            return 1;
        });

    /// <summary>(pCrlContext)</summary>
    [UnmanagedCallersOnly]
    private static nint CertFreeCRLContext(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (a0 == 0) return 1;
            List<nint> blocks;
            lock (Sync)
                if (!CrlBlocks.Remove(a0, out blocks)) return Fail(NteBadUid);
            var context = Marshal.PtrToStructure<CRL_CONTEXT>(a0);
            Marshal.DestroyStructure<CRL_INFO>(context.pCrlInfo);
            blocks.ForEach(Marshal.FreeHGlobal);
            Marshal.FreeHGlobal(a0);
            return 1;
        });

    /// <summary>(pszObjId, cExtensions, rgExtensions): the extension of that OID in the array, or null.</summary>
    [UnmanagedCallersOnly]
    private static nint CertFindExtension(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var oid = Ansi(a0);
            var size = Marshal.SizeOf<CERT_EXTENSION>();
            for (var i = 0; i < (int)a1; i++)
            {
                var item = a2 + i * size;
                if (Ansi(*(nint*)item) == oid) return item;
            }

            return Fail(CryptENotFound);
        });
}
