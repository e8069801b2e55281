using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.CommonStructure;

namespace IxdeTro.Helper;

/// <summary>
/// Provider type, hash and key algorithms that go with a certificate's public key algorithm.
/// </summary>
internal class CryptParamSelector
{
    /// <summary>CryptoAPI ALG_ID of the hash (e.g. 0x8021 for GOST R 34.11-2012 256).</summary>
    public int HashAlgorithm { get; private set; } = 0x801E;

    /// <summary>CryptoAPI ALG_ID of the signature key.</summary>
    public int KeyAlgorithm { get; private set; } = 0x2E23;

    public string OidHashAlgorithm { get; private set; } = "1.2.643.2.2.9";

    /// <summary>Provider type of the key (75, 80 or 81).</summary>
    public int ProvType { get; private set; } = 75;

    /// <summary>Picks the parameters from the certificate's public key OID; unknown OIDs keep GOST R 34.10-2001.</summary>
    public void InitializeCryptParams(CERT_INFO certInfo)
    {
        switch (certInfo.SubjectPublicKeyInfo.Algorithm.pszObjId)
        {
            case "1.2.643.7.1.1.1.1":
                (HashAlgorithm, KeyAlgorithm, OidHashAlgorithm, ProvType) = (0x8021, 0x2E49, "1.2.643.7.1.1.2.2", 80);
                break;
            case "1.2.643.7.1.1.1.2":
                (HashAlgorithm, KeyAlgorithm, OidHashAlgorithm, ProvType) = (0x8022, 0x2E3D, "1.2.643.7.1.1.2.3", 81);
                break;
            default:
                (HashAlgorithm, KeyAlgorithm, OidHashAlgorithm, ProvType) = (0x801E, 0x2E23, "1.2.643.2.2.9", 75);
                break;
        }
    }
}
