namespace TA.Domain.Enums.Crypto
{
    // Written from its callers: Undefined is the "none given" value the uninstall checks, CryptoPro the one installed.
    public enum CryptoProviderType
    {
        Undefined,
        CryptoPro
    }
}
