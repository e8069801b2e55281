using IxdeTro.Interface.Base;
using Microsoft.Extensions.Logging;
using TA.Domain.Enums.Crypto;
using TA.Services.Interfaces.TokenOperations;
using TA.Services.Interfaces.TokenOperations.Configurations;
using TA.SW.Abstractions.Exceptions.Crypto;
using Telbenix.SystemData.Abstractions.CryptoAdapter;

namespace TA.Services.TokenOperations;

/// <summary>
/// Checks the token libraries (drivers) that the CryptoPro settings name for each token type.
/// </summary>
public class TokenDriverService : ITokenDriverService
{
    /// <summary>The token types whose libraries CryptoPro keeps in its settings.</summary>
    private static readonly TokenType[] TokenLibs = { TokenType.VipNet_ruTOKEN, TokenType.JaCarta };

    private readonly ILogger<TokenDriverService> _logger;
    private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
    private readonly ITokenDriverValidator _validator;

    public TokenDriverService(ILogger<TokenDriverService> logger, ICryptoProInfoAdapter cryptoProInfoAdapter,
        ITokenDriverValidator validator)
    {
        _logger = logger;
        _cryptoProInfoAdapter = cryptoProInfoAdapter;
        _validator = validator;
    }

    /// <summary>
    /// False when a token library named in the settings is missing. Other providers keep no token
    /// library settings, and where the settings cannot be read (not kept by the provider on Linux)
    /// the driver is not blamed.
    /// </summary>
    /// <exception cref="CryptoProviderNotFoundException">CryptoPro is not installed.</exception>
    public bool ValidateTokenDriver(CryptoProviderType cryptoProvider = CryptoProviderType.CryptoPro)
    {
        if (cryptoProvider != CryptoProviderType.CryptoPro)
        {
            return true;
        }

        if (!_cryptoProInfoAdapter.IsCryptoExist())
        {
            _logger.LogWarning("Не найден крипто провайдер КриптоПро!");
            throw new CryptoProviderNotFoundException();
        }

        var isValid = true;
        foreach (var tokenLib in TokenLibs)
        {
            Dictionary<string, string> libSettings;
            try
            {
                libSettings = _cryptoProInfoAdapter.GetLibStatus(tokenLib);
            }
            catch (NotImplementedException)
            {
                _logger.LogInformation("Настройки библиотек токенов недоступны на этой платформе");
                return true;
            }

            // No entry: the provider has no library set for this token type.
            if (libSettings != null && !_validator.Validate(libSettings))
            {
                _logger.LogWarning($"Библиотеки токена {tokenLib} в настройках КриптоПро не валидны");
                isValid = false;
            }
        }

        return isValid;
    }
}
