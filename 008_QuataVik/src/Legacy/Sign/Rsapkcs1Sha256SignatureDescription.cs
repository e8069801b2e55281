using System;
using System.Security.Cryptography;

namespace QuataVik.Legacy.Sign;

/// <summary>
/// SignatureDescription for RSA-PKCS#1 v1.5 with SHA-256.
/// </summary>
public sealed class Rsapkcs1Sha256SignatureDescription : SignatureDescription
{
    public Rsapkcs1Sha256SignatureDescription()
    {
        // Holds the framework type names, pairing RSA keys with SHA-256 and the PKCS#1 v1.5
        // formatter and deformatter. The key type is read back with Type.GetType, which finds RSA
        // (outside the core library) only by its assembly-qualified name.
        KeyAlgorithm = typeof(RSA).AssemblyQualifiedName;
        DigestAlgorithm = typeof(SHA256).FullName;
        FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
        DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
    }

    public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
    {
        // A null key fails here with the parameter name, instead of later inside the deformatter.
        if (key == null)
            throw new ArgumentNullException(nameof(key));

        var item = new RSAPKCS1SignatureDeformatter(key);
        // The hash name must match DigestAlgorithm, otherwise verification would use a different
        // digest than signing.
        item.SetHashAlgorithm("SHA256");

        return item;
    }
    public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));

        var item = new RSAPKCS1SignatureFormatter(key);
        // Set to SHA-256 to stay consistent with DigestAlgorithm and the deformatter above.
        item.SetHashAlgorithm("SHA256");

        return item;
    }

}
