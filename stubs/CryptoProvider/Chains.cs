// Stand-in for the native crypto provider: certificate chains. The chain goes from the certificate
// through issuers found in the stand-in's stores up to a self-signed certificate; a root outside a
// Root store is reported untrusted, a chain without a root partial, and an expired certificate not
// time-valid.
using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.X509;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const uint TrustIsNotTimeValid = 0x1;
    private const uint TrustIsUntrustedRoot = 0x20;
    private const uint TrustIsPartialChain = 0x10000;

    private sealed class Chain { public readonly List<nint> Blocks = new(); public readonly List<nint> Contexts = new(); }

    private static readonly Dictionary<nint, Chain> Chains = new();

    private static IEnumerable<(byte[] Raw, bool Root)> StoredCertificates()
    {
        var root = Path.Combine(CryptoProviderStandIn.Home, "stores");
        if (!Directory.Exists(root)) yield break;
        foreach (var file in Directory.EnumerateFiles(root, "*.cer", SearchOption.AllDirectories))
            yield return (File.ReadAllBytes(file), Path.GetFileName(Path.GetDirectoryName(file)) == "Root");
    }

    private static bool IsSelfSigned(X509Certificate certificate) => certificate.IssuerDN.Equivalent(certificate.SubjectDN);

    private static nint Block(Chain chain, int size)
    {
        var p = Marshal.AllocHGlobal(size);
        new Span<byte>((void*)p, size).Clear();
        chain.Blocks.Add(p);
        return p;
    }

    /// <summary>(hEngine, pCert, pTime, hAdditionalStore, pChainPara, flags, reserved, ppChainContext, PIN callback, context)</summary>
    [UnmanagedCallersOnly]
    private static nint CertGetCertificateChain(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var start = Context(a1);
            if (start == null) return Fail(NteBadUid);
            var chain = new Chain();
            var contexts = new List<nint> { AddRef(a1) };
            var current = start.Certificate;
            var status = 0u;
            var trustedRoot = false;
            while (!IsSelfSigned(current) && contexts.Count < 10)
            {
                var issuer = StoredCertificates()
                    .Select(c => (c.Raw, c.Root, Certificate: new X509CertificateParser().ReadCertificate(c.Raw)))
                    .FirstOrDefault(c => c.Certificate.SubjectDN.Equivalent(current.IssuerDN));
                if (issuer.Raw == null) break;
                contexts.Add(CreateContext(issuer.Raw));
                current = issuer.Certificate;
                trustedRoot = issuer.Root;
            }

            if (!IsSelfSigned(current)) status |= TrustIsPartialChain;
            else if (!trustedRoot && !StoredCertificates().Any(c => c.Root && c.Raw.AsSpan().SequenceEqual(current.GetEncoded())))
                status |= TrustIsUntrustedRoot;
            if (!start.Certificate.IsValidNow) status |= TrustIsNotTimeValid;

            var elements = Block(chain, contexts.Count * IntPtr.Size);
            for (var i = 0; i < contexts.Count; i++)
            {
                var element = Block(chain, 64);
                *(int*)element = 64;
                *(nint*)(element + 8) = contexts[i];
                *(nint*)(elements + i * IntPtr.Size) = element;
            }

            var simple = Block(chain, 64);
            *(int*)simple = 64;
            *(uint*)(simple + 4) = status;
            *(int*)(simple + 12) = contexts.Count;
            *(nint*)(simple + 16) = elements;
            var chains = Block(chain, IntPtr.Size);
            *(nint*)chains = simple;
            var context = Block(chain, 64);
            *(int*)context = 64;
            *(uint*)(context + 4) = status;
            *(int*)(context + 12) = 1;
            *(nint*)(context + 16) = chains;
            chain.Contexts.AddRange(contexts);
            lock (Sync) Chains[context] = chain;
            *(nint*)a7 = context;
            return 1;
        });

    [UnmanagedCallersOnly]
    private static nint CertFreeCertificateChain(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            Chain chain;
            lock (Sync)
            {
                if (!Chains.Remove(a0, out chain)) return 1;
            }

            chain.Contexts.ForEach(Release);
            chain.Blocks.ForEach(Marshal.FreeHGlobal);
            return 1;
        });
}
