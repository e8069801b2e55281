/*
 * Supplies RSA PKCS#1 v1.5 signature formatters and deformatters preset to SHA-256, so code that
 * chooses signature handling through a SignatureDescription signs and verifies with matching
 * settings.
 */
using System;
using System.Security.Cryptography;

namespace QuataVik.OldExtLogic;

/// <summary>
/// Vlastní SignatureDescription pro RSASSA-PKCS1-v1_5 s SHA256.
/// </summary>
public sealed class Rsapkcs1Sha256SignatureDescription : SignatureDescription
{
    public Rsapkcs1Sha256SignatureDescription()
    {
        KeyAlgorithm = typeof(RSA).FullName;
        // The inherited CreateDigest builds its hash from this name, so it must stay in step with
        // the SHA256 set below.
        DigestAlgorithm = typeof(SHA256).FullName;
        FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
        DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
    }

    public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        var f = new RSAPKCS1SignatureDeformatter(key);
        // The deformatter only accepts hashes made with the algorithm named here.
        f.SetHashAlgorithm("SHA256");
        return f;
    }

    public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        var f = new RSAPKCS1SignatureFormatter(key);
        f.SetHashAlgorithm("SHA256");
        return f;
    }
}
