using TA.Domain.Enums.Crypto;

namespace TA.Services.Interfaces.TokenOperations
{
    /// <summary>
    /// Checks that the crypto provider's settings point at token libraries (drivers) that are in place.
    /// </summary>
    public interface ITokenDriverService
    {
        bool ValidateTokenDriver(CryptoProviderType cryptoProvider = CryptoProviderType.CryptoPro);
    }
}
