// Stand-in for the native crypto provider: its token calls, over one stand-in token in slot 0. The token
// is initialized on first use: a GOST R 34.10-2012 key pair is made in its container and a self-signed
// certificate for it is kept on the token (token/ in the home directory), not in a certificate store.
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject.CommonStructure;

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
}
