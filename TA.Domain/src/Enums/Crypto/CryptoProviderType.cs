namespace TA.Domain.Enums.Crypto
{
    // Written from its callers: Undefined is the "none given" value the uninstall checks; CryptoPro and
    // CryptoServerCsp are the providers CryptoProviderTypesMapper maps from CspType.
    public enum CryptoProviderType
    {
        Undefined,
        CryptoPro,
        CryptoServerCsp
    }
}
