using TA.Domain.Enums.Crypto;
using TA.Services.Interfaces.TokenOperations;

namespace TA.Ui.Platform.Unix;

/// <summary>
/// The token driver check on Linux. The full check reads the token libraries named in the crypto
/// provider's settings, which exist on Windows only (the check's route is Windows-only); on Linux
/// there are no such settings to be broken, so the driver is never the cause of a failure.
/// </summary>
public class UnixTokenDriverService : ITokenDriverService
{
    public bool ValidateTokenDriver(CryptoProviderType cryptoProvider = CryptoProviderType.CryptoPro) => true;
}
