using IxdeTro.Interface.Enums;
using TA.Domain.Enums.Crypto;

namespace TA.SW.Services.Helpers;

/// <summary>
/// The provider type the API reports for a CSP type of the crypto library.
/// </summary>
public static class CryptoProviderTypesMapper
{
    public static CryptoProviderType Map(CspType cspType) => cspType switch
    {
        CspType.CryptoPro => CryptoProviderType.CryptoPro,
        CspType.CryptoServerCsp => CryptoProviderType.CryptoServerCsp,
        _ => CryptoProviderType.Undefined
    };
}
